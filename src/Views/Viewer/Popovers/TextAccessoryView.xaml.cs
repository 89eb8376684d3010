/*
 * Code-behind for the text accessory popover, bound to TextAccessoryViewModel and implementing two
 * placement interfaces.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Annotations;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class TextAccessoryView : MvxWpfView<TextAccessoryViewModel>, IRelativeLeftOf, IVerticalCenterPopup
    {
        public TextAccessoryView()
        {
            InitializeComponent();
        }
    }
}
