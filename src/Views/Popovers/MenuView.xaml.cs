/*
 * MvvmCross WPF view for MenuViewModel whose constructor does nothing beyond loading the XAML
 * layout.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels;

namespace LannoDor.Views.Popovers
{
    public partial class MenuView : MvxWpfView<MenuViewModel>
    {
        public MenuView()
        {
            InitializeComponent();
        }
    }
}
