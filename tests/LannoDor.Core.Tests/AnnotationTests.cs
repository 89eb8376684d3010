/*
 * Exercises AnnotationService on one fixed document: drawing shapes, persistence across reopening,
 * undo and redo, layer visibility, count groups, and calibrated measurements. Each test opens the
 * document through the IoC container and drives the service with simulated touches through Draw
 * and Tap. Calibrate reaches the popover the Scale tool shows through the presenter's recorded
 * hints and saves a real length. Persistence checks await WhenSaved before reopening so the save
 * has finished.
 */
using LannoDor.Client.Entities;
using LannoDor.Client.Entities.Annotations;
using LannoDor.Core.PresentationHints;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Annotations;
using MvvmCross;
using MvvmCross.ViewModels;
using static LannoDor.Core.Tests.TestNavigation;
using Point = LannoDor.Client.Entities.Annotations.Point;

namespace LannoDor.Core.Tests
{
    public class AnnotationTests
    {
        /// <summary>
        /// xUnit builds a new test-class instance for each test, so every test gets a document with
        /// fresh ids at 1000 by 800.
        /// </summary>
        private readonly Document _document = new() { Id = Guid.NewGuid(), ProjectId = Guid.NewGuid(), Name = "A-101", Width = 1000, Height = 800 };

        [Fact]
        public async Task ARectangleDrawnIsSavedAndReadBackAfterReopeningTheDocument()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var service = await Open();
            var drawn = Draw(service, AnnotationType.Square, new Point(100, 100), new Point(300, 200));
            // Waiting for the save before the restart ensures the reopened document reads the
            // rectangle from storage.
            await service.WhenSaved();

            app.StartApp();
            var reopened = await Open();
            var read = Assert.Single(reopened.Annotations);
            // Dragging from (100, 100) to (300, 200) gives Left 100 and Top 100, with Width 300 −
            // 100 = 200 and Height 200 − 100 = 100.
            Assert.Equal((drawn.Id, AnnotationType.Square, 100, 100, 200, 100),
                (read.Id, read.AnnotationType, read.BoundingBox.Left, read.BoundingBox.Top, read.BoundingBox.Width, read.BoundingBox.Height));
        }

        [Fact]
        public async Task UndoRemovesADrawnMarkupAndRedoRestoresIt()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var service = await Open();
            var drawn = Draw(service, AnnotationType.Circle, new Point(10, 10), new Point(90, 90));

