/*
 * View class named StampList, typed to StampListViewModel and tagged
 * IPreventPreviousViewDisabling; it only loads its XAML.
 */
using System.Windows;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class StampList : MvxWpfView<StampListViewModel>,
        IPreventPreviousViewDisabling
    {
        public StampList()
        {
            this.InitializeComponent();
        }
    }
}
