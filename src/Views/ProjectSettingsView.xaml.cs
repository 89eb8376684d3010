/*
 * Code-behind for the project settings screen; the constructor only loads its XAML layout and adds
 * nothing more.
 */
using System.Windows;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels;

namespace LannoDor.Views
{
    public partial class ProjectSettingsView : MvxWpfView<ProjectSettingsViewModel>
    {
        public ProjectSettingsView()
        {
            this.InitializeComponent();
        }

    }
}
