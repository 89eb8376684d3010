/*
 * Code-behind for the HyperlinkPopupViewModel popover that only loads its XAML and declares the
 * IRelativeBelowOf and IRelativeRightOf placement interfaces.
 */
using System.Windows;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Viewer;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class HyperlinkPopupView : MvxWpfView<HyperlinkPopupViewModel>, IRelativeBelowOf,
        IRelativeRightOf
    {
        public HyperlinkPopupView()
        {
            InitializeComponent();
        }
    }
}
