/*
 * WPF code-behind typed to PhotoPreviewViewModel; its MvxContentPresentation attribute makes the
 * MvvmCross WPF presenter show it as content inside a host window.
 */
using System.Windows.Controls;

namespace LannoDor.Views.PhotosExplorer.Modals
{
    using MvvmCross.Platforms.Wpf.Presenters.Attributes;
    using MvvmCross.Platforms.Wpf.Views;
    using LannoDor.Core.ViewModels.PhotosExplorer.Modals;

    /// <summary>
    /// Interaction logic for PhotoPreviewView.xaml
    /// </summary>
    [MvxContentPresentation]
    public partial class PhotoPreviewView : MvxWpfView<PhotoPreviewViewModel>
    {
        public PhotoPreviewView()
        {
            // Builds the markup.
            InitializeComponent();
        }
    }
}
