/*
 * Drives the workflow detail screen's code-behind, syncing tab radio buttons to the view model's
 * SelectedTab, rotating the history sort arrow, and scrolling to a group on request. A messenger
 * subscription for scroll requests is held only while the view is loaded: OnLoaded creates it and
 * OnUnloaded disposes and clears it, so a later load subscribes again. On each data context change
 * the old view model's PropertyChanged handler is removed before the new one is added, so at most
 * one view model is observed at a time.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using LannoDor.Core.Enums.Workflow;
using LannoDor.Core.Helpers;
using LannoDor.Core.ViewModels.Workflows;
using LannoDor.Core.Extensions;
using LannoDor.Core.Messages;
using LannoDor.Core.ViewModels.Workflows.Groups;
using LannoDor.Client.Entities.Workflow;

namespace LannoDor.Views.Workflows
{
    [MvxContentPresentation]
    public partial class WorkflowDetailView : MvxWpfView<WorkflowDetailViewModel>
    {
        private MvxSubscriptionToken _scrollToken;
        private INotifyPropertyChanged _observedViewModel;
        /// <summary>
        /// Each read resolves the language binder and passes its GetText to the formatter; the flag
        /// is true here for cost and false below for schedule.
        /// </summary>
        public string CostImpactPlaceholder => WorkflowImpactFormatter.Placeholder(true,
            Mvx.IoCProvider.Resolve<IMvxLanguageBinder>().GetText);
        public string ScheduleImpactPlaceholder => WorkflowImpactFormatter.Placeholder(false,
            Mvx.IoCProvider.Resolve<IMvxLanguageBinder>().GetText);

        private readonly IMvxMessenger _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

        public WorkflowDetailView()
        {
            InitializeComponent();

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            DataContextChanged += OnDataContextChanged;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, so the null check keeps a single subscription.
            if (_scrollToken == null)
            {
                // Delivery on the main thread lets OnScrollTo touch controls directly.
                _scrollToken = _messenger.SubscribeOnMainThread<WorkflowScrollToMessage>(OnScrollTo);
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _scrollToken?.Dispose();
            // Clearing the token lets the next OnLoaded subscribe again.
            _scrollToken = null;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_observedViewModel != null)
            {
                _observedViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }

            // A null or non-notifying data context leaves nothing observed.
            _observedViewModel = e.NewValue as INotifyPropertyChanged;

            if (_observedViewModel != null)
            {
                _observedViewModel.PropertyChanged += OnViewModelPropertyChanged;
            }
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to FilteredHistoryItems triggers a redraw of the sort arrow, reading
            // the current sort direction at that time.
            if (e.PropertyName == nameof(WorkflowDetailViewModel.FilteredHistoryItems))
            {
                // Queues the rotation on the view's dispatcher, so it runs on the UI thread after
                // the notification returns.
                Dispatcher.BeginInvoke(
                    () =>
                    {
                        // Ascending order rotates the arrow to -90 degrees, any other order to 90.
                        SortArrow.RenderTransform = new RotateTransform(ViewModel.IsHistorySortedByDateAscending ? -90 : 90);
                    });
            }
        }

        private void DetailsTab_Checked(object sender, RoutedEventArgs e)
        {
            // Checked can fire before a view model is attached, so the null check skips that case.
            if (ViewModel != null)
            {
                ViewModel.SelectedTab = WorkflowTabs.Details;
            }
        }

        private void HistoryTab_Checked(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.SelectedTab = WorkflowTabs.History;
            }
        }

        private void OnScrollTo(WorkflowScrollToMessage message)
        {
            // Selects the details tab before scrolling.
            DetailsTab.IsChecked = true;

            // The message's section is mapped to a group type; only a GroupViewModel with that
            // Type matches, and other item kinds never do.
            var group = message.Section.ToWorkflowGroup();
            GroupsList.ScrollToGroup(item => item is GroupViewModel groupViewModel
                                             && groupViewModel.Type == group);
        }
    }
}
