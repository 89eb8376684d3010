/*
 * Smart links popover that always names the same element, "AnnotationSideBar", as its placement
 * target, left of it and aligned with its bottom.
 */
using System.Windows;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Viewer;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class ManageSmartLinksView : MvxWpfView<ManageSmartLinksViewModel>, IRelativeLeftOf,
        IRelativeAlignWithBottomOf, IPlacementElement
    {
        /// <summary>
        /// Public and fixed, so ElementName returns the same target whatever the view model's
        /// state.
        /// </summary>
        public const string TargetName = "AnnotationSideBar";

        public ManageSmartLinksView()
        {
            InitializeComponent();
        }

        public string ElementName => TargetName;
    }
}
