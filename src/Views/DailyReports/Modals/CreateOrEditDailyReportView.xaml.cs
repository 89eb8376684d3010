/*
 * Closes this modal's view model with a null result whenever a CloseAllModals message is published
 * while the view is loaded, handling it on the main thread.
 */
using System.Reactive.Disposables;
using System.Windows.Controls;

using MvvmCross;

using LannoDor.Core.Messages;
using LannoDor.Core.ViewModels.DailyReports.Modals;

namespace LannoDor.Views.DailyReports.Modals
{
    /// <summary>
    /// Interaction logic for CreateOrEditDailyReportView.xaml
    /// </summary>
    public partial class CreateOrEditDailyReportView
    {
        /// <summary>
        /// The SerialDisposable disposes the previous subscription when a new one is assigned, so
        /// repeated Loaded events never stack handlers.
        /// </summary>
        private readonly SerialDisposable _closeSubscription = new();
        public CreateOrEditDailyReportView()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var messenger = Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>();
            _closeSubscription.Disposable = messenger.SubscribeOnMainThread<CloseAllModals>(_ => ViewModel?.Close(null));
        }

        private void OnUnloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Assigning null disposes the current subscription.
            _closeSubscription.Disposable = null;
        }
    }
}
