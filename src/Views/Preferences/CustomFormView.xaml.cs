/*
 * Attaches the browser of the resolved CustomFormsService to BrowserHost once a view model arrives
 * through the DataContext, first taking it out of whichever ContentControl held it before.
 */
using System.Windows;
using System.Windows.Controls;
using MvvmCross;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.Interfaces;
using LannoDor.Core.ViewModels.Preferences;
using LannoDor.Wpf.Services;


namespace LannoDor.Views.Preferences
{
    public partial class CustomFormView : MvxWpfView<CustomFormViewModel>
    {
        public CustomFormView()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Acts only on DataContext changes while a view model exists and BrowserHost is empty.
            if (e.Property.Name != DataContextProperty.Name || ViewModel == null || BrowserHost.Content != null)
            {
                return;
            }

            // The service is resolved on each qualifying change rather than cached; if the
            // registration is not a CustomFormsService, nothing is attached.
            if (Mvx.IoCProvider.Resolve<ICustomFormsService>() is CustomFormsService customFormsService)
            {
                // The browser is shared, so take it out of any other host before attaching it here.
                if (customFormsService.Browser is FrameworkElement browser && browser.Parent is ContentControl previousHost && previousHost != BrowserHost)
                {
                    previousHost.Content = null;
                }
                BrowserHost.Content = customFormsService.Browser;
            }
        }
    }
}
