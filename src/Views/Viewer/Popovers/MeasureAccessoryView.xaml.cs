/*
 * Code-behind for the MeasureAccessoryViewModel popover that only loads its XAML and declares the
 * IRelativeLeftOf, IVerticalCenterPopup and IPreventPreviousViewDisabling interfaces.
 */
using System.Windows;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Annotations;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class MeasureAccessoryView : MvxWpfView<MeasureAccessoryViewModel>, IRelativeLeftOf,
        IVerticalCenterPopup, IPreventPreviousViewDisabling
    {
        public MeasureAccessoryView()
        {
            InitializeComponent();
        }
    }
}
