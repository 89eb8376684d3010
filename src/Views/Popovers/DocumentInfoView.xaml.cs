/*
 * MvvmCross WPF view for DocumentInfoViewModel; it loads its XAML and declares
 * IHorizontalCenterPopup and IRelativeBelowOf.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Viewer;

namespace LannoDor.Views.Popovers
{
    public partial class DocumentInfoView : MvxWpfView<DocumentInfoViewModel>, IHorizontalCenterPopup, IRelativeBelowOf
    {
        public DocumentInfoView()
        {
            InitializeComponent();
        }
    }
}
