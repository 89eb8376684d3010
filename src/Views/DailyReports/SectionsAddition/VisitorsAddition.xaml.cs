/*
 * Visitor entry row that keeps the date bounds of its arrival and departure pickers in step with a
 * VisitorItemViewModel. It also fills in default times when an empty picker opens. It watches at
 * most one view model at a time: DataContext changes and Loaded attach the current one, Unloaded
 * detaches it, and each attach reapplies the bounds. Later changes to any of the four min/max date
 * properties reapply them too.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using LannoDor.Core.ViewModels.DailyReports.Sections;

namespace LannoDor.Views.DailyReports.SectionsAddition
{
    /// <summary>
    /// Interaction logic for VisitorsAddition.xaml
    /// </summary>
    public partial class VisitorsAddition : UserControl
    {
        /// <summary>
        /// The view model currently subscribed to. It is null while unloaded or when the
        /// DataContext is of another type.
        /// </summary>
        private VisitorItemViewModel? _viewModel;

        public VisitorsAddition()
        {
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;
            Loaded += (_, _) => Observe(DataContext as VisitorItemViewModel);
            Unloaded += (_, _) => Observe(null);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
            => Observe(e.NewValue as VisitorItemViewModel);

        private void Observe(VisitorItemViewModel? viewModel)
        {
            // Unsubscribes from the previous view model first, so switching or reloading never
            // leaves a duplicate handler.
            if (_viewModel != null)
                _viewModel.PropertyChanged -= ViewModel_PropertyChanged;

            _viewModel = viewModel;

            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += ViewModel_PropertyChanged;
                RefreshPickerBounds();
            }
        }

        private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName is nameof(VisitorItemViewModel.MinimumArrivalDate)
                               or nameof(VisitorItemViewModel.MaximumArrivalDate)
                               or nameof(VisitorItemViewModel.MinimumDepartureDate)
                               or nameof(VisitorItemViewModel.MaximumDepartureDate))
            {
                // InvokeAsync runs the refresh on the UI thread even when the notification is
                // raised from another thread.
                Dispatcher.InvokeAsync(RefreshPickerBounds);
            }
        }

        private void RefreshPickerBounds()
        {
            if (_viewModel == null)
                return;

            Arrival.SetBounds(_viewModel.MinimumArrivalDate, _viewModel.MaximumArrivalDate);
            // When no minimum departure date is set, the departure picker uses the arrival minimum
            // as its lower bound.
            Departure.SetBounds(_viewModel.MinimumDepartureDate ?? _viewModel.MinimumArrivalDate,
                                _viewModel.MaximumDepartureDate);
        }

        private void Arrival_PickerOpening(object sender, System.EventArgs e)
        {
            // A default is set only when no arrival exists yet, so a value the user chose stays
            // untouched.
            if (_viewModel != null && !_viewModel.Entity.Arrival.HasValue)
                _viewModel.SetDefaultArrivalTime();
        }

        private void Departure_PickerOpening(object sender, System.EventArgs e)
        {
            if (_viewModel != null && !_viewModel.Entity.Departure.HasValue)
                _viewModel.SetDefaultDepartureTime();
        }
    }
}
