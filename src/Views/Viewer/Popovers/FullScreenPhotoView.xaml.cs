/*
 * Code-behind for the FullScreenPhotoViewModel view; it only loads its XAML, and it implements no
 * placement interfaces, unlike most views in this folder.
 */
using System.Windows;
using System.Windows.Controls;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.Views.Viewer.Popovers
{
    /// <summary>
    /// Interaction logic for FullScreenPhotoView.xaml
    /// </summary>
    public partial class FullScreenPhotoView : MvxWpfView<FullScreenPhotoViewModel>
    {
        public FullScreenPhotoView()
        {
            InitializeComponent();
        }
    }
}
