/*
 * Lets the user drag the main content sideways with the mouse or by touch. On release it runs a
 * left or right swipe command or, for a short tap, the command of an enclosing HeaderedListView.
 * Mouse handlers measure movement from the point recorded at left button down; touch uses the
 * cumulative manipulation translation, which the constructor enables. While moving, both paths set
 * a visual state named after the direction and shift the template's content presenter through
 * TranslateContent. On release they reset to Default and zero, then pass the total movement to
 * ExecuteCorrectCommandIfNeeded. That method relies on OnApplyTemplate having found the content
 * presenter, whose width sets the swipe threshold.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using LannoDor.Core.Extensions;
using System.Windows.Media.Animation;

using LannoDor.Extensions;

namespace LannoDor.Controls
{
    /// <summary>
    /// Represents a content control that can be swiped from left or right revealing custom content
    /// for a left and right swipe, respectively.
    /// </summary>
    [ContentProperty("Content")]
    public class SwipeContentControl: Control
    {
        #region Fields

        /// <summary>
        /// Fraction of the content presenter's ActualWidth that a horizontal move must exceed to
        /// count as a swipe. With a 300 pixel wide presenter the limit is 60 pixels.
        /// </summary>
        private const double SignificantTranslateFactor = 0.2d;

        public static DependencyProperty LeftContentProperty =
            DependencyProperty.Register("LeftContent", typeof(object), typeof(SwipeContentControl), new PropertyMetadata(null));

        public static DependencyProperty RightContentProperty =
            DependencyProperty.Register("RightContent", typeof(object), typeof(SwipeContentControl), new PropertyMetadata(null));

        /// <summary>
        /// The ContentProperty attribute on the class maps child XAML content to this property.
        /// </summary>
        public static DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object),
                                        typeof(SwipeContentControl), new PropertyMetadata(null));

        public static DependencyProperty LeftContentTemplateProperty =
            DependencyProperty.Register("LeftContentTemplate", typeof (DataTemplate),
                typeof(SwipeContentControl), new PropertyMetadata((DataTemplate)null));

        public static DependencyProperty RightContentTemplateProperty =
            DependencyProperty.Register("RightContentTemplate", typeof (DataTemplate),
                typeof(SwipeContentControl), new PropertyMetadata((DataTemplate) null));

        public static DependencyProperty ContentTemplateProperty =
            DependencyProperty.Register("ContentTemplate", typeof (DataTemplate),
                typeof(SwipeContentControl), new PropertyMetadata((DataTemplate) null));
        
        /// <summary>
        /// Run with the control's DataContext after a significant move to the left (negative X).
        /// </summary>
        public static readonly DependencyProperty LeftSwipeCommandProperty = DependencyProperty.Register(
            "LeftSwipeCommand",
            typeof (ICommand),
            typeof (SwipeContentControl),
            new PropertyMetadata(default(ICommand)));

        /// <summary>
        /// Run with the DataContext after a significant move to the right (positive X).
        /// </summary>
        public static readonly DependencyProperty RightSwipeCommandProperty = DependencyProperty.Register(
            "RightSwipeCommand",
            typeof (ICommand),
            typeof (SwipeContentControl),
            new PropertyMetadata(default(ICommand)));
        
        public static readonly DependencyProperty LeftContentTemplateSelectorProperty = DependencyProperty.Register(
            "LeftContentTemplateSelector",
            typeof (DataTemplateSelector),
            typeof (SwipeContentControl),
            new PropertyMetadata(default(DataTemplateSelector)));

        public static readonly DependencyProperty RightContentTemplateSelectorProperty = DependencyProperty.Register(
            "RightContentTemplateSelector",
            typeof (DataTemplateSelector),
            typeof (SwipeContentControl),
            new PropertyMetadata(default(DataTemplateSelector)));
        
        /// <summary>
        /// Limits live tracking to one side. With Left, moves with negative X are not followed;
        /// with Right, moves with positive X are not; Default follows both. The release still
        /// evaluates the full movement.
        /// </summary>
        public static readonly DependencyProperty SwipeDirectionProperty = DependencyProperty.Register(
            "SwipeDirection",
            typeof (SwipeDirection),
            typeof (SwipeContentControl),
            new PropertyMetadata(SwipeDirection.Default));

        /// <summary>
        /// Template part "contentPresenter". TranslateContent moves it, and its width scales the
        /// swipe threshold.
        /// </summary>
        private FrameworkElement _contentElement;
        /// <summary>
        /// Point of the last left button press, relative to this control; mouse movement is
        /// measured from it.
        /// </summary>
        private Point _originalMousePosition;
        private FrameworkElement _leftPresenter;
        private FrameworkElement _rightPresenter;
        #endregion

        #region Properties

        public object LeftContent
        {
            get { return GetValue(LeftContentProperty); }
            set { SetValue(LeftContentProperty, value); }
        }

        public ICommand LeftSwipeCommand
        {
            get { return (ICommand) GetValue(LeftSwipeCommandProperty); }
            set { SetValue(LeftSwipeCommandProperty, value); }
        }

        public ICommand RightSwipeCommand
        {
            get { return (ICommand)GetValue(RightSwipeCommandProperty); }
            set { SetValue(RightSwipeCommandProperty, value); }
        }

        public DataTemplateSelector LeftContentTemplateSelector
        {
            get { return (DataTemplateSelector) GetValue(LeftContentTemplateSelectorProperty); }
            set { SetValue(LeftContentTemplateSelectorProperty, value); }
        }

        public DataTemplate LeftContentTemplate
        {
            get { return (DataTemplate) GetValue(LeftContentTemplateProperty); }
            set { SetValue(LeftContentTemplateProperty, value); }
        }

        public DataTemplateSelector RightContentTemplateSelector
        {
            get { return (DataTemplateSelector) GetValue(RightContentTemplateSelectorProperty); }
            set { SetValue(RightContentTemplateSelectorProperty, value); }
        }

        public DataTemplate RightContentTemplate
        {
            get { return (DataTemplate)GetValue(RightContentTemplateProperty); }
            set { SetValue(RightContentTemplateProperty, value); }
        }

        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        public object RightContent
        {
            get { return GetValue(RightContentProperty); }
            set { SetValue(RightContentProperty, value); }
        }

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the SwipeContentControl class.
        /// </summary>
        public SwipeContentControl()
        {
            DefaultStyleKey = typeof(SwipeContentControl);
            // Required for the control to receive the touch manipulation events handled below.
            IsManipulationEnabled = true;
        }

        public SwipeDirection SwipeDirection
        {
            get { return (SwipeDirection)GetValue(SwipeDirectionProperty); }
            set { SetValue(SwipeDirectionProperty, value); }
        }
        #endregion

        #region EventHandlers

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Marked handled so the press stops routing to parents' ordinary handlers; base is not
            // called.
            e.Handled = true;
            _originalMousePosition = e.GetPosition(this);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Released)
            {
                base.OnMouseMove(e);
                return;
            }

            var currentPosition = e.GetPosition(this);
            // X is the offset from the press point. Y is the raw position, and only X affects the
            // direction and offset below.
            var translatePoint = new Point(currentPosition.X - _originalMousePosition.X, currentPosition.Y);

            if (SwipeDirection == SwipeDirection.Left && translatePoint.X < 0)
            {
                return;
            }

            if (SwipeDirection == SwipeDirection.Right && translatePoint.X > 0)
            {
                return;
            }

            SetVisualStateForManipulation(translatePoint);
            TranslateContent(translatePoint.X);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            e.Handled = true;
            // The content snaps back and the state returns to Default before the command is
            // chosen.
            SetVisualStateForManipulation(new Point(0, 0));
            TranslateContent(0);

            // Only horizontal distance counts for mouse input. With Y fixed at 0 the tap test
            // depends on X alone, so a 10 pixel drag is a tap and a 40 pixel one is not.
            var deltaPoints = new Point(e.GetPosition(this).X - _originalMousePosition.X, 0);
            ExecuteCorrectCommandIfNeeded(deltaPoints);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // Leaving the control cancels the visible drag without running any command.
            base.OnMouseLeave(e);
            SetVisualStateForManipulation(new Point(0, 0));
            TranslateContent(0);
        }

        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            // CumulativeManipulation is the total translation since the manipulation started, so
            // each delta replaces the offset rather than adding to it.
            var translatePoint = new Point(e.CumulativeManipulation.Translation.X,
                                           e.CumulativeManipulation.Translation.Y);

            if (SwipeDirection == SwipeDirection.Left && translatePoint.X < 0)
            {
                return;
            }

            if (SwipeDirection == SwipeDirection.Right && translatePoint.X > 0)
            {
                return;
            }

            SetVisualStateForManipulation(translatePoint);
            TranslateContent(translatePoint.X);
        }

        protected override void OnTouchUp(TouchEventArgs e)
        {
            base.OnTouchUp(e);
        }

        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            SetVisualStateForManipulation(new Point(0, 0));
            TranslateContent(0);

            // TotalManipulation includes vertical movement, so a touch that drifts 25 pixels or
            // more up or down is not treated as a tap.
            var cumulativeTranslate = e.TotalManipulation.Translation;

            var translatePoint = new Point(cumulativeTranslate.X, 
                                           cumulativeTranslate.Y);

            ExecuteCorrectCommandIfNeeded(translatePoint);            
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sorts the finished movement three ways. Under 25 pixels on both axes it is a tap, and
        /// the owning HeaderedListView's ListViewItemCommand gets the DataContext. Otherwise
        /// nothing runs unless IsManipulationSignificant passes, and then the sign of X picks
        /// LeftSwipeCommand or RightSwipeCommand. With a 300 pixel wide presenter, an X of -40 does
        /// nothing (above 25, below 60), while -75 runs LeftSwipeCommand.
        /// </summary>
        private void ExecuteCorrectCommandIfNeeded(Point cumulativeTranslatePoint)
        {
            if (Math.Abs(cumulativeTranslatePoint.X) < 25 && Math.Abs(cumulativeTranslatePoint.Y) < 25)
            {
                // If FindParentControl returns no HeaderedListView, a tap does nothing.
                var owningListView = this.FindParentControl<HeaderedListView>();

                if (owningListView == null)
                {                    
                    return;
                }

                var command = owningListView.ListViewItemCommand;
                if (command != null)
                {
                    command.ExecuteIfPossible(this.DataContext);
                }
                return;
            }

            // Must traverse far enough to be determined to be significant
            if (!IsManipulationSignificant(cumulativeTranslatePoint.X))
            {
                return;
            }

            // Reaching here means |X| exceeds a non-negative threshold, so X is nonzero and the
            // result is Left or Right.
            var direction = DirectionOfManipulation(cumulativeTranslatePoint);
            switch (direction)
            {                
                case SwipeDirection.Left:
                {                    
                    var command = LeftSwipeCommand;
                    if (command != null)
                    {
                        command.ExecuteIfPossible(this.DataContext);
                    }
                }                    
                break;
                case SwipeDirection.Right:
                {                    
                        var command = RightSwipeCommand;
                        if (command != null)
                        {
                            command.ExecuteIfPossible(this.DataContext);
                        }
                    }
                    break;
            }
        }

        private bool IsManipulationSignificant(double x)
        {
            // Uses the rendered width, so the threshold follows the current layout: 0.2 of 500
            // pixels is 100.
            var contentElementWidth = _contentElement.ActualWidth;
            var signNormalizedX = Math.Abs(x);

            // The test is strictly greater, so a move of exactly 0.2 of the width is not
            // significant.
            return signNormalizedX > (SignificantTranslateFactor * contentElementWidth);
        }

        private void SetVisualStateForManipulation(Point p)
        {
            // The state name is the enum member's name: "Left", "Right" or "Default". The control
            // template must define states with those names for GoToState to change anything.
            var swipeDirection = DirectionOfManipulation(p).ToString();

            VisualStateManager.GoToState(this, swipeDirection, true);
        }

        private void TranslateContent(double x)
        {
            // Moves are ignored until the template supplies the presenter.
            if (_contentElement == null)
            {
                return;
            }

            // Reuses a TranslateTransform already on the presenter; any other RenderTransform is
            // replaced.
            var translateTransform = _contentElement.RenderTransform as TranslateTransform;
            if (translateTransform == null)
            {
                translateTransform = new TranslateTransform();
                _contentElement.RenderTransform = translateTransform;
            }

            // Setting X gives the base value. The storyboard then animates X to the same value
            // over one second on an ease-out curve, starting from the property's current animated
            // value.
            translateTransform.X = x;

            var storyboard = new Storyboard();
            
            // The target is set on the storyboard, so its single child animation inherits the
            // transform and its X property.
            Storyboard.SetTarget(storyboard, translateTransform);
            Storyboard.SetTargetProperty(storyboard, new PropertyPath(TranslateTransform.XProperty));

            var animationCollection = storyboard.Children;

            var animation = new DoubleAnimation(x, new Duration(new TimeSpan(0, 0, 0, 1)))
                                {
                                    EasingFunction = new PowerEase()
                                                         {
                                                             EasingMode = EasingMode.EaseOut
                                                         }
                                };

            animationCollection.Add(animation);

            storyboard.Begin();
        }

        private SwipeDirection DirectionOfManipulation(Point p)
        {
            var swipeDir = SwipeDirection.Default;
            // Any nonzero X picks a side by its sign. Exactly zero, as in the reset calls, gives
            // Default. Y is ignored.
            if (Math.Abs(p.X) > double.Epsilon)
            {
                swipeDir = (p.X < 0) ? SwipeDirection.Left : SwipeDirection.Right;
            }

            return swipeDir;
        }

        #endregion
        #region Overrides

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or
        /// internal processes (such as a rebuilding layout pass) call
        /// System.Windows.Controls.Control.ApplyTemplate(). In simplest terms, this
        /// means the method is called just before a UI element displays in an application.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Parts are looked up by name with as-casts, so a missing part leaves its field null,
            // and TranslateContent then does nothing.
            _contentElement = GetTemplateChild("contentPresenter") as FrameworkElement;
            _leftPresenter = GetTemplateChild("leftContentPresenter") as FrameworkElement;
            _rightPresenter = GetTemplateChild("rightContentPresenter") as FrameworkElement;
        }

        #endregion Overrides
    }
}
