/*
 * A ListView with a templated header, a loading indicator, pull-to-refresh, stylus drag scrolling
 * and tap handling for items. OnApplyTemplate finds the template parts by name, hooks mouse and
 * touch moves on the pull-to-refresh anchor, and hooks stylus events on the scroll viewer. Pulling
 * the anchor down while scrolled to the top moves it by up to 50 units, and releasing past 30 runs
 * PullToRefreshCommand with IsLoading raised for at least one second. A press and release that
 * share _origin and move less than 45 units per axis count as a tap, which is hit-tested to toggle
 * an item's selection or run ListViewItemCommand.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using MvvmCross.Commands;
using LannoDor.Core.Extensions;
using LannoDor.Core.ViewModels.Browse;
using LannoDor.Extensions;

namespace LannoDor.Controls
{
     [TemplatePart(Name = HeaderPart, Type = typeof(ContentControl))]
     [TemplatePart(Name = LoadingPart, Type = typeof(ContentControl))]
     [TemplatePart(Name = PullToRefreshPart, Type = typeof(Border))]
     [TemplatePart(Name = ScrollViewerPart, Type = typeof(ScrollViewer))]
     public class HeaderedListView : ListView
     {
          /// <summary>
          /// Element names that OnApplyTemplate looks up in the applied template, together with the
          /// border named "Bd".
          /// </summary>
          private const string HeaderPart = "PART_Header";
          private const string LoadingPart = "PART_Loading";
          private const string EmptyPart = "PART_Empty";
          private const string PullToRefreshPart = "PART_PullToRefresh";
          private const string ScrollViewerPart = "PART_ScrollViewer";

          public static readonly DependencyProperty HeaderTemplateProperty =
               DependencyProperty.Register(nameof(HeaderTemplate), typeof(DataTemplate), typeof(HeaderedListView), new FrameworkPropertyMetadata((DataTemplate)null));

          public DataTemplate HeaderTemplate
          {
               get => (DataTemplate)GetValue(HeaderTemplateProperty);
               set => SetValue(HeaderTemplateProperty, value);
          }

          public static readonly DependencyProperty HeaderProperty
               = DependencyProperty.Register(nameof(Header), typeof(object), typeof(HeaderedListView), new FrameworkPropertyMetadata((object)null));

          public object Header
          {
               get => GetValue(HeaderProperty);
               set => SetValue(HeaderProperty, value);
          }

          /// <summary>
          /// Read in OnApplyTemplate and assigned to the loading part's ContentTemplate at that
          /// point.
          /// </summary>
          public static readonly DependencyProperty LoadingTemplateProperty =
               DependencyProperty.Register(nameof(LoadingTemplate), typeof(DataTemplate), typeof(HeaderedListView), new FrameworkPropertyMetadata((DataTemplate)null));

          public DataTemplate LoadingTemplate
          {
               get => (DataTemplate)GetValue(LoadingTemplateProperty);
               set => SetValue(LoadingTemplateProperty, value);
          }

          public static readonly DependencyProperty EmptyTemplateProperty =
               DependencyProperty.Register(nameof(EmptyTemplate), typeof(DataTemplate), typeof(HeaderedListView), new FrameworkPropertyMetadata((DataTemplate)null));

          public DataTemplate EmptyTemplate
          {
               get => (DataTemplate)GetValue(EmptyTemplateProperty);
               set => SetValue(EmptyTemplateProperty, value);
          }

          /// <summary>
          /// Run by PullToRefreshEnd: an MvxAsyncCommand is awaited, and any other command goes
          /// through ExecuteIfPossible without waiting.
          /// </summary>
          public static readonly DependencyProperty PullToRefreshCommandProperty
               = DependencyProperty.Register(nameof(PullToRefreshCommand), typeof(ICommand), typeof(HeaderedListView), new FrameworkPropertyMetadata((ICommand)null));

          public ICommand PullToRefreshCommand
          {
               get => (ICommand)GetValue(PullToRefreshCommandProperty);
               set => SetValue(PullToRefreshCommandProperty, value);
          }

          /// <summary>
          /// Run on a tap over a list item, with the item's DataContext, or with the
          /// SelectableItemViewModel itself when multiple selection is off.
          /// </summary>
          public static readonly DependencyProperty ListViewItemCommandProperty
               = DependencyProperty.Register(nameof(ListViewItemCommand), typeof(ICommand), typeof(HeaderedListView), new FrameworkPropertyMetadata((ICommand)null));

          public ICommand ListViewItemCommand
          {
               get => (ICommand)GetValue(ListViewItemCommandProperty);
               set => SetValue(ListViewItemCommandProperty, value);
          }

          public static readonly DependencyProperty HeaderBackgroundProperty =
               DependencyProperty.Register(nameof(HeaderBackground), typeof(Brush), typeof(HeaderedListView), new FrameworkPropertyMetadata((Brush)null));

          public Brush HeaderBackground
          {
               get => (Brush)GetValue(HeaderBackgroundProperty);
               set => SetValue(HeaderBackgroundProperty, value);
          }

          public static readonly DependencyProperty HeaderForegroundProperty =
               DependencyProperty.Register(nameof(HeaderForeground), typeof(Brush), typeof(HeaderedListView), new PropertyMetadata((Brush)null));

          public Brush HeaderForeground
          {
               get => (Brush)GetValue(HeaderForegroundProperty);
               set => SetValue(HeaderForegroundProperty, value);
          }

          /// <summary>
          /// Defaults to false, and while false PreventPullToRefresh blocks every pull gesture.
          /// </summary>
          public static readonly DependencyProperty IsPullToRefreshEnabledProperty =
               DependencyProperty.Register(nameof(IsPullToRefreshEnabled), typeof(bool), typeof(HeaderedListView), new FrameworkPropertyMetadata(false));

          public bool IsPullToRefreshEnabled
          {
               get => (bool)GetValue(IsPullToRefreshEnabledProperty);
               set => SetValue(IsPullToRefreshEnabledProperty, value);
          }

          /// <summary>
          /// The change callback shows or collapses the loading part; PullToRefreshEnd sets it true
          /// before the refresh command and false after it.
          /// </summary>
          public static readonly DependencyProperty IsLoadingProperty =
               DependencyProperty.Register(
                    nameof(IsLoading),
                    typeof(bool),
                    typeof(HeaderedListView),
                    new FrameworkPropertyMetadata(
                         false,
                         IsLoadingChanged));
          /// <summary>
          /// Registered only on this type, so the sender can be cast directly and handed to the
          /// instance method.
          /// </summary>
          private static void IsLoadingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
          {
               ((HeaderedListView)sender).LoadingStateChanged();
          }

          public bool IsLoading
          {
               get => (bool)GetValue(IsLoadingProperty);
               set => SetValue(IsLoadingProperty, value);
          }

          public static readonly DependencyProperty SeparatorBrushProperty =
               DependencyProperty.Register(nameof(SeparatorBrush), typeof(Brush), typeof(HeaderedListView), new PropertyMetadata((Brush)null));

          public Brush SeparatorBrush
          {
               get => (Brush)GetValue(SeparatorBrushProperty);
               set => SetValue(SeparatorBrushProperty, value);
          }

          /// <summary>
          /// When true, taps on selectable items toggle Selected instead of running the command,
          /// and taps are hit-tested even when ListViewItemCommand is null.
          /// </summary>
          public static readonly DependencyProperty IsMultipleSelectionEnabledProperty =
               DependencyProperty.Register(nameof(IsMultipleSelectionEnabled), typeof(bool), typeof(HeaderedListView), new PropertyMetadata(false));

          public bool IsMultipleSelectionEnabled
          {
               get => (bool)GetValue(IsMultipleSelectionEnabledProperty);
               set => SetValue(IsMultipleSelectionEnabledProperty, value);
          }

          /// <summary>
          /// Overriding the default style key makes WPF apply a style keyed on HeaderedListView
          /// instead of the inherited ListView style, and that style has to supply the named parts.
          /// </summary>
          static HeaderedListView()
          {
               FrameworkElement.DefaultStyleKeyProperty
                    .OverrideMetadata(typeof(HeaderedListView), new FrameworkPropertyMetadata(typeof(HeaderedListView)));
          }

          /// <summary>
          /// Pen position and scroll offset taken at stylus-down; StylusMove scrolls relative to
          /// both.
          /// </summary>
          private Point _stylusScrollPosition;
          private double _stylusScrollVerticalOffset;

          /// <summary>
          /// Render transform of the pull-to-refresh anchor; its Y is the current pull distance,
          /// kept between 0 and 50.
          /// </summary>
          private TranslateTransform _translate;

          private ContentControl _headerControl;
          private ContentControl _loadingControl;
          private ScrollViewer _scrollViewer;
          private Border _borderControl;

          /// <summary>
          /// _isMoving becomes true on the first downward pull move; _initialPosition is the Y
          /// where that pull started.
          /// </summary>
          private bool _isMoving;
          private double _initialPosition;

          public override void OnApplyTemplate()
          {
               base.OnApplyTemplate();

               _headerControl = this.FindChildControl<ContentControl>(HeaderPart);
               _scrollViewer = this.FindChildControl<ScrollViewer>(ScrollViewerPart);
               _borderControl = this.FindChildControl<Border>("Bd");

               // IsLoading may change before the template exists, when LoadingStateChanged does
               // nothing, so the current value is applied here.
               _loadingControl = this.FindChildControl<ContentControl>(LoadingPart);
               _loadingControl.ContentTemplate = LoadingTemplate;
               _loadingControl.Visibility = IsLoading ? Visibility.Visible : Visibility.Collapsed;

               var anchorElement = this.FindChildControl<FrameworkElement>(PullToRefreshPart);
               // A new transform is created each time the template is applied and replaces the
               // anchor's RenderTransform.
               _translate = new TranslateTransform();
               anchorElement.RenderTransform = _translate;

               // Release is seen only through these move events, by a released button or an Up
               // touch action, so a pull ends on the next move after letting go.
               anchorElement.MouseMove += RefreshPart_MouseMove;
               anchorElement.TouchMove += RefreshPart_OnTouchMove;

               _scrollViewer.StylusDown += ScrollViewer_StylusDown;
               _scrollViewer.StylusMove += ScrollViewer_StylusMove;
               _scrollViewer.StylusUp += ScrollViewer_StylusUp;
          }

          /// <summary>
          /// Touch is skipped so it reaches the touch handlers. For a pen, the press point is
          /// stored and hit-tested, and a hit outside any ScrollBar captures the stylus.
          /// </summary>
          private void ScrollViewer_StylusDown(object sender, StylusDownEventArgs e)
          {
               if (e.StylusDevice.IsTouch())
               {
                    // let touch events bubble
                    return;
               }

               _stylusScrollPosition = e.GetPosition(_scrollViewer);

               // The filter ends the test at a ScrollBar, so a pen on the scroll bar does not
               // capture and drag through this path.
               VisualTreeHelper.HitTest(
                    _scrollViewer,
                    HitTestFilterScrollViewerWithStylus,
                    HitTestResultScrollViewerWithStylus,
                    new PointHitTestParameters(_stylusScrollPosition));
          }

          private void ScrollViewer_StylusMove(object sender, StylusEventArgs e)
          {
               if (_scrollViewer.IsStylusCaptured)
               {
                    // Moving the pen up scrolls down: pressed at Y=200 with offset 100, then moved
                    // to Y=150, gives offset 100 + 50 = 150.
                    _scrollViewer.ScrollToVerticalOffset(_stylusScrollVerticalOffset + (_stylusScrollPosition.Y - e.GetPosition(_scrollViewer).Y));
               }
          }

          private void ScrollViewer_StylusUp(object sender, StylusEventArgs e)
          {
               if (_scrollViewer.IsStylusCaptured)
               {
                    // A move of more than 5 units counts as a drag, and the event is marked
                    // handled so later handlers on the route do not treat it as a tap.
                    if ((_stylusScrollPosition - e.GetPosition(_scrollViewer)).Length > 5)
                    {
                         e.Handled = true;
                    }
                    _scrollViewer.ReleaseStylusCapture();
               }
          }

          private HitTestFilterBehavior HitTestFilterScrollViewerWithStylus(DependencyObject potentialHit)
          {
               return potentialHit is ScrollBar ? HitTestFilterBehavior.Stop : HitTestFilterBehavior.Continue;
          }

          /// <summary>
          /// Called for each hit, so the offset is read and the stylus captured each time; the
          /// later StylusMove and StylusUp handlers act only while captured.
          /// </summary>
          private HitTestResultBehavior HitTestResultScrollViewerWithStylus(HitTestResult result)
          {
               _stylusScrollVerticalOffset = _scrollViewer.VerticalOffset;
               _scrollViewer.CaptureStylus();
               return HitTestResultBehavior.Continue;
          }

          /// <summary>
          /// A pull starts only when the feature is enabled and the list is scrolled to the very
          /// top.
          /// </summary>
          private bool PreventPullToRefresh()
          {
               return !IsPullToRefreshEnabled || _scrollViewer.VerticalOffset > 0;
          }

          /// <summary>
          /// Holding the left button counts as pulling, and a move with the button released after a
          /// pull ends it.
          /// </summary>
          private void RefreshPart_MouseMove(object sender, MouseEventArgs e)
          {
               if (PreventPullToRefresh())
                    return;

               if (e.LeftButton == MouseButtonState.Pressed)
               {
                    var currentPosition = e.GetPosition((FrameworkElement)sender);
                    PullToRefreshMove(currentPosition);
               }
               else if (e.LeftButton == MouseButtonState.Released && _isMoving)
               {
                    PullToRefreshEnd();
               }
          }

          private void RefreshPart_OnTouchMove(object sender, TouchEventArgs touchEventArgs)
          {
               if (PreventPullToRefresh())
                    return;

               var touchPoint = touchEventArgs.GetTouchPoint((FrameworkElement)sender);

               // An Up action ends the pull only if a downward move already started one.
               switch (touchPoint.Action)
               {
                    case TouchAction.Move:
                         PullToRefreshMove(touchPoint.Position);
                         break;
                    case TouchAction.Up when _isMoving:
                         PullToRefreshEnd();
                         break;
               }
          }

          /// <summary>
          /// Example: start at Y=10, move to 40 gives a pull of 30, and a move to 90 gives 80,
          /// clamped to 50. A move above the start clears the top border and returns before setting
          /// _isMoving, so the start point is taken again on the next move.
          /// </summary>
          private void PullToRefreshMove(Point position)
          {
               if (!_isMoving)
               {
                    _initialPosition = position.Y;
               }

               var y = position.Y - _initialPosition;
               if (y < 0)
               {
                    _borderControl.BorderThickness = new Thickness(0);
                    return;
               }

               _borderControl.BorderThickness = new Thickness(0, 1, 0, 0);

               _translate.Y = y > 50 ? 50 : y;
               _isMoving = true;
          }

          /// <summary>
          /// The anchor snaps back at once, and the distance it had reached decides the outcome:
          /// released at 25 does nothing, released at 50 refreshes. Being async void, the caller
          /// does not wait for the refresh.
          /// </summary>
          private async void PullToRefreshEnd()
          {
               _isMoving = false;

               var offset = _translate.Y;
               if (_translate.Y > 0)
                    _translate.Y = 0;

               if (offset <= 30)
                    return;

               IsLoading = true;

               if (PullToRefreshCommand is MvxAsyncCommand cmd)
               {
                    // Waiting on a one-second delay as well keeps the loading indicator up for at
                    // least a second, even if the command finishes sooner.
                    await Task.WhenAll(cmd.ExecuteAsync().Safe(), Task.Delay(TimeSpan.FromSeconds(1)));
               }
               else
               {
                    // A command that is not an MvxAsyncCommand is not awaited, so loading shows
                    // for about one second whatever the command does.
                    PullToRefreshCommand.ExecuteIfPossible();
                    await Task.Delay(TimeSpan.FromSeconds(1));
               }

               IsLoading = false;

               // The top border shown while pulling is removed only after a refresh finishes.
               _borderControl.BorderThickness = new Thickness(0);
          }

          /// <summary>
          /// Before the template is applied there is no part to update; OnApplyTemplate sets the
          /// initial visibility.
          /// </summary>
          private void LoadingStateChanged()
          {
               if (_loadingControl is null)
                    return;

               _loadingControl.Visibility = IsLoading ? Visibility.Visible : Visibility.Collapsed;
          }

          /// <summary>
          /// Turns a press and release into a tap. Example: origin (100,100) and release at
          /// (130,160) differ by 60 in Y, beyond 45, so the gesture counts as a swipe and is
          /// ignored.
          /// </summary>
          private void HandleUp(Point touchUpPosition)
          {
               if (ListViewItemCommand == null && !IsMultipleSelectionEnabled)
                    return;

               // Callers check _origin.HasValue before calling, so Value is present here.
               var moveVector = touchUpPosition - _origin.Value;
               if (Math.Abs(moveVector.X) > 45 || Math.Abs(moveVector.Y) > 45)
               {
                    // don't take into consideration, originally it was a swipe gesture
                    return;
               }

               // Hit-tests at the release point; the result callback decides between selection and
               // the item command.
               VisualTreeHelper.HitTest(this, HitTestFilter, HitTestResult, new PointHitTestParameters(touchUpPosition));
          }

          /// <summary>
          /// Checks in order: the hit visual's own DataContext as a selectable item, the visual as
          /// a ListBoxItem, then the nearest ListBoxItem ancestor's selectable DataContext, then
          /// that ancestor's DataContext for the command. Visuals that are not FrameworkElements
          /// are passed over.
          /// </summary>
          private HitTestResultBehavior HitTestResult(HitTestResult result)
          {
               var element = result.VisualHit as FrameworkElement;
               if (element is null)
                    return HitTestResultBehavior.Continue;

               if (element?.DataContext is SelectableItemViewModel selectableItem)
               {
                    Selection(selectableItem);

                    return HitTestResultBehavior.Stop;
               }

               if (element is ListBoxItem)
               {
                    ListViewItemCommand.ExecuteIfPossible(element.DataContext);

                    return HitTestResultBehavior.Stop;
               }

               var listBoxItem = element?.FindParentControl<ListBoxItem>(null);
               selectableItem = listBoxItem?.DataContext as SelectableItemViewModel;

               if (selectableItem is not null)
               {
                    Selection(selectableItem);
                    return HitTestResultBehavior.Stop;
               }

               if (listBoxItem is not null)
               {
                    ListViewItemCommand.ExecuteIfPossible(listBoxItem.DataContext);

                    return HitTestResultBehavior.Stop;
               }

               return HitTestResultBehavior.Continue;
          }

          /// <summary>
          /// Returning Stop at a Button ends the hit test there, so the item action does not run
          /// for that tap.
          /// </summary>
          private HitTestFilterBehavior HitTestFilter(DependencyObject potentialHit)
          {
               return potentialHit is Button ? HitTestFilterBehavior.Stop : HitTestFilterBehavior.Continue;
          }

          /// <summary>
          /// Press position shared by the mouse and touch paths; whichever press comes first sets
          /// it, and the matching release uses it and clears it.
          /// </summary>
          private Point? _origin;

          protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
          {
               // Mouse events raised by touch are excluded, so a touch is handled only through
               // OnTouchDown and OnTouchUp and not twice.
               if (e.ChangedButton == MouseButton.Left && e.StylusDevice?.IsTouch() is not true && !_origin.HasValue)
               {
                    _origin = e.GetPosition(this);
               }
          }

          protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
          {
               if (e.ChangedButton == MouseButton.Left && e.StylusDevice?.IsTouch() is not true && _origin.HasValue)
               {
                    var touchUpPosition = e.GetPosition(this);
                    HandleUp(touchUpPosition);
                    _origin = null;
               }
          }
          protected override void OnTouchUp(TouchEventArgs e)
          {
               // A release with no recorded press is ignored.
               if (!_origin.HasValue)
               {
                    return;
               }

               var touchUpPosition = e.GetTouchPoint(this).Position;
               HandleUp(touchUpPosition);
               _origin = null;
          }

          protected override void OnTouchDown(TouchEventArgs e)
          {
               if (_origin.HasValue)
               {
                    // Origin is already set by PreviewMouseDown, so no need to change it.
                    return;
               }

               _origin = e.GetTouchPoint(this).Position;
          }

          /// <summary>
          /// Disabled items are ignored. With multiple selection the item's Selected flag flips,
          /// and otherwise the command gets the view model itself.
          /// </summary>
          private void Selection(SelectableItemViewModel selectedItem)
          {
               if (!selectedItem.Enabled)
                    return;

               if (IsMultipleSelectionEnabled)
                    selectedItem.Selected = !selectedItem.Selected;
               else
                    ListViewItemCommand?.ExecuteIfPossible(selectedItem);
          }
     }
}
