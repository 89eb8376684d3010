/*
 * Hosts the browser control taken from the registered ICustomFormsService and mirrors that
 * service's form-page readiness into the IsFormPageReady dependency property. The browser is
 * attached when the DataContext changes while a view model exists and BrowserHost is still empty.
 * From Loaded to Unloaded the view listens to FormPageReadyChanged, and the resolved service is
 * cached in a field so the same instance is unsubscribed later.
 */
using System;
using System.Windows;
using MvvmCross;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.Interfaces;
using LannoDor.Core.ViewModels.Preferences;
using LannoDor.Wpf.Services;

namespace LannoDor.Views.Preferences
{
    public partial class CustomFormSelectionView : MvxWpfView<CustomFormSelectionViewModel>
    {
        public static readonly DependencyProperty IsFormPageReadyProperty =
            DependencyProperty.Register(
                nameof(IsFormPageReady),
                typeof(bool),
                typeof(CustomFormSelectionView),
                new PropertyMetadata(false));

        /// <summary>
        /// Set on the first successful resolve; it stays null if the registered service is not a
        /// CustomFormsService, and then each call resolves again.
        /// </summary>
        private CustomFormsService? _customFormsService;

        public CustomFormSelectionView()
        {
            InitializeComponent();

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        public bool IsFormPageReady
        {
            get => (bool)GetValue(IsFormPageReadyProperty);
            set => SetValue(IsFormPageReadyProperty, value);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Returns early unless the DataContext changed, a view model is present and
            // BrowserHost is empty, so a browser already hosted here is not replaced.
            if (e.Property.Name != DataContextProperty.Name || ViewModel == null || BrowserHost.Content != null)
            {
                return;
            }

            var customFormsService = ResolveCustomFormsService();

            if (customFormsService != null)
            {
                BrowserHost.Content = customFormsService.Browser;
            }
        }

        private CustomFormsService? ResolveCustomFormsService()
        {
            return _customFormsService ??= Mvx.IoCProvider.Resolve<ICustomFormsService>() as CustomFormsService;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var customFormsService = ResolveCustomFormsService();
            if (customFormsService == null)
            {
                return;
            }

            customFormsService.FormPageReadyChanged += OnFormPageReadyChanged;
            // Seeds the property with the current value so it is correct before any change event
            // arrives.
            IsFormPageReady = customFormsService.IsFormPageReady;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_customFormsService != null)
            {
                _customFormsService.FormPageReadyChanged -= OnFormPageReadyChanged;
            }
        }

        private void OnFormPageReadyChanged(object? sender, EventArgs e)
        {
            // Sets the property through the Dispatcher in case the event fires off the UI thread;
            // the null-forgiving operator holds because this handler is only subscribed after the
            // service was resolved.
            Dispatcher.InvokeAsync(() => IsFormPageReady = _customFormsService!.IsFormPageReady);
        }
    }
}
