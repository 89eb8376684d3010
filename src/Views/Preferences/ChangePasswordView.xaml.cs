/*
 * WPF view typed to ChangePasswordViewModel; its code-behind does nothing beyond loading the XAML,
 * which holds the controls and their bindings.
 */
using System.Windows;
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels;
using LannoDor.Core.ViewModels.Preferences;
using WindowCaptionControl = LannoDor.CustomControls.WindowCaptionControl;

namespace LannoDor.Views.Preferences
{
    public partial class ChangePasswordView : MvxWpfView<ChangePasswordViewModel>
    {
        public ChangePasswordView()
        {
            // Loads the XAML-defined controls, so it must run before any of them are used.
            this.InitializeComponent();
        }
    }
}
