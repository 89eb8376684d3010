/*
 * Code-behind for the calibration-and-ratio popover, bound to CalibrationAndRatioViewModel.
 * Besides loading its XAML, it reports MeasureSideBar through ElementName and implements three
 * placement interfaces.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Annotations;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class CalibrationAndRatioView : MvxWpfView<CalibrationAndRatioViewModel>, IRelativeAlignWithTopOf, IRelativeLeftOf, IPlacementElement
    {
        public const string TargetName = "MeasureSideBar";
        public string ElementName
        {
            get
            {
                return TargetName;
            }
        }
        public CalibrationAndRatioView()
        {
            InitializeComponent();
        }
    }
}
