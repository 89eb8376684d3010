/*
 * MvvmCross WPF view for EditProfileViewModel whose constructor does nothing beyond loading the
 * XAML layout.
 */
using System.Windows.Controls;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Preferences;

namespace LannoDor.Views.Preferences
{
    public partial class EditProfileView : MvxWpfView<EditProfileViewModel>
    {
        public EditProfileView()
        {
            InitializeComponent();
        }
    }
}
