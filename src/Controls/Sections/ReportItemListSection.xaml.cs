/*
 * A WPF control showing one collapsible report section: a header whose title can bold a matched
 * keyword, and a body listing ItemsSource through RowTemplate, with an optional column header,
 * footer, add panel, comment box and a button bound to ToggleNoneCommand. Changes to dependency
 * properties take one of three paths: layout properties call UpdateLayoutState, title properties
 * call UpdateTitle, and IsReadOnly copies itself onto each IBaseReportItem in the list. When
 * ItemsSource raises CollectionChanged, the control re-applies the read-only flag and layout. Rows
 * use three commands that forward to the bound commands only after checking CanExecute.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MvvmCross.Commands;
using LannoDor.Client.Entities.DailyReport;
using LannoDor.Core.Interfaces;
using LannoDor.Core.Models;

namespace LannoDor.Controls.Sections;

public partial class ReportItemListSection : UserControl
{
    /// <summary>
    /// The collection whose CollectionChanged event is subscribed, kept so the handler can be
    /// removed when ItemsSource is replaced; null when the source doesn't implement
    /// INotifyCollectionChanged.
    /// </summary>
    private INotifyCollectionChanged? _observedItems;

    public ReportItemListSection()
    {
        // The row commands are get-only, so they are assigned here, before InitializeComponent
        // loads the XAML that binds to them. Selection is dropped while the section is read-only,
        // but delete and notes are not gated by IsReadOnly.
        RowSelectedCommand = new MvxCommand<object?>(item =>
        {
            // Comparing with true makes a null bound command count as not executable, so nothing
            // runs.
            if (!IsReadOnly && ItemSelectedCommand?.CanExecute(item) == true)
                ItemSelectedCommand.Execute(item);
        });
        RowDeleteCommand = new MvxCommand<object?>(item =>
        {
            if (DeleteItemCommand?.CanExecute(item) == true)
                DeleteItemCommand.Execute(item);
        });
        // The parameter here must be the row's view element, not the item, because ShowNotes reads
        // the item from its DataContext.
        RowNotesCommand = new MvxCommand<object?>(ShowNotes);

        InitializeComponent();
        // Caps the title at 60% of the header width, for example 300 when the header is 500 wide,
        // and updates the cap whenever the header resizes.
        Header.SizeChanged += (_, _) => TitleText.MaxWidth = Math.Max(0, Header.ActualWidth * 0.6);
        // Change callbacks don't fire for registered defaults, so the visibilities are set here
        // once the named elements exist.
        UpdateLayoutState();
    }

    public static readonly DependencyProperty IconNameProperty = Register<string>(nameof(IconName));
    public static readonly DependencyProperty IconWidthProperty = Register(nameof(IconWidth), 24.0);
    public static readonly DependencyProperty IconHeightProperty = Register(nameof(IconHeight), 24.0);
    /// <summary>
    /// Title, HighlightKeyword and HighlightFullTitle all rebuild the title runs, since each
    /// affects which span is bolded.
    /// </summary>
    public static readonly DependencyProperty TitleProperty = Register<string>(nameof(Title), OnTitleChanged);
    public static readonly DependencyProperty HighlightKeywordProperty = Register<string>(nameof(HighlightKeyword), OnTitleChanged);
    public static readonly DependencyProperty HighlightFullTitleProperty = Register(nameof(HighlightFullTitle), false, OnTitleChanged);
    public static readonly DependencyProperty ItemsSourceProperty = Register<IEnumerable>(nameof(ItemsSource), OnItemsSourceChanged);
    public static readonly DependencyProperty RowTemplateProperty = Register<DataTemplate>(nameof(RowTemplate));
    public static readonly DependencyProperty ColumnHeaderTemplateProperty = Register<DataTemplate>(nameof(ColumnHeaderTemplate), OnLayoutChanged);
    public static readonly DependencyProperty FooterTemplateProperty = Register<DataTemplate>(nameof(FooterTemplate), OnLayoutChanged);
    public static readonly DependencyProperty FooterContentProperty = Register<object?>(nameof(FooterContent));
    public static readonly DependencyProperty BodyContentProperty = Register<object?>(nameof(BodyContent));
    public static readonly DependencyProperty HasBodyItemsProperty = Register(nameof(HasBodyItems), false, OnLayoutChanged);
    public static readonly DependencyProperty SectionTypeProperty = Register<DailyReportSection>(nameof(SectionType));
    /// <summary>
    /// Changing IsReadOnly pushes the new value onto the current items, not only onto rows added
    /// later.
    /// </summary>
    public static readonly DependencyProperty IsReadOnlyProperty = Register(nameof(IsReadOnly), false, OnIsReadOnlyChanged);
    public static readonly DependencyProperty ItemSelectedCommandProperty = Register<ICommand?>(nameof(ItemSelectedCommand));
    public static readonly DependencyProperty DeleteItemCommandProperty = Register<ICommand?>(nameof(DeleteItemCommand));
    public static readonly DependencyProperty ShowNotesCommandProperty = Register<ICommand?>(nameof(ShowNotesCommand));
    public static readonly DependencyProperty IsNoneVisibleProperty = Register(nameof(IsNoneVisible), false, OnLayoutChanged);
    public static readonly DependencyProperty IsNoneProperty = Register(nameof(IsNone), false, OnLayoutChanged);
    public static readonly DependencyProperty ToggleNoneCommandProperty = Register<ICommand?>(nameof(ToggleNoneCommand), OnLayoutChanged);
    public static readonly DependencyProperty HideChevronWhenEmptyProperty = Register(nameof(HideChevronWhenEmpty), true, OnLayoutChanged);
    public static readonly DependencyProperty ShowChevronProperty = Register(nameof(ShowChevron), true, OnLayoutChanged);
    public static readonly DependencyProperty CanAddProperty = Register(nameof(CanAdd), true, OnLayoutChanged);
    public static readonly DependencyProperty AddTextProperty = Register<string>(nameof(AddText));
    public static readonly DependencyProperty AddCommandProperty = Register<ICommand?>(nameof(AddCommand), OnLayoutChanged);
    /// <summary>
    /// Registered directly rather than through the helper so that bindings are two-way by default
    /// and typed text flows back to the source.
    /// </summary>
    public static readonly DependencyProperty CommentProperty = DependencyProperty.Register(
        nameof(Comment), typeof(string), typeof(ReportItemListSection),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
    public static readonly DependencyProperty CommentPlaceholderProperty = Register<string>(nameof(CommentPlaceholder));
    /// <summary>
    /// Defaults to expanded, and binds two-way by default so header clicks that toggle it reach the
    /// bound source.
    /// </summary>
    public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register(
        nameof(IsExpanded), typeof(bool), typeof(ReportItemListSection),
        new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnLayoutChanged));

    public string? IconName
    {
        get => (string?)GetValue(IconNameProperty);
        set => SetValue(IconNameProperty, value);
    }

    public double IconWidth
    {
        get => (double)GetValue(IconWidthProperty);
        set => SetValue(IconWidthProperty, value);
    }

    public double IconHeight
    {
        get => (double)GetValue(IconHeightProperty);
        set => SetValue(IconHeightProperty, value);
    }

    public string? Title
    {
        get => (string?)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public string? HighlightKeyword
    {
        get => (string?)GetValue(HighlightKeywordProperty);
        set => SetValue(HighlightKeywordProperty, value);
    }

    public bool HighlightFullTitle
    {
        get => (bool)GetValue(HighlightFullTitleProperty);
        set => SetValue(HighlightFullTitleProperty, value);
    }

    public IEnumerable? ItemsSource
    {
        get => (IEnumerable?)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public DataTemplate? RowTemplate
    {
        get => (DataTemplate?)GetValue(RowTemplateProperty);
        set => SetValue(RowTemplateProperty, value);
    }

    public DataTemplate? ColumnHeaderTemplate
    {
        get => (DataTemplate?)GetValue(ColumnHeaderTemplateProperty);
        set => SetValue(ColumnHeaderTemplateProperty, value);
    }

    public DataTemplate? FooterTemplate
    {
        get => (DataTemplate?)GetValue(FooterTemplateProperty);
        set => SetValue(FooterTemplateProperty, value);
    }

    public object? FooterContent
    {
        get => GetValue(FooterContentProperty);
        set => SetValue(FooterContentProperty, value);
    }

    public object? BodyContent
    {
        get => GetValue(BodyContentProperty);
        set => SetValue(BodyContentProperty, value);
    }

    public bool HasBodyItems
    {
        get => (bool)GetValue(HasBodyItemsProperty);
        set => SetValue(HasBodyItemsProperty, value);
    }

    public DailyReportSection SectionType
    {
        get => (DailyReportSection)GetValue(SectionTypeProperty);
        set => SetValue(SectionTypeProperty, value);
    }

    public bool IsReadOnly
    {
        get => (bool)GetValue(IsReadOnlyProperty);
        set => SetValue(IsReadOnlyProperty, value);
    }

    public ICommand? ItemSelectedCommand
    {
        get => (ICommand?)GetValue(ItemSelectedCommandProperty);
        set => SetValue(ItemSelectedCommandProperty, value);
    }

    public ICommand? DeleteItemCommand
    {
        get => (ICommand?)GetValue(DeleteItemCommandProperty);
        set => SetValue(DeleteItemCommandProperty, value);
    }

    public ICommand? ShowNotesCommand
    {
        get => (ICommand?)GetValue(ShowNotesCommandProperty);
        set => SetValue(ShowNotesCommandProperty, value);
    }

    public bool IsNoneVisible
    {
        get => (bool)GetValue(IsNoneVisibleProperty);
        set => SetValue(IsNoneVisibleProperty, value);
    }

    public bool IsNone
    {
        get => (bool)GetValue(IsNoneProperty);
        set => SetValue(IsNoneProperty, value);
    }

    public ICommand? ToggleNoneCommand
    {
        get => (ICommand?)GetValue(ToggleNoneCommandProperty);
        set => SetValue(ToggleNoneCommandProperty, value);
    }

    public bool HideChevronWhenEmpty
    {
        get => (bool)GetValue(HideChevronWhenEmptyProperty);
        set => SetValue(HideChevronWhenEmptyProperty, value);
    }

    public bool ShowChevron
    {
        get => (bool)GetValue(ShowChevronProperty);
        set => SetValue(ShowChevronProperty, value);
    }

    public bool CanAdd
    {
        get => (bool)GetValue(CanAddProperty);
        set => SetValue(CanAddProperty, value);
    }

    public string? AddText
    {
        get => (string?)GetValue(AddTextProperty);
        set => SetValue(AddTextProperty, value);
    }

    public ICommand? AddCommand
    {
        get => (ICommand?)GetValue(AddCommandProperty);
        set => SetValue(AddCommandProperty, value);
    }

    public string? Comment
    {
        get => (string?)GetValue(CommentProperty);
        set => SetValue(CommentProperty, value);
    }

    public string? CommentPlaceholder
    {
        get => (string?)GetValue(CommentPlaceholderProperty);
        set => SetValue(CommentPlaceholderProperty, value);
    }

    public bool IsExpanded
    {
        get => (bool)GetValue(IsExpandedProperty);
        set => SetValue(IsExpandedProperty, value);
    }

    /// <summary>
    /// Exposed for row templates; they wrap the externally bound item commands.
    /// </summary>
    public ICommand RowSelectedCommand { get; }
    public ICommand RowDeleteCommand { get; }
    public ICommand RowNotesCommand { get; }

    /// <summary>
    /// HasBodyItems lets custom BodyContent count as content; otherwise ItemsSource is enumerated
    /// up to its first element, and a null source counts as empty.
    /// </summary>
    private bool HasItems => HasBodyItems || ItemsSource?.Cast<object>().Any() == true;

    /// <summary>
    /// Uses default(T) as the default value: null for reference types and the zero value for value
    /// types such as the DailyReportSection enum.
    /// </summary>
    private static DependencyProperty Register<T>(string name, PropertyChangedCallback? changed = null) =>
        Register<T>(name, default!, changed);

    private static DependencyProperty Register<T>(string name, T defaultValue, PropertyChangedCallback? changed = null) =>
        DependencyProperty.Register(name, typeof(T), typeof(ReportItemListSection),
            new PropertyMetadata(defaultValue, changed));

    private static void OnLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
        ((ReportItemListSection)d).UpdateLayoutState();

    private static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
        ((ReportItemListSection)d).UpdateTitle();

    private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
        ((ReportItemListSection)d).ApplyReadOnlyToItems();

    /// <summary>
    /// Unsubscribing from the old collection first keeps it from driving updates on this control,
    /// and from keeping the control reachable through its event, after it is replaced.
    /// </summary>
    private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var u = (ReportItemListSection)d;
        if (u._observedItems is not null) u._observedItems.CollectionChanged -= u.OnItemsChanged;
        u._observedItems = e.NewValue as INotifyCollectionChanged;
        if (u._observedItems is not null) u._observedItems.CollectionChanged += u.OnItemsChanged;
        u.ApplyReadOnlyToItems();
        u.UpdateLayoutState();
    }

    /// <summary>
    /// Runs on every add, remove or reset, so newly added items get the current read-only flag and
    /// the header and footer can appear or hide as the list changes between empty and non-empty.
    /// </summary>
    private void OnItemsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        ApplyReadOnlyToItems();
        UpdateLayoutState();
    }

    /// <summary>
    /// Items that don't implement IBaseReportItem are skipped, and a null source does nothing.
    /// Every matching item is set again on each call, not only new ones.
    /// </summary>
    private void ApplyReadOnlyToItems()
    {
        foreach (var item in ItemsSource?.OfType<IBaseReportItem>() ?? Enumerable.Empty<IBaseReportItem>())
            item.IsReadOnly = IsReadOnly;
    }

    private void UpdateLayoutState()
    {
        // Callbacks can fire while InitializeComponent is still setting values, before the named
        // elements are assigned, so it returns until Body exists.
        if (Body is null) return;
        // Read once because HasItems may enumerate the source.
        var hasItems = HasItems;
        // The body depends only on IsExpanded, not on whether there are items.
        Body.Visibility = IsExpanded ? Visibility.Visible : Visibility.Collapsed;
        ColumnHeader.Visibility = hasItems && ColumnHeaderTemplate is not null ? Visibility.Visible : Visibility.Collapsed;
        Footer.Visibility = hasItems && FooterTemplate is not null ? Visibility.Visible : Visibility.Collapsed;
        AddPanel.Visibility = CanAdd && AddCommand is not null ? Visibility.Visible : Visibility.Collapsed;
        // The comment box hides only while IsNone is true.
        CommentBox.Visibility = IsNone ? Visibility.Collapsed : Visibility.Visible;
        NoneButton.Visibility = IsNoneVisible && ToggleNoneCommand is not null ? Visibility.Visible : Visibility.Collapsed;
        // With ShowChevron true and HideChevronWhenEmpty true, an empty section hides the chevron,
        // and Header_MouseLeftButtonUp then ignores clicks, so the section can't be toggled.
        ChevronBox.Visibility = ShowChevron && (hasItems || !HideChevronWhenEmpty) ? Visibility.Visible : Visibility.Collapsed;
        // The chevron is at 0 degrees when expanded and flipped to 180 when collapsed.
        Chevron.RenderTransform = new System.Windows.Media.RotateTransform(IsExpanded ? 0 : 180);
    }

    /// <summary>
    /// Splits the title into up to three runs around the first match, ignoring case and diacritics
    /// under the current culture. For example, Title "Daily Labor" with keyword "labor" gives index
    /// 6 and the runs "Daily ", "Labor" in the semibold font at size 17, and an empty tail. With
    /// HighlightFullTitle the keyword is the title itself, so the whole title is bolded.
    /// </summary>
    private void UpdateTitle()
    {
        // Cleared first because the runs are rebuilt on every title, keyword or flag change.
        TitleText.Inlines.Clear();
        var title = Title ?? string.Empty;
        var keyword = HighlightFullTitle ? title : HighlightKeyword;
        var index = string.IsNullOrEmpty(keyword)
            ? -1
            : System.Globalization.CultureInfo.CurrentCulture.CompareInfo.IndexOf(
                title, keyword, System.Globalization.CompareOptions.IgnoreCase | System.Globalization.CompareOptions.IgnoreNonSpace);

        // With no match, or with a null or empty keyword, the plain title is shown as one run.
        if (index < 0)
        {
            TitleText.Inlines.Add(new System.Windows.Documents.Run(title));
            return;
        }

        TitleText.Inlines.Add(new System.Windows.Documents.Run(title[..index]));
        TitleText.Inlines.Add(new System.Windows.Documents.Run(title.Substring(index, keyword!.Length))
        {
            FontFamily = (FontFamily)FindResource("ApplicationFontSemiBold"),
            FontSize = 17d,
        });
        TitleText.Inlines.Add(new System.Windows.Documents.Run(title[(index + keyword.Length)..]));
    }

    private void Header_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // Clicks toggle expansion only while the chevron is shown, so sections without a chevron
        // keep their current state.
        if (ChevronBox.Visibility == Visibility.Visible) IsExpanded = !IsExpanded;
    }

    private void ShowNotes(object? originatingView)
    {
        // The parameter is the row's element; if it isn't a FrameworkElement whose DataContext is
        // an IBaseReportItem, the call returns silently.
        if ((originatingView as FrameworkElement)?.DataContext is not IBaseReportItem item) return;
        // Packs the item's Id, the originating view and this section's type so the bound command
        // knows which item and section the notes belong to.
        var parameters = new NotesCommandParams
        {
            Id = item.Id,
            OriginatingView = originatingView,
            DailyReportSection = SectionType,
        };
        if (ShowNotesCommand?.CanExecute(parameters) == true) ShowNotesCommand.Execute(parameters);
    }
}
