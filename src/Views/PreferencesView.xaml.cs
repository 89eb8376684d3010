/*
 * Code-behind for the preferences screen, typed to PreferencesViewModel, which only calls
 * InitializeComponent.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels;

namespace LannoDor.Views
{
    public partial class PreferencesView : MvxWpfView<PreferencesViewModel>
    {
        public PreferencesView()
        {
            this.InitializeComponent();
        }
    }
}
