/*
 * MvvmCross WPF view typed to DocumentViewerViewModel; its constructor only loads the XAML markup.
 */
namespace LannoDor.Views.Viewer
{
    using Core.ViewModels.Viewer;
    using MvvmCross.Platforms.Wpf.Views;

    public partial class DocumentViewerView : MvxWpfView<DocumentViewerViewModel>
    {
        public DocumentViewerView()
        {
            InitializeComponent();
        }
    }
}
