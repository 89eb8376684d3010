/*
 * MvvmCross WPF view for CustomFormsProAdViewModel; the MvxContentPresentation attribute has the
 * WPF presenter show it as content.
 */
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Preferences;

namespace LannoDor.Views.Preferences
{
    [MvxContentPresentation]
    public partial class CustomFormsProAdView : MvxWpfView<CustomFormsProAdViewModel>
    {
        public CustomFormsProAdView()
        {
            InitializeComponent();
        }
    }
}
