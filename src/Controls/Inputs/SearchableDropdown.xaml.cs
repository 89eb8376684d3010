/*
 * Implements a dropdown field that shows the chosen IDropdownItem's name, or a placeholder, and
 * opens a popup list that a search box can filter. Replacing ItemsSource, changes to an observable
 * source, and opening the toggle all lead to RefreshItems, which rebuilds the popup list from the
 * source's active items. Changes to the selection, placeholder, converter, warning flag, read-only
 * flag and IsEnabled all lead to RefreshState, which redraws the label, delete button, border and
 * opacities. Picking an item or pressing delete writes SelectedItem through
 * DropdownSelection.Select with SetCurrentValue, so a binding on SelectedItem is not replaced.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using LannoDor.Core.Helpers;
using LannoDor.Core.Interfaces;

namespace LannoDor.Controls.Inputs;

public partial class SearchableDropdown : UserControl
{
    /// <summary>
    /// Its change callback moves the CollectionChanged subscription from the old source to the new
    /// one before the list is rebuilt.
    /// </summary>
    public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
        nameof(ItemsSource), typeof(IEnumerable), typeof(SearchableDropdown),
        new PropertyMetadata(null, OnItemsSourceChanged));

    public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
        nameof(SelectedItem), typeof(object), typeof(SearchableDropdown),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnStateChanged));

    public static readonly DependencyProperty PlaceholderProperty = DependencyProperty.Register(
        nameof(Placeholder), typeof(string), typeof(SearchableDropdown),
        new PropertyMetadata(null, OnStateChanged));

    /// <summary>
    /// No change callback: the value is read only when the popup opens.
    /// </summary>
    public static readonly DependencyProperty IsSearchAllowedProperty = DependencyProperty.Register(
        nameof(IsSearchAllowed), typeof(bool), typeof(SearchableDropdown),
        new PropertyMetadata(false));

    public static readonly DependencyProperty DisplayNameConverterProperty = DependencyProperty.Register(
        nameof(DisplayNameConverter), typeof(IValueConverter), typeof(SearchableDropdown),
        new PropertyMetadata(null, OnStateChanged));

    public static readonly DependencyProperty ShowWarningBorderProperty = DependencyProperty.Register(
        nameof(ShowWarningBorder), typeof(bool), typeof(SearchableDropdown),
        new PropertyMetadata(false, OnStateChanged));

    public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
        nameof(IsReadOnly), typeof(bool), typeof(SearchableDropdown),
        new PropertyMetadata(false, OnStateChanged));

    /// <summary>
    /// The default of 5 rows gives the list a MaxHeight of 5 * 32 + 8 = 168.
    /// </summary>
    public static readonly DependencyProperty MaxVisibleRowsProperty = DependencyProperty.Register(
        nameof(MaxVisibleRows), typeof(int), typeof(SearchableDropdown),
        new PropertyMetadata(5, OnMaxVisibleRowsChanged));

    /// <summary>
    /// Row height and padding together set the list's maximum height; only MaxVisibleRows scales
    /// with the row height.
    /// </summary>
    private const double RowHeight = 32;
    private const double ListPadding = 8;
    /// <summary>
    /// Both opacities apply only while the control is disabled.
    /// </summary>
    private const double DisabledBorderOpacity = 0.65;
    private const double DisabledContentOpacity = 0.5;

    public SearchableDropdown()
    {
        InitializeComponent();
        // Property callbacks don't run for default values, so the height for the default row count
        // is set here.
        ItemsScroll.MaxHeight = RowHeight * MaxVisibleRows + ListPadding;

        // IsEnabled has no callback of this control's own, so its changes reach RefreshState
        // through this event.
        IsEnabledChanged += (_, _) => RefreshState();
        // Draws the placeholder, border and opacities once, because no state callback has fired
        // yet.
        RefreshState();
    }

    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    /// <summary>
    /// The chosen option. The binding is two-way by default, so the caller gets the choice back.
    /// </summary>
    public object SelectedItem
    {
        get => GetValue(SelectedItemProperty);
        set => SetValue(SelectedItemProperty, value);
    }

    public string Placeholder
    {
        get => (string)GetValue(PlaceholderProperty);
        set => SetValue(PlaceholderProperty, value);
    }

    /// <summary>
    /// When set, the search box takes the keyboard focus as soon as the list opens.
    /// </summary>
    public bool IsSearchAllowed
    {
        get => (bool)GetValue(IsSearchAllowedProperty);
        set => SetValue(IsSearchAllowedProperty, value);
    }

    /// <summary>
    /// Optional conversion from the selected option's name to the text shown in the field.
    /// </summary>
    public IValueConverter DisplayNameConverter
    {
        get => (IValueConverter)GetValue(DisplayNameConverterProperty);
        set => SetValue(DisplayNameConverterProperty, value);
    }

    /// <summary>
    /// Draws the field's border with the warning brush to flag a problem with what's selected.
    /// </summary>
    public bool ShowWarningBorder
    {
        get => (bool)GetValue(ShowWarningBorderProperty);
        set => SetValue(ShowWarningBorderProperty, value);
    }

    /// <summary>
    /// Makes the choice view-only: the field loses its border, arrow and delete button and
    /// can no longer be opened.
    /// </summary>
    public bool IsReadOnly
    {
        get => (bool)GetValue(IsReadOnlyProperty);
        set => SetValue(IsReadOnlyProperty, value);
    }

    public int MaxVisibleRows
    {
        get => (int)GetValue(MaxVisibleRowsProperty);
        set => SetValue(MaxVisibleRowsProperty, value);
    }

    private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var dropdown = (SearchableDropdown)d;

        // Unsubscribes from the replaced collection so its later changes no longer rebuild this
        // control's list.
        if (e.OldValue is INotifyCollectionChanged oldCollection)
            oldCollection.CollectionChanged -= dropdown.ItemsSource_CollectionChanged;

        if (e.NewValue is INotifyCollectionChanged newCollection)
            newCollection.CollectionChanged += dropdown.ItemsSource_CollectionChanged;

        // A source that doesn't raise CollectionChanged is only re-read here, when the toggle is
        // checked and when the search text changes.
        dropdown.RefreshItems();
    }

    private static void OnStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        => ((SearchableDropdown)d).RefreshState();

    private static void OnMaxVisibleRowsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        => ((SearchableDropdown)d).ItemsScroll.MaxHeight = RowHeight * (int)e.NewValue + ListPadding;

    private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        => RefreshItems();

    private void RefreshItems()
    {
        // An empty filter keeps every active item.
        var filter = Search.Text;

        // OfType drops entries that aren't IDropdownItem, and a null ItemsSource leaves the list
        // null. ToList takes a snapshot, so later changes need another RefreshItems. Example: the
        // filter "ab" matches the name "Tab" whatever its case. An item with a null Name only
        // shows when the filter is empty.
        Items.ItemsSource = ItemsSource?
            .OfType<IDropdownItem>()
            .Where(i => i.IsActive &&
                        (string.IsNullOrEmpty(filter) ||
                         (i.Name ?? string.Empty).Contains(filter, StringComparison.OrdinalIgnoreCase)))
            .ToList();
    }

    private void RefreshState()
    {
        // A SelectedItem that isn't an IDropdownItem counts as no selection: the placeholder shows
        // and the delete button is hidden.
        var selected = SelectedItem as IDropdownItem;

        // The converter gets the name, a null parameter and the current culture. Its result is
        // used only if it is a non-null string; otherwise the raw name is shown.
        Label.Text = selected == null
            ? Placeholder
            : DisplayNameConverter?.Convert(selected.Name, typeof(string), null,
                  System.Globalization.CultureInfo.CurrentCulture) as string ?? selected.Name;
        DeleteButton.Visibility = selected == null ? Visibility.Collapsed : Visibility.Visible;

        // Both brush keys must resolve, because FindResource throws when a key is not found.
        var border = (Brush)FindResource(ShowWarningBorder ? "WarningBrush" : "Grey_200Brush");
        if (!IsEnabled)
        {
            // A clone is dimmed so that the resource brush is left unchanged. A frozen brush would
            // not accept the new opacity.
            border = border.Clone();
            border.Opacity = DisabledBorderOpacity;
        }

        Toggle.BorderBrush = border;

        // Read-only removes the border and disables the toggle, so the list can't be opened.
        Toggle.BorderThickness = new Thickness(IsReadOnly ? 0 : 1);
        Toggle.IsEnabled = IsEnabled && !IsReadOnly;
        FieldContent.Opacity = IsEnabled ? 1 : DisabledContentOpacity;
        // Arrow and delete button are hidden by opacity, so they keep their layout space.
        Arrow.Opacity = DeleteButton.Opacity = IsReadOnly ? 0 : 1;
    }

    /// <summary>
    /// The list is rebuilt on every opening, so changes to a non-observable source or to IsActive
    /// show up.
    /// </summary>
    private void Toggle_Checked(object sender, RoutedEventArgs e)
    {
        RefreshItems();
    }

    private void Popup_Opened(object sender, EventArgs e)
    {
        if (IsSearchAllowed)
            Search.Focus();
    }

    private void Search_TextChanged(object sender, TextChangedEventArgs e)
        => RefreshItems();

    private void Item_Click(object sender, RoutedEventArgs e)
    {
        // The popup closes even when the clicked element carries no IDropdownItem.
        Toggle.IsChecked = false;

        var option = (sender as FrameworkElement)?.DataContext as IDropdownItem;
        if (option == null) return;

        // DropdownSelection.Select receives the current selection and the picked option, and its
        // result becomes the new SelectedItem.
        SetCurrentValue(SelectedItemProperty, DropdownSelection.Select(SelectedItem as IDropdownItem, option));
        // Clearing the search means the next opening reads an empty filter and lists all active
        // items.
        Search.Text = string.Empty;
    }

    private void Delete_Click(object sender, RoutedEventArgs e)
    {
        // Handled so it doesn't also reach the toggle, which would pop the list open again the
        // moment the option's gone.
        e.Handled = true;

        // Passes null as the option, and the result becomes the new SelectedItem.
        SetCurrentValue(SelectedItemProperty, DropdownSelection.Select(SelectedItem as IDropdownItem, null));
    }
}
