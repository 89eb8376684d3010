/*
 * Popover view for SelectAnnotationColorViewModel that adds one computed placement flag to three
 * marker-style interfaces.
 */
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class SelectColorView : MvxWpfView<SelectAnnotationColorViewModel>,
        IRelativeLeftOf,
        IRelativeAlignWithTopOf,
        IKeepInsideContainerVertically
    {
        public SelectColorView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The null-conditional makes this false before a view model is attached; it is true only
        /// when IsCustomColorsEnabled is true.
        /// </summary>
        public bool KeepInsideContainerVertically => 
            base.ViewModel?.IsCustomColorsEnabled == true;
    }
}
