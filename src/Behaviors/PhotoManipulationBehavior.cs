/*
 * Lets a user pan and zoom an element with touch manipulations or the mouse wheel, and turns
 * horizontal drags into left or right swipe commands while the element is unzoomed. Manipulation
 * events are wrapped as observables. Each ManipulationStarting enables translate and scale, and
 * the deltas that follow are appended to the element's matrix until ManipulationCompleted arrives.
 * The completed event is also checked on its own for a swipe. Wheel steps append a scale around
 * the pointer, and both the touch and wheel paths pass the new matrix through
 * EnsureScaleManipulationRestrictions, which snaps back to identity once the zoom reaches 1 or
 * below.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;
using LannoDor.Entities;
using LannoDor.Extensions;
using LannoDor.MouseHelpers;

namespace LannoDor.Behaviors
{
    public class PhotoManipulationBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty SwipeLeftCommandProperty =
            DependencyProperty.Register(nameof(SwipeLeftCommand), typeof(ICommand), typeof(PhotoManipulationBehavior));

        public static readonly DependencyProperty SwipeRightCommandProperty =
            DependencyProperty.Register(nameof(SwipeRightCommand), typeof(ICommand), typeof(PhotoManipulationBehavior));

        /// <summary>
        /// Any change of the bound value resets the element to the identity matrix; a change made
        /// before attachment does nothing because AssociatedObject is still null then.
        /// </summary>
        public static readonly DependencyProperty ResetOnProperty =
            DependencyProperty.Register(nameof(ResetOn), typeof(object), typeof(PhotoManipulationBehavior), new PropertyMetadata(null, OnResetOnChanged));

        private CompositeDisposable _subscriptions;

        public ICommand SwipeLeftCommand
        {
            get { return (ICommand)GetValue(SwipeLeftCommandProperty); }
            set { SetValue(SwipeLeftCommandProperty, value); }
        }

        public ICommand SwipeRightCommand
        {
            get { return (ICommand)GetValue(SwipeRightCommandProperty); }
            set { SetValue(SwipeRightCommandProperty, value); }
        }

        public object ResetOn
        {
            get { return GetValue(ResetOnProperty); }
            set { SetValue(ResetOnProperty, value); }
        }

        private static void OnResetOnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = (d as PhotoManipulationBehavior)?.AssociatedObject;
            if (element == null)
            {
                return;
            }

            element.ApplyMatrix(() => Matrix.Identity);
        }

        /// <summary>
        /// Identity means no pan and no zoom, and it is the only state in which a completed drag
        /// counts as a swipe.
        /// </summary>
        private bool IsFitToScreen => AssociatedObject.GetMatrix().IsIdentity;

        protected override void OnAttached()
        {
            base.OnAttached();

            MouseTouchDevice.RegisterEvents(AssociatedObject);

            // Created before ObserveManipulations because every subscription made there is added
            // to it; OnDetaching disposes it to unhook the manipulation events.
            _subscriptions = new CompositeDisposable();

            ObserveManipulations(_subscriptions);

            AssociatedObject.MouseWheel += HandleMouseWheel;
            AssociatedObject.Unloaded += AssociatedObject_Unloaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Unloaded -= AssociatedObject_Unloaded;
            AssociatedObject.MouseWheel -= HandleMouseWheel;
            MouseTouchDevice.UnregisterEvents(AssociatedObject);

            _subscriptions?.Dispose();
        }

        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            base.OnDetaching();
        }

        private void ObserveManipulations(CompositeDisposable subscriptions)
        {
            // DispatcherScheduler.Current is read on the thread running OnAttached, so adding and
            // removing the event handlers is scheduled on that dispatcher.
            var manipulationDeltaStarted = Observable.FromEventPattern<EventHandler<ManipulationStartingEventArgs>, ManipulationStartingEventArgs>(
                h => AssociatedObject.ManipulationStarting += h,
                h => AssociatedObject.ManipulationStarting -= h,
                DispatcherScheduler.Current
            );

            var observeManipulationDelta = Observable.FromEventPattern<EventHandler<ManipulationDeltaEventArgs>, ManipulationDeltaEventArgs>(
                h => AssociatedObject.ManipulationDelta += h,
                h => AssociatedObject.ManipulationDelta -= h,
                DispatcherScheduler.Current
            );

            var manipulationCompleted = Observable.FromEventPattern<EventHandler<ManipulationCompletedEventArgs>, ManipulationCompletedEventArgs>(
                h => AssociatedObject.ManipulationCompleted += h,
                h => AssociatedObject.ManipulationCompleted -= h,
                DispatcherScheduler.Current
            );

            // Each start opens a fresh delta stream that TakeUntil ends at the next completed
            // event, so only deltas inside a gesture reach HandleManipulation.
            manipulationDeltaStarted
                .Do(args =>
                    {
                        // Rotation is left out, so deltas carry only translation and expansion.
                        args.EventArgs.Mode = ManipulationModes.Translate | ManipulationModes.Scale;
                    }
                )
                .SelectManyDisposePrevious(_ =>
                    observeManipulationDelta
                    .Select(args => args.EventArgs)
                    .Where(args => HasManipulations(args.DeltaManipulation))
                    .Do(HandleManipulation)
                    .TakeUntil(manipulationCompleted)
                )
                .Subscribe()
                .DisposeWith(subscriptions);

            // Runs separately from the delta chain, and only for gestures whose total includes
            // some movement or expansion.
            manipulationCompleted
                .Select(args => args.EventArgs)
                .Where(args => HasManipulations(args.TotalManipulation))
                .Do(HandleSwipeManipulation)
                .Subscribe()
                .DisposeWith(subscriptions);
        }

        /// <summary>
        /// Skips events with neither movement nor pinch expansion, so no matrix update is made for
        /// them.
        /// </summary>
        private bool HasManipulations(ManipulationDelta delta) => delta.Expansion.Length > 0 || delta.Translation.Length > 0;

        private void HandleManipulation(ManipulationDeltaEventArgs args)
        {
            AssociatedObject.AppendMatrix(matrix =>
                {
                    // panning
                    if (args.DeltaManipulation.Translation.Length > 0)
                    {
                        // The delta is appended to the current matrix, so the pan follows the
                        // pointer.
                        var translation = args.DeltaManipulation.Translation;
                        matrix.Translate(translation.X, translation.Y);
                    }

                    // scaling
                    if (args.DeltaManipulation.Expansion.Length > 0)
                    {
                        // The smaller axis factor is used for both axes to keep the aspect ratio;
                        // for a Scale of (1.2, 1.1), the zoom is 1.1 around the manipulation
                        // origin.
                        var scale = Math.Min(args.DeltaManipulation.Scale.X, args.DeltaManipulation.Scale.Y);
                        var origin = args.ManipulationOrigin;

                        matrix.ScaleAt(scale, scale, origin.X, origin.Y);
                    }

                    // Applied after both steps, so a pinch that brings the zoom to 1 or below also
                    // discards any pan made in the same delta.
                    return EnsureScaleManipulationRestrictions(matrix);
                }
            );
        }

        private void HandleSwipeManipulation(ManipulationCompletedEventArgs args)
        {
            // A swipe needs the unzoomed state and a gesture with movement but no pinch. A total X
            // of 150 runs the right command, -150 runs the left one, and anything from -100 to 100
            // does nothing.
            if (IsFitToScreen && args.TotalManipulation.Translation.Length > 0 && args.TotalManipulation.Expansion.Length == 0)
            {
                if (args.TotalManipulation.Translation.X > 100)
                {
                    OnSwipeRight();
                }
                else if (args.TotalManipulation.Translation.X < -100)
                {
                    OnSwipeLeft();
                }
            }
        }


        private void HandleMouseWheel(object sender, MouseWheelEventArgs e)
        {
            Point position = e.GetPosition(AssociatedObject);

            // The zoom centre is the pointer position mapped through the current RenderTransform.
            Point transformedPosition = AssociatedObject.RenderTransform.Transform(position);

            // One wheel notch reports 120, so a notch up gives a delta of 1 and a scale of 1.1,
            // and a notch down gives 0.9.
            var delta = e.Delta / 120.0;

            // A Delta of -1200 gives 1 - 1.0 = 0, which the check below rejects; Math.Abs keeps
            // larger negative steps positive, so -2400 gives 1.
            double scale = Math.Abs(1 + delta * 0.1);
            if (scale < double.Epsilon)
            {
                return;
            }

            AssociatedObject.AppendMatrix(matrix =>
                {
                    matrix.ScaleAt(scale, scale, transformedPosition.X, transformedPosition.Y);
                    return EnsureScaleManipulationRestrictions(matrix);
                }
            );
        }

        /// <summary>
        /// If either decomposed scale is 1 or below, the matrix is replaced by identity. At a scale
        /// of 1.2, ScaleAt by 0.9 gives 1.08, which is kept; another 0.9 gives 0.972, which resets
        /// to fit.
        /// </summary>
        private Matrix EnsureScaleManipulationRestrictions(Matrix matrix)
        {
            TransformationInformation transformInformation = matrix.Decompose();

            return transformInformation.ScaleX <= 1 || transformInformation.ScaleY <= 1 ? Matrix.Identity : matrix;
        }

        private void OnSwipeRight()
        {
            SwipeRightCommand.ExecuteIfPossible();
        }

        private void OnSwipeLeft()
        {
            SwipeLeftCommand.ExecuteIfPossible();
        }
    }
}
