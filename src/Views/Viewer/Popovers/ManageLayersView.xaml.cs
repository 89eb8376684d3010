/*
 * Layers popover whose placement target and vertical alignment both follow the view model's
 * IsChangingGroupLayers flag, so the two properties always switch together.
 */
using System.Windows;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Viewer;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class ManageLayersView : MvxWpfView<ManageLayersViewModel>, IRelativeLeftOf, IPlacementElement, IRelativeVeritcalAlign
    {
        /// <summary>
        /// nameof makes each constant equal to its own identifier, so these strings must match the
        /// names of the target elements exactly.
        /// </summary>
        private const string AnnotationSideBar = nameof(AnnotationSideBar);
        private const string MeasureSideBar = nameof(MeasureSideBar);

        public ManageLayersView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads ViewModel, so it must only be used after the view model is set. Example: when
        /// IsChangingGroupLayers is true this returns "MeasureSideBar", otherwise
        /// "AnnotationSideBar".
        /// </summary>
        public string ElementName => ViewModel.IsChangingGroupLayers ? MeasureSideBar : AnnotationSideBar;

        /// <summary>
        /// Follows the same flag as ElementName: true gives TopOf, false gives BottomOf.
        /// </summary>
        public VerticalAlignWith VerticalAlign => ViewModel.IsChangingGroupLayers ? VerticalAlignWith.TopOf : VerticalAlignWith.BottomOf;
    }
}