            // Redo must bring back the same annotation id, and only the restored annotation should
            // be saved, as the reopen below checks.
            service.Undo();
            Assert.Empty(service.Annotations);
            service.Redo();
            Assert.Equal(drawn.Id, Assert.Single(service.Annotations).Id);
            await service.WhenSaved();
            Assert.Single((await Open()).Annotations);
        }

        [Fact]
        public async Task ACalibratedLengthMeasuresTheRealLengthAndAnUncalibratedOneAsksForCalibration()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var service = await Open();
            var measure = Draw(service, AnnotationType.Line, new Point(0, 0), new Point(400, 0), measure: true);
            // No Scale has been drawn yet, so the measurement cannot give a real length and shows
            // the calibration-required text instead.
            Assert.True(measure.Measure.NeedsCalibration);
            Assert.Equal(Strings.measure_calibration_required, measure.Measure.Strokes.Single().EffectiveLengthText);

            Draw(service, AnnotationType.Scale, new Point(0, 50), new Point(200, 50));
            // The Scale tool asks for its real length through a popover; the view model is taken
            // out of the request the presenter recorded.
            var calibration = (CalibrationAndRatioViewModel)((MvxViewModelInstanceRequest)Presenter.Shown.OfType<ShowPopoverViewModelHint>().Single().MvxViewModelRequest).ViewModelInstance;
            calibration.RealLength = "2";
            await calibration.SaveCommand.ExecuteAsync();

            // The 200-unit scale line is set to 2, so one unit is 0.01; the 400-unit line then
            // measures 4, compared to 3 decimal places.
            Assert.Equal(4, measure.Measure.TotalLength!.Value, 3);
        }

        [Fact]
        public async Task HidingALayerHidesItsMarkups()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var service = await Open();
            var drawn = Draw(service, AnnotationType.Square, new Point(100, 100), new Point(300, 200));

            // Hiding the current layer must both hide its markup and keep a tap at the rectangle's
            // centre (200, 150) from touching it.
            service.CurrentLayer.IsVisible = false;

            Assert.False(drawn.IsVisible);
            Assert.Empty(service.HandleTouch(new Point(200, 150), TouchState.Tapped).TouchedAnnotations);
        }

        [Fact]
        public async Task ACountAddsOnePerTapInItsGroup()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var service = await Open();
            // These three taps happen before any group is chosen, so they count toward the default
            // group.
            service.SelectTool(AnnotationType.Count);
            Tap(service, new Point(10, 10), new Point(60, 10), new Point(110, 10));
            var doors = await service.AddGroup("Doors", Color.Green, true);
            // Once Doors is the current count group, the next tap counts there instead of the
            // default group.
            service.CurrentCountGroup = doors;
            Tap(service, new Point(10, 200));

            Assert.Equal((3, 1), (service.CountGroups.Single(g => g.IsDefault).Count, doors.Count));
        }

        [Fact]
        public async Task APolygonClosedByTappingItsStartMeasuresTheAreaOfAllItsCorners()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var service = await Open();
            // A 200-unit scale set to 2 m makes one unit 0.01 m, so the 400 by 200 rectangle
            // tapped below is 4 m by 2 m, or 8 m².
            await Calibrate(service, "2", isMetric: true);
            service.SelectTool(AnnotationType.Polygon, true);
            // The fifth tap lands on the start point and closes the shape, so the polygon keeps 4
            // points, not 5.
            Tap(service, new Point(0, 0), new Point(400, 0), new Point(400, 200), new Point(0, 200), new Point(0, 0));

            var polygon = service.Annotations.Single(a => a.AnnotationType == AnnotationType.Polygon);
            Assert.Equal((4, AnnotationState.Complete, $"{8:0.00} m²"), (polygon.Strokes[0].Points.Length, polygon.State, polygon.Measure.Area));
        }

        [Fact]
        public async Task AGroupTotalIsInImperialUnits()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var service = await Open();
            // The 200-unit scale is set to 10 ft, so one unit is 0.05 ft.
            await Calibrate(service, "10", isMetric: false);
            // The group's display unit is set on its own, apart from the unit chosen in the
            // calibration popover.
            await service.UpdateGroup(service.CurrentMeasureGroup, g => g.DisplayUnitType = DisplayUnitType.Imperial);
            Draw(service, AnnotationType.Line, new Point(0, 100), new Point(240, 100), measure: true);
            // The ellipse spans 100 units, from (0, 300) to (100, 400).
            Draw(service, AnnotationType.Ellipse, new Point(0, 300), new Point(100, 400), measure: true);

            // 12 ft of line and a 100-unit circle's 15.71 ft perimeter, at 0.05 ft a unit.
            Assert.Equal("27' 8\"", service.CurrentMeasureGroup.TotalText);
        }

        /// <summary>
        /// Uses Last() because a test may already have shown other popovers, and the newest one
        /// belongs to this Scale line.
        /// </summary>
        private static async Task Calibrate(AnnotationService service, string realLength, bool isMetric)
        {
            Draw(service, AnnotationType.Scale, new Point(0, 50), new Point(200, 50));
            var calibration = (CalibrationAndRatioViewModel)((MvxViewModelInstanceRequest)Presenter.Shown.OfType<ShowPopoverViewModelHint>().Last().MvxViewModelRequest).ViewModelInstance;
            (calibration.RealLength, calibration.IsMetric) = (realLength, isMetric);
            await calibration.SaveCommand.ExecuteAsync();
        }

        /// <summary>
        /// Sends a started touch, one move to the end point, and a release, then returns the one
        /// annotation the release modified. Single() fails the test if the release did not modify
        /// exactly one annotation.
        /// </summary>
        private static AnnotationViewModel Draw(AnnotationService service, AnnotationType type, Point from, Point to, bool measure = false)
        {
            service.SelectTool(type, measure);
            service.ReceiveTouch(from, TouchState.Started);
            service.HandleTouch(to, TouchState.Move);
            // The started and released touches go through ReceiveTouch, while the move goes
            // through HandleTouch.
            return service.ReceiveTouch(to, TouchState.Released).ModifiedAnnotations.Single();
        }

        /// <summary>
        /// Each tap is a start and a release at the same point with no move in between, as the
        /// Count and Polygon tools expect.
        /// </summary>
        private static void Tap(AnnotationService service, params Point[] points)
        {
            foreach (var point in points)
            {
                service.ReceiveTouch(point, TouchState.Started);
                service.ReceiveTouch(point, TouchState.Released);
            }
        }

        /// <summary>
        /// Opens page 0 of the test document on the service resolved from the IoC container.
        /// </summary>
        private async Task<AnnotationService> Open()
        {
            var service = Mvx.IoCProvider.Resolve<AnnotationService>();
            await service.Open(_document, 0);
            return service;
        }
    }
}
