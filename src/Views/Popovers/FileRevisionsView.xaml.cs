/*
 * MvvmCross WPF view for FileRevisionsViewModel; its constructor only loads the XAML, and it
 * implements IPreventPreviousViewDisabling.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Browse;

namespace LannoDor.Views.Popovers
{
    public partial class FileRevisionsView : MvxWpfView<FileRevisionsViewModel>, IPreventPreviousViewDisabling
    {
        public FileRevisionsView()
        {
            InitializeComponent();
        }
    }
}
