/*
 * Drives a dropdown with a search box and checkable items, and shows the current selection as
 * badges, as a text summary or as the placeholder. Clicking an item or select-all toggles flags
 * through DropdownSelection; Commit then rebuilds SelectedItems from the flagged items, which
 * refreshes the summary through the property callback, and redraws the list. The control
 * subscribes to the selected collection only while loaded, so that in-place changes made elsewhere
 * also refresh the summary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using LannoDor.Converters;
using LannoDor.Core.Converters;
using LannoDor.Core.Helpers;
using LannoDor.Core.Interfaces;

namespace LannoDor.Controls.Sections
{
    public partial class MultiSelectDropdown : UserControl
    {
        /// <summary>
        /// One converter instance is reused for every display-name lookup, both in the summary and
        /// in the search filter.
        /// </summary>
        private readonly LocalizedFullNameConverter _fullNameConverter = new LocalizedFullNameConverter();

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(MultiSelectDropdown), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register(nameof(SelectedItems), typeof(ObservableCollection<IDropdownItem>), typeof(MultiSelectDropdown),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemsChanged));

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(MultiSelectDropdown), new PropertyMetadata(false));

        /// <summary>
        /// Placeholder, ShowUserBadges and BadgeLimit share the SelectedItems callback, so changing
        /// any of them redraws the summary.
        /// </summary>
        public static readonly DependencyProperty PlaceholderProperty =
            DependencyProperty.Register(nameof(Placeholder), typeof(string), typeof(MultiSelectDropdown), new PropertyMetadata(null, OnSelectedItemsChanged));

        public static readonly DependencyProperty ShowUserBadgesProperty =
            DependencyProperty.Register(nameof(ShowUserBadges), typeof(bool), typeof(MultiSelectDropdown), new PropertyMetadata(false, OnSelectedItemsChanged));

        /// <summary>
        /// Defaults to 15 and is passed to AssigneeBadgesConverter as its converter parameter.
        /// </summary>
        public static readonly DependencyProperty BadgeLimitProperty =
            DependencyProperty.Register(nameof(BadgeLimit), typeof(int), typeof(MultiSelectDropdown), new PropertyMetadata(15, OnSelectedItemsChanged));

        public MultiSelectDropdown()
        {
            InitializeComponent();
            // Subscription is tied to the visual lifetime, so that a collection living longer than
            // the control does not keep calling it after unload.
            Loaded += (_, _) => Attach(SelectedItems);
            Unloaded += (_, _) => Detach(SelectedItems);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public ObservableCollection<IDropdownItem>? SelectedItems
        {
            get => (ObservableCollection<IDropdownItem>?)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public string? Placeholder
        {
            get => (string?)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public bool ShowUserBadges
        {
            get => (bool)GetValue(ShowUserBadgesProperty);
            set => SetValue(ShowUserBadgesProperty, value);
        }

        public int BadgeLimit
        {
            get => (int)GetValue(BadgeLimitProperty);
            set => SetValue(BadgeLimitProperty, value);
        }

        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dropdown = (MultiSelectDropdown)d;
            // Only a SelectedItems change moves the subscription; for the other properties that
            // share this callback, only the summary is redrawn.
            if (ReferenceEquals(e.Property, SelectedItemsProperty))
            {
                dropdown.Detach(e.OldValue);
                // While not loaded the subscription is skipped, and the Loaded handler attaches to
                // whatever collection is current at that time.
                if (dropdown.IsLoaded)
                {
                    dropdown.Attach(e.NewValue);
                }
            }

            dropdown.UpdateSummary();
        }

        private void Attach(object? collection)
        {
            if (collection is INotifyCollectionChanged observable)
            {
                observable.CollectionChanged -= OnSelectedCollectionChanged;
                observable.CollectionChanged += OnSelectedCollectionChanged;
            }
        }

        private void Detach(object? collection)
        {
            if (collection is INotifyCollectionChanged observable)
            {
                observable.CollectionChanged -= OnSelectedCollectionChanged;
            }
        }

        private void OnSelectedCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateSummary();
        }

        /// <summary>
        /// Uses the converter's result when it is a string and otherwise falls back to the raw
        /// Name; a null item yields null.
        /// </summary>
        private string DisplayName(IDropdownItem item) =>
            _fullNameConverter.Convert(item?.Name, typeof(string), null, CultureInfo.CurrentCulture) as string
            ?? item?.Name;

        private void UpdateSummary()
        {
            var selected = DropdownSelection.Named(SelectedItems);
            // Badge mode needs at least one selected item; with none, the code falls through to
            // the text path, which can then show the placeholder.
            if (ShowUserBadges && selected.Count > 0)
            {
                Badges.ItemsSource =
                    new AssigneeBadgesConverter().Convert(selected, typeof(IEnumerable), BadgeLimit, CultureInfo.CurrentCulture) as IEnumerable;
                Badges.Visibility = Visibility.Visible;
                // With one selection the name is shown next to its badge with a left margin of 13;
                // with two or more only badges show and the text is cleared.
                Summary.Text = selected.Count == 1 ? DisplayName(selected[0]) : null;
                Summary.Margin = new Thickness(selected.Count == 1 ? 13 : 0, 0, 0, 0);
                return;
            }

            Badges.ItemsSource = null;
            Badges.Visibility = Visibility.Collapsed;
            Summary.Margin = new Thickness(0);
            // The placeholder appears only when DropdownSelection.Summary returns null.
            Summary.Text = DropdownSelection.Summary(selected, DisplayName) ?? Placeholder;
        }

        private void Toggle_Checked(object sender, RoutedEventArgs e)
        {
            // Opening resets the search. The explicit refresh below is still needed because
            // clearing text that is already empty raises no TextChanged.
            Search.Text = string.Empty;
            RefreshItems();
        }

        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            RefreshItems();
        }

        private void RefreshItems()
        {
            var source = ItemsSource?.OfType<IDropdownItem>();
            var filtered = DropdownSelection.Filter(source, Search.Text, DisplayName);
            // Clearing the source first forces the list to rebuild its rows, even when Filter
            // returns the same instance with changed flags.
            Items.ItemsSource = null;
            Items.ItemsSource = filtered;
            // Stores whether every item in the filtered view is selected, so that select-all
            // reflects only the visible items.
            SelectAllBox.Tag = DropdownSelection.AreAllSelected(filtered);
        }

        private void Commit()
        {
            var source = ItemsSource?.OfType<IDropdownItem>();
            // Assigns a new collection rather than changing the old one in place, so the property
            // callback moves the subscription and updates the summary, and the two-way binding
            // pushes the new selection to the source.
            SelectedItems = DropdownSelection.SelectedOf(source);
            RefreshItems();
        }

        private void Item_Click(object sender, RoutedEventArgs e)
        {
            // The clicked row's DataContext is the item, and the cast yields null if it is not an
            // IDropdownItem.
            DropdownSelection.Toggle((sender as FrameworkElement)?.DataContext as IDropdownItem);
            Commit();
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Acts on the items currently displayed, so with a search active, select-all toggles
            // only the matching items.
            var displayed = Items.ItemsSource?.OfType<IDropdownItem>().ToList();
            DropdownSelection.ToggleAll(displayed);
            Commit();
        }
    }
}
