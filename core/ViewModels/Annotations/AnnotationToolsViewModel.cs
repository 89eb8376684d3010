using LannoDor.Client.Entities.Annotations;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Viewer;
using LannoDor.Core.ViewModels.Viewer.Popovers;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Annotations
{
    /// <summary>
    /// The markup and measure sidebars' buttons: each opens its picker next to the button (the
    /// command parameter) or chooses a tool.
    /// </summary>
    public class AnnotationToolsViewModel : MvxNotifyPropertyChanged
    {
        public AnnotationToolsViewModel(AnnotationService service)
        {
            Service = service;
            ShowShapesCommand = new MvxAsyncCommand<object>(AnnotationPopovers.Show<SelectShapeViewModel>);
            ShowColorsCommand = new MvxAsyncCommand<object>(AnnotationPopovers.Show<SelectAnnotationColorViewModel>);
            ShowLineStylesCommand = new MvxAsyncCommand<object>(AnnotationPopovers.Show<SelectLineStyleViewModel>);
            ShowStampsCommand = new MvxAsyncCommand<object>(AnnotationPopovers.Show<SelectStampViewModel>);
            ShowPinsCommand = new MvxAsyncCommand<object>(AnnotationPopovers.Show<PinMenuViewModel>);
            ShowCountCommand = new MvxAsyncCommand<object>(AnnotationPopovers.Show<CountViewModel>);
            ShowMeasureGroupsCommand = new MvxAsyncCommand(() => AnnotationPopovers.Show<MeasureGroupsViewModel, bool>(false));
            ShowCalibrationCommand = new MvxAsyncCommand(() => AnnotationPopovers.Show<CalibrationAndRatioViewModel, AnnotationViewModel>(null));
            ShowLayersCommand = new MvxAsyncCommand<bool>(forMeasures => AnnotationPopovers.Show<ManageLayersViewModel, bool>(forMeasures));
            SelectToolCommand = new MvxCommand<AnnotationType>(type => service.SelectTool(type));
            SelectMeasureToolCommand = new MvxCommand<AnnotationType>(type => service.SelectTool(type, true));
            ClearToolCommand = new MvxCommand(service.ClearTool);
            FinishDrawingCommand = new MvxCommand(() => service.FinishDrawing());
        }

        /// <summary>
        /// The chosen tool, colour and layer, for the buttons' states.
        /// </summary>
        public AnnotationService Service { get; }

        public MvxAsyncCommand<object> ShowShapesCommand { get; }

        public MvxAsyncCommand<object> ShowColorsCommand { get; }

        public MvxAsyncCommand<object> ShowLineStylesCommand { get; }

        public MvxAsyncCommand<object> ShowStampsCommand { get; }

        public MvxAsyncCommand<object> ShowPinsCommand { get; }

        public MvxAsyncCommand<object> ShowCountCommand { get; }

        public MvxAsyncCommand ShowMeasureGroupsCommand { get; }

        public MvxAsyncCommand ShowCalibrationCommand { get; }

        /// <summary>
        /// True from the measure sidebar.
        /// </summary>
        public MvxAsyncCommand<bool> ShowLayersCommand { get; }

        /// <summary>
        /// Text, arrow, marker, highlighter and the calibration line (Scale).
        /// </summary>
        public MvxCommand<AnnotationType> SelectToolCommand { get; }

        /// <summary>
        /// Length (Line), path (PolyLine), area (Polygon, Rectangle, Ellipse) and tape measures.
        /// </summary>
        public MvxCommand<AnnotationType> SelectMeasureToolCommand { get; }

        public MvxCommand ClearToolCommand { get; }

        /// <summary>
        /// Ends the line or outline being drawn point by point.
        /// </summary>
        public MvxCommand FinishDrawingCommand { get; }
    }
}
