/*
 * Code-behind for the CountViewModel popover that only loads its XAML and declares the
 * IRelativeAlignWithBottomOf and IRelativeRightOf placement interfaces.
 */
using MvvmCross.Platforms.Wpf.Views;
using System.Windows;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class CountView : MvxWpfView<CountViewModel>, IRelativeAlignWithBottomOf, IRelativeRightOf
    {
        public CountView()
        {
            InitializeComponent();
        }
    }
}
