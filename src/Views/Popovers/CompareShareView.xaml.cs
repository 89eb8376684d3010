/*
 * MvvmCross WPF view for CompareShareViewModel that loads its XAML and declares
 * IHorizontalCenterPopup and IRelativeBelowOf, with no members of its own.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.Views.Popovers
{
    public partial class CompareShareView : MvxWpfView<CompareShareViewModel>, IHorizontalCenterPopup, IRelativeBelowOf
    {
        public CompareShareView()
        {
            InitializeComponent();
        }
    }
}
