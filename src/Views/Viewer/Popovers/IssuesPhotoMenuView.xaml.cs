/*
 * Code-behind for the IssuesPhotoMenuViewModel popover that only loads its XAML and declares the
 * IHorizontalCenterPopup and IRelativeBelowOf placement interfaces, adding no members.
 */
using System.Windows;
using System.Windows.Controls;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.Views.Viewer.Popovers
{
    //It provides horizoncal center and below        
    public partial class IssuesPhotoMenuView : MvxWpfView<IssuesPhotoMenuViewModel>, IHorizontalCenterPopup,
        IRelativeBelowOf
    {
        public IssuesPhotoMenuView()
        {
            InitializeComponent();
        }
    }
}
