/*
 * Code-behind for the text samples screen; its constructor only loads its XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels;

namespace LannoDor.Views
{
    public partial class TextSamplesView : MvxWpfView<TextSamplesViewModel>
    {
        public TextSamplesView()
        {
            InitializeComponent();
        }
    }
}
