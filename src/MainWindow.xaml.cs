/*
 * Reports user input and the minimized state of the main window to the session manager, and closes
 * secondary windows when the main window closes. ForceSyncOnNextActivation sets a one-shot flag;
 * the next OnActivated clears it and requests a forced manual sync. This lets another window, such
 * as the embedded browser, ask for a sync that runs when the user returns here.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MvvmCross.Base;
using MvvmCross.Controls;
using MvvmCross.Core;
using MvvmCross.Logging;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using Microsoft.Win32;
using MvvmCross;
using LannoDor.Core.Interfaces;
using LannoDor.Core.Extensions;
using LannoDor.Core;
using Microsoft.Web.WebView2.Core;
using LannoDor.Core.ViewModels;
using Microsoft.Web.WebView2.Wpf;
using System.Web;
using LannoDor.Core.Utilities;
using System.Reactive.Disposables;
using MvvmCross.Platforms.Wpf.Presenters;
using LannoDor.Logging;
using LannoDor.Core.Services;
using LannoDor.Services;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Client;
using LannoDor.Core.PresentationHints;
using System.Windows.Media.Effects;
using MvvmCross;
using Color = System.Windows.Media.Color;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Settings;
using static System.Net.Mime.MediaTypeNames;

namespace LannoDor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MvxWindow
    {
        /// <summary>
        /// Set by ForceSyncOnNextActivation and consumed by the next OnActivated.
        /// </summary>
        private bool _forceSyncOnNextActivation;
        private SessionManager _sessionManager;

        public SessionManager SessionManager
        {
            get
            {
                if (_sessionManager == null)
                {
                    // Resolved on first use. The 'as' cast yields null if the registered
                    // implementation is another type.
                    _sessionManager = Mvx.IoCProvider.Resolve<ISessionManager>() as SessionManager;
                }

                return _sessionManager;
            }
        }

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Container_OnManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Prevents the rubber band from animating when scrolling
            e.Handled = true;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Runs after the base closing logic and asks the presenter to close secondary windows.
            Mvx.IoCProvider.Resolve<IMvxWpfViewPresenter>().ChangePresentation(new CloseSecondaryWindowPresentationHint());
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Every mouse move over the window, like every key press below, counts as user input
            // for the session.
            SessionManager.SetHasInput();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            SessionManager.SetHasInput();
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);

            // Only the Minimized state counts; Normal and Maximized both report false.
            SessionManager.IsMinimized = WindowState == WindowState.Minimized;
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            if (_forceSyncOnNextActivation)
            {
                // The flag is cleared before requesting, so later activations do not sync again
                // until the flag is set anew.
                _forceSyncOnNextActivation = false;
                Mvx.IoCProvider.Resolve<GlobalSyncService>().RequestManualSync(true, true, true);
            }
        }

        public void ForceSyncOnNextActivation()
        {
            _forceSyncOnNextActivation = true;
        }
    }
}
