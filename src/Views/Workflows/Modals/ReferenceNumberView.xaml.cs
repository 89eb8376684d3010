/*
 * MvvmCross view for ReferenceNumberViewModel that loads its XAML and declares
 * IVerticalCenterPopup and IRelativeRightOf without adding members.
 */
namespace LannoDor.Views.Workflows.Modals
{
    using Core.ViewModels.Workflows.Modals;
    using MvvmCross.Platforms.Wpf.Views;

    public partial class ReferenceNumberView : MvxWpfView<ReferenceNumberViewModel>, IVerticalCenterPopup, IRelativeRightOf
    {
        public ReferenceNumberView()
        {
            InitializeComponent();
        }
    }
}
