/*
 * Shows an image on a sphere mesh in a 3D viewport and lets the user turn and zoom the camera.
 * Setting Image fires a callback that rebuilds the model from the shared mesh and brush. Touch or
 * mouse drags arrive as WPF manipulation events, which an Rx pipeline routes to ApplyTranslation
 * for turning and ApplyScale for pinching. The mouse wheel also goes to ApplyScale. Camera angles
 * are kept in degrees and turned into a look direction on each drag, and HandleUnloaded undoes
 * everything the constructor wires up.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using LannoDor.Core;
using LannoDor.Core.Extensions;
using LannoDor.MouseHelpers;
using LannoDor.WPF.Helpers;

namespace LannoDor.Views.Viewer
{
    public partial class PanoView : UserControl
    {
        /// <summary>
        /// With AffectsRender and ImageChangedCallback, each change of value, including a change to
        /// null, rebuilds the 3D content.
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register(nameof(Image), typeof(BitmapImage), typeof(PanoView),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender,
                    ImageChangedCallback));

        public BitmapImage Image
        {
            get
            {
                return (BitmapImage)GetValue(ImageProperty);
            }
            set
            {
                SetValue(ImageProperty, value);
            }
        }
        /// <summary>
        /// Built once in the constructor and reused by every model that ImageChanged creates.
        /// </summary>
        private readonly MeshGeometry3D _sphereMesh;
        /// <summary>
        /// One brush serves every image; ImageChanged only swaps its ImageSource.
        /// </summary>
        private readonly ImageBrush _brush;
        /// <summary>
        /// Horizontal camera angle in degrees, starting at 180; ApplyTranslation wraps it by adding
        /// or subtracting 360.
        /// </summary>
        private double _cameraTheta = 180;
        /// <summary>
        /// Vertical camera angle in degrees, starting at 90 and clamped to 0.01..179.99.
        /// </summary>
        private double _cameraPhi = 90;
        /// <summary>
        /// Holds the manipulation pipeline until HandleUnloaded disposes it.
        /// </summary>
        private readonly CompositeDisposable _subscriptions = new();
        public PanoView()
        {
            InitializeComponent();
            _sphereMesh = GeometryHelper.CreateSphereMesh(40, 20, 10);
            _brush = new ImageBrush
            {
                TileMode = TileMode.Tile
            };
            MouseTouchDevice.RegisterEvents(ViewPort);
            ObserveManipulations(_subscriptions);
            ViewPort.MouseWheel += HandleMouseWheel;
            Unloaded += HandleUnloaded;
        }
        void HandleUnloaded(object sender, RoutedEventArgs e)
        {
            // Detaches itself first so that a later Unloaded does not run this cleanup again, then
            // undoes each registration the constructor made.
            Unloaded -= HandleUnloaded;
            ViewPort.MouseWheel -= HandleMouseWheel;
            MouseTouchDevice.UnregisterEvents(ViewPort);
            _subscriptions.Dispose();
        }

        private void ObserveManipulations(CompositeDisposable subscriptions)
        {
            // Each source attaches its handler when subscribed and detaches it when disposed,
            // using the current dispatcher's scheduler.
            var observeManipulationStarting = Observable.FromEventPattern<
                EventHandler<ManipulationStartingEventArgs>,
                ManipulationStartingEventArgs
            >(h => ViewPort.ManipulationStarting += h, h => ViewPort.ManipulationStarting -= h, DispatcherScheduler.Current);

            var observeManipulationDelta = Observable.FromEventPattern<
                EventHandler<ManipulationDeltaEventArgs>,
                ManipulationDeltaEventArgs
            >(h => ViewPort.ManipulationDelta += h, h => ViewPort.ManipulationDelta -= h, DispatcherScheduler.Current);

            var observeManipulationCompleted = Observable.FromEventPattern<
                EventHandler<ManipulationCompletedEventArgs>,
                ManipulationCompletedEventArgs
            >(h => ViewPort.ManipulationCompleted += h, h => ViewPort.ManipulationCompleted -= h, DispatcherScheduler.Current);

            // On each manipulation start, translate and scale modes are requested, then delta
            // events are followed until ManipulationCompleted ends that gesture. Deltas with
            // neither translation nor expansion are dropped before HandleManipulation sees them.
            var manipulationSubscription =
                observeManipulationStarting
                .Do(args => args.EventArgs.Mode = ManipulationModes.Translate | ManipulationModes.Scale)
                .SelectManyDisposePrevious((EventPattern<ManipulationStartingEventArgs> a) =>
                    observeManipulationDelta
                        .Select(args => args.EventArgs)
                        .Where(args => HasManipulations(args.DeltaManipulation))
                        .Do(HandleManipulation)
                        .TakeUntil(observeManipulationCompleted)
                )
                .Subscribe();
            manipulationSubscription.DisposeWith(subscriptions);
        }
        /// <summary>
        /// True when the delta moved or pinched; a delta with neither is skipped.
        /// </summary>
        private bool HasManipulations(ManipulationDelta delta)
        {
            return delta.Expansion.Length > 0 || delta.Translation.Length > 0;
        }
        private void HandleManipulation(ManipulationDeltaEventArgs args)
        {
            if (args.DeltaManipulation.Translation.Length > 0)
            {
                ApplyTranslation(args.DeltaManipulation.Translation);
            }
            if (args.DeltaManipulation.Expansion.Length > 0)
            {
                // The smaller axis factor wins, so a pinch of 1.2 by 1.1 zooms by 1.1.
                double scale = Math.Min(args.DeltaManipulation.Scale.X, args.DeltaManipulation.Scale.Y);
                ApplyScale(scale);
            }
        }

        private void HandleMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // One notch (Delta 120) gives unit 1 and scale 1.1, so a field of view of 60 becomes
            // about 54.5; Delta -120 gives 0.9, widening 60 to about 66.7.
            double unit = e.Delta / 120.0;
            double scale = Math.Abs(1.0 + (unit * 0.1));
            ApplyScale(scale);
        }

        private void ApplyTranslation(Vector translation)
        {
            // Drag speed follows zoom: at a field of view of 60 the multiplier is 0.6, so a
            // 50-unit drag to the right lowers theta by 3 degrees. Narrower views turn more
            // slowly.
            double speedMultiplier = Camera.FieldOfView / 100;
            _cameraTheta += translation.X * speedMultiplier * -1.0 / 10.0;
            _cameraPhi += translation.Y * speedMultiplier * -1.0 / 10.0;

            // One correction of 360 brings theta back into 0..360 after a normal-sized step.
            if (_cameraTheta < 0)
                _cameraTheta += 360;
            else if (_cameraTheta > 360)
                _cameraTheta -= 360;
            // Phi never reaches its 0 or 180 limit.
            _cameraPhi = Math.Max(0.01, _cameraPhi);
            _cameraPhi = Math.Min(179.99, _cameraPhi);
            // This is the only place the angles become radians; GetNormal turns them into the
            // direction vector.
            Camera.LookDirection = GeometryHelper.GetNormal(_cameraTheta.DegreesToRadians(), _cameraPhi.DegreesToRadians());
        }
        private void ApplyScale(double scale)
        {
            // The field of view is divided by the factor, so factors above 1 zoom in, and the
            // result is clamped to 1..140 degrees.
            double currentScale = Camera.FieldOfView;
            double newScale = currentScale / scale;
            newScale = Math.Max(1, newScale);
            newScale = Math.Min(140, newScale);
            Camera.FieldOfView = newScale;
        }

        private void ImageChanged()
        {
            // Clearing first leaves the viewport with only the model built here.
            Model.Children.Clear();
            _brush.ImageSource = Image;
            var viz = new ModelVisual3D
            {
                Content = new GeometryModel3D(_sphereMesh, new DiffuseMaterial(_brush))
            };
            Model.Children.Add(viz);
        }
        /// <summary>
        /// The property metadata needs a static callback; it forwards to the instance and ignores
        /// objects that are not a PanoView.
        /// </summary>
        private static void ImageChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PanoView)?.ImageChanged();
        }
    }
}
