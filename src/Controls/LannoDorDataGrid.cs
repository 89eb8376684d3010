/*
 * Extends DataGrid so that releasing the left mouse button over a cell either runs a bound command
 * or toggles a row's check state. OnInitialized hooks MouseUp and applies the multiple-selection
 * flag. OnMouseUp takes the element under the pointer, and HandleSelection climbs from it to the
 * DataGridCell. In single mode the grid's SelectedItem goes to SelectedItemCommand. In extended
 * mode the cell's SelectableItemViewModel has Selected flipped and the grid's own selection is
 * emptied. The flag's change callback and OnInitialized both set SelectionMode and show or hide a
 * first column whose header is "Selected".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LannoDor.Core.ViewModels.Browse;

namespace LannoDor.Controls
{
    /// <summary>
    /// Custom grid that adds mouse event for the sole purpose of
    /// activating a search action when a search criteria has been 
    /// selected in a search grid.
    /// </summary>
    public class LannoDorDataGrid : DataGrid
    {
        /// <summary>
        /// Set to the item handed to SelectedItemCommand each time the command runs in single
        /// selection mode.
        /// </summary>
        private object _currentSelectedItem;
        /// <summary>
        /// Header value that marks Columns[0] as the selection column, which is shown only in
        /// multiple selection mode. It is compared with Equals, so the header must be exactly this
        /// string.
        /// </summary>
        public const string SelectionColumnField = "Selected";

        /// <summary>
        /// Command run with SelectedItem on a left-button release. While it is null no click is
        /// acted on, not even the extended-mode toggle.
        /// </summary>
        public static readonly DependencyProperty SelectedItemCommandProperty =
            DependencyProperty.Register("SelectedItemCommand", typeof (ICommand),
                typeof (LannoDorDataGrid), new UIPropertyMetadata(null));

        /// <summary>
        /// Defaults to false, and a default value raises no change callback, so OnInitialized
        /// applies the flag itself.
        /// </summary>
        public static readonly DependencyProperty IsMultipleSelectionEnabledProperty =
            DependencyProperty.Register("IsMultipleSelectionEnabled", typeof(bool),
                typeof(LannoDorDataGrid), new PropertyMetadata(false, IsMultipleSelectionEnabledChanged));

        static LannoDorDataGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (LannoDorDataGrid),
                new FrameworkPropertyMetadata(typeof (LannoDorDataGrid)));
            ItemsSourceProperty.OverrideMetadata(typeof (LannoDorDataGrid),
                new FrameworkPropertyMetadata((PropertyChangedCallback)null, (CoerceValueCallback)null));
        }

        public ICommand SelectedItemCommand
        {
            get { return (ICommand) GetValue(SelectedItemCommandProperty); }

            set { SetValue(SelectedItemCommandProperty, value); }
        }

        public bool IsMultipleSelectionEnabled
        {
            get { return (bool)GetValue(IsMultipleSelectionEnabledProperty); }

            set { SetValue(IsMultipleSelectionEnabledProperty, value); }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            MouseUp += OnMouseUp;
            // Applied here so SelectionMode and the selection column match the flag even when it
            // stayed at its default and the callback never ran.
            SelectionMode = IsMultipleSelectionEnabled
                ? DataGridSelectionMode.Extended
                : DataGridSelectionMode.Single;
            ToggleSelectionColumn(this, IsMultipleSelectionEnabled);
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            // Mouse.DirectlyOver is the innermost element under the pointer. A target that is not
            // a FrameworkElement ends handling.
            var item = Mouse.DirectlyOver as FrameworkElement;

            if (item == null)
            {
                return;
            }

            HandleSelection(item);
        }

        private void HandleSelection(FrameworkElement item)
        {
            // The SelectedItem and SelectedItems get cleared at some point between mouse over
            // and mouseUp.
            // TemplatedParent will indicate the item the mouse is currently over

            var itemTemplateParent = item.TemplatedParent as FrameworkElement;

            if (itemTemplateParent == null)
            {
                return;
            }


            // The cell is either the templated parent itself or that element's logical Parent;
            // anything else stops here.
            var cell = itemTemplateParent as DataGridCell;
            if (cell == null)
            {
                cell = itemTemplateParent.Parent as DataGridCell;
                if (cell == null)
                {
                    cell = itemTemplateParent as DataGridCell;
                    if (cell == null)
                    {
                        return;
                    }
                }
            }

            // If the command is null don't do anything
            if (SelectedItemCommand == null)
            {
                return;
            }

            // Handle if we are using multiple selection mode
            if (SelectionMode == DataGridSelectionMode.Extended)
            {
                // Toggle the selected checkbox state
                var vm = cell.DataContext as SelectableItemViewModel;

                // Only rows whose data is a SelectableItemViewModel toggle; other rows still have
                // the selection cleared below.
                if (vm != null)
                {
                    vm.Selected = !vm.Selected;
                }

                // Clear out all selections (so there is only ever 1) - so it starts out 
                // without anything selected.
                SelectedItems.Clear();
            }
            else if (SelectedItemCommand.CanExecute(SelectedItem))
            {
                // In single mode the command runs only when CanExecute accepts the current
                // SelectedItem, which may be null.
                _currentSelectedItem = SelectedItem;
                SelectedItemCommand.Execute(SelectedItem);
            }
        }

        private static void IsMultipleSelectionEnabledChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var grid = d as LannoDorDataGrid;
            var enabled = (bool) e.NewValue;

            // Either way the selection is emptied: on enable after switching to Extended, on
            // disable before switching to Single.
            if (enabled)
            {
                grid.SelectionMode = DataGridSelectionMode.Extended;
                grid.SelectedItems.Clear();
            }
            else
            {
                grid.SelectedItems.Clear();
                grid.SelectionMode = DataGridSelectionMode.Single;
            }

            ToggleSelectionColumn(grid, enabled);
        }

        private static void ToggleSelectionColumn(LannoDorDataGrid view, bool isMultipleSelectionEnabled)
        {
            // Does nothing when there are no columns yet or when the first column's header is not
            // SelectionColumnField. For example, header "Selected" with the flag true gives
            // Visible, and with the flag false gives Collapsed.
            if (view.Columns.Count > 0 && Equals(view.Columns[0].Header, SelectionColumnField))
            {
                view.Columns[0].Visibility = isMultipleSelectionEnabled
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }
    }
}
