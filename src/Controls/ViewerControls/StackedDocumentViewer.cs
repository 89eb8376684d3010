/*
 * Renders two tile layers on top of each other: the background layer that the base viewer owns,
 * and a foreground layer taken from the control template. Dependency properties hand rotation,
 * offline state, tile availability, colour and backing image to the foreground layer, and
 * OnApplyTemplate applies them again once the layer exists. The displayed extent is the larger of
 * the two images' rotated sizes. In align mode, arrow keys, the template's nudge and zoom buttons,
 * touch gestures and the mouse wheel change the TransformGroup of whichever layer is on top. The
 * group is saved when align mode starts, so a cancel request can restore it.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Reactive.Linq;
using LannoDor.Core.Extensions;
using LannoDor.Core.ViewModels.Browse;
using LannoDor.Extensions;

namespace LannoDor.Controls.ViewerControls
{
    /// <summary>
    /// The template must supply both tile layers, the scroll viewer, the root grid, the align
    /// border with its four nudge buttons, and the zoom grid; OnApplyTemplate looks each one up by
    /// these names.
    /// </summary>
    [TemplatePart(Name = "PART_TilesLayer", Type = typeof(TileLayer))]
    [TemplatePart(Name = StackedDocumentViewer.ForegroundTileLayerPart, Type = typeof(TileLayer))]
    [TemplatePart(Name = "PART_ScrollViewer", Type = typeof(ScrollViewer))]
    [TemplatePart(Name = "PART_RootLayer", Type = typeof(Grid))]
    [TemplatePart(Name = StackedDocumentViewer.AlignControlPart, Type = typeof(Border))]
    [TemplatePart(Name = StackedDocumentViewer.AlignLeftPart, Type = typeof(Button))]
    [TemplatePart(Name = StackedDocumentViewer.AlignRightPart, Type = typeof(Button))]
    [TemplatePart(Name = StackedDocumentViewer.AlignUpPart, Type = typeof(Button))]
    [TemplatePart(Name = StackedDocumentViewer.AlignDownPart, Type = typeof(Button))]
    [TemplatePart(Name = StackedDocumentViewer.ZoomControlPart, Type = typeof(Grid))]
    public class StackedDocumentViewer : SimpleDocumentViewer
    {
        #region Dependency properties

        public static readonly DependencyProperty ForegroundTilesProperty = DependencyProperty
            .Register(
                "ForegroundTiles",
                typeof(TileCollection),
                typeof(StackedDocumentViewer),
                new PropertyMetadata(null)
            );

        public TileCollection ForegroundTiles
        {
            get => (TileCollection)GetValue(ForegroundTilesProperty);
            set => SetValue(ForegroundTilesProperty, value);
        }

        /// <summary>
        /// Whether the foreground document has tiles; changing it updates the layer's HasTiles and
        /// reruns the thumbnail-or-tiles choice.
        /// </summary>
        public static readonly DependencyProperty HasForegroundTilesProperty = DependencyProperty
            .Register(
                "HasForegroundTiles",
                typeof(bool),
                typeof(StackedDocumentViewer),
                new PropertyMetadata(false, (o, args) =>
                {
                    // The cast is unchecked, because this callback is only registered for
                    // StackedDocumentViewer.
                    var viewer = (StackedDocumentViewer)o;
                    // Before the template is applied there is no layer to update; OnApplyTemplate
                    // copies HasTiles itself, so the value is not lost.
                    if (viewer._foregroundLayer != null)
                    {
                        viewer._foregroundLayer.HasTiles = (bool)args.NewValue;
                    }
                    viewer.ShowThumbnailOrTilesOnly();
                })
            );

        public bool HasForegroundTiles
        {
            get => (bool)GetValue(HasForegroundTilesProperty);
            set => SetValue(HasForegroundTilesProperty, value);
        }

        /// <summary>
        /// Passes the foreground document's offline state to the foreground layer, or does nothing
        /// while that layer does not exist yet.
        /// </summary>
        public static readonly DependencyProperty IsForegroundDocumentOfflineProperty = DependencyProperty
            .Register(
                "IsForegroundDocumentOffline",
                typeof(bool),
                typeof(StackedDocumentViewer),
                new PropertyMetadata(
                    false, (o, args) =>
                    {
                        var foreground = ((StackedDocumentViewer)o)._foregroundLayer;
                        if (foreground == null)
                        {
                            return;
                        }
                        
                        foreground.IsDocumentOffline = (bool)args.NewValue;
                    }
                )
            );

        public bool IsForegroundDocumentOffline
        {
            get => (bool)GetValue(IsForegroundDocumentOfflineProperty);
            set => SetValue(IsForegroundDocumentOfflineProperty, value);
        }

        /// <summary>
        /// Angle in degrees for the foreground layer's LayoutTransform; it also decides whether the
        /// foreground width and height are swapped in the combined image size.
        /// </summary>
        public static readonly DependencyProperty ForegroundRotationProperty = DependencyProperty
            .Register(
                "ForegroundRotation",
                typeof(double),
                typeof(StackedDocumentViewer),
                new PropertyMetadata(0.0, OnForegroundRotation)
            );


        public double ForegroundRotation
        {
            get => (double)GetValue(ForegroundRotationProperty);
            set => SetValue(ForegroundRotationProperty, value);
        }


        /// <summary>
        /// Uses a checked cast and ignores any other sender, then forwards the new angle to
        /// SetRotation.
        /// </summary>
        private static void OnForegroundRotation(object sender, DependencyPropertyChangedEventArgs args)
        {
            var viewer = sender as StackedDocumentViewer;
            if (viewer == null)
            {
                return;
            }

            viewer.SetRotation((double)args.NewValue);
        }

        /// <summary>
        /// Applies the angle as a RotateTransform layout transform on the foreground layer, then
        /// recomputes the combined image size, because 90 and 270 degrees swap width and height.
        /// </summary>
        private void SetRotation(double rotation)
        {
            if (_foregroundLayer == null)
            {
                return;
            }

            // If a RotateTransform already holds a different angle, only its Angle is updated;
            // otherwise a nonzero angle installs a new RotateTransform.
            var transform = _foregroundLayer.LayoutTransform as RotateTransform;
            if (transform != null && transform.Angle != rotation)
            {
                transform.Angle = rotation;
            }
            else if (rotation != 0.0)
            {
                _foregroundLayer.LayoutTransform = new RotateTransform(rotation);
            }
            else
            {
                // Reached when the angle is 0 and no existing RotateTransform holds a different
                // angle, so there is nothing to change and the size is not recomputed.
                return;
            }

            ImageWidthChanged();
            ImageHeightChanged();
        }


        /// <summary>
        /// Backing image path for the foreground layer, passed straight to its BackgroundImage; it
        /// is set again in OnApplyTemplate and on Loaded.
        /// </summary>
        public static readonly DependencyProperty ForegroundBackImageProperty = DependencyProperty.Register(
            "ForegroundBackImage",
            typeof(string),
            typeof(StackedDocumentViewer),
            new PropertyMetadata(
                null,
                (o, args) =>
                {
                    var foreground = ((StackedDocumentViewer)o)._foregroundLayer;
                    if (foreground != null)
                    {
                        foreground.BackgroundImage = args.NewValue as string;
                    }
                }
            )
        );

        public string ForegroundBackImage
        {
            get => (string)GetValue(ForegroundBackImageProperty);
            set => SetValue(ForegroundBackImageProperty, value);
        }

        /// <summary>
        /// Swaps which layer is drawn on top and, through GetTargetPlanForAlignment, which layer
        /// align mode moves.
        /// </summary>
        public static readonly DependencyProperty IsFlippedProperty = DependencyProperty
            .Register(
                "IsFlipped",
                typeof(bool),
                typeof(StackedDocumentViewer),
                new PropertyMetadata(false, IsFlippedChanged)
            );

        public bool IsFlipped
        {
            get => (bool)GetValue(IsFlippedProperty);
            set => SetValue(IsFlippedProperty, value);
        }

        private static void IsFlippedChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            var stackViewer = (StackedDocumentViewer)o;
            // Before the template is applied the layers are missing; OnApplyTemplate calls this
            // again once they exist.
            if (stackViewer.TileLayer == null || stackViewer._foregroundLayer == null)
            {
                return;
            }
            // Unflipped, the background tile layer gets Z index 1 and the foreground gets 2, so
            // the foreground covers it; flipped, the values are reversed.
            var tilesZIndex = (bool)args.NewValue ? 2 : 1;
            var foregroundZIndex = (bool)args.NewValue ? 1 : 2;
            Panel.SetZIndex(stackViewer.TileLayer, tilesZIndex);
            Panel.SetZIndex(stackViewer._foregroundLayer, foregroundZIndex);
        }

        public static readonly DependencyProperty ForegroundDocumentIdProperty = DependencyProperty.Register(
            nameof(ForegroundDocumentId),
            typeof(Guid),
            typeof(StackedDocumentViewer),
            new PropertyMetadata(default(Guid)));

        public Guid ForegroundDocumentId
        {
            get => (Guid)GetValue(ForegroundDocumentIdProperty);
            set => SetValue(ForegroundDocumentIdProperty, value);
        }

        /// <summary>
        /// Set to true by DisplayLoading while either layer is still loading tiles, and back to
        /// false once both report loaded.
        /// </summary>
        public static readonly DependencyProperty IsTilesLoadingProperty = DependencyProperty.Register(
            nameof(IsTilesLoading),
            typeof(bool),
            typeof(StackedDocumentViewer),
            new PropertyMetadata(false));

        public bool IsTilesLoading
        {
            get => (bool)GetValue(IsTilesLoadingProperty);
            set => SetValue(IsTilesLoadingProperty, value);
        }

        /// <summary>
        /// Turns the align and zoom controls on or off, and marks where a cancellable alignment
        /// session starts and ends.
        /// </summary>
        public static readonly DependencyProperty IsAlignModeProperty = DependencyProperty.Register(
            nameof(IsAlignMode),
            typeof(bool),
            typeof(StackedDocumentViewer),
            new PropertyMetadata(false, IsAlignModeChanged)
        );

        public bool IsAlignMode
        {
            get => (bool)GetValue(IsAlignModeProperty);
            set => SetValue(IsAlignModeProperty, value);
        }

        private static void IsAlignModeChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            var viewer = (StackedDocumentViewer)o;
            var isAlignMode = (bool)args.NewValue;
            // These template parts are only assigned in OnApplyTemplate, which calls this again
            // when IsAlignMode was set before the template was applied.
            if (viewer._alignControl == null || viewer._zoomControl == null)
            {
                return;
            }
            // Leaving align mode drops the snapshot, so a later cancel request cannot undo the
            // changes made; they stay on the layer.
            if (!isAlignMode)
            {
                viewer._oldTransformations = null;
                viewer._alignControl.Visibility = Visibility.Collapsed;
                viewer._zoomControl.Visibility = Visibility.Collapsed;
            }
            else
            {
                viewer._alignControl.Visibility = Visibility.Visible;
                viewer._zoomControl.Visibility = Visibility.Visible;
                // The snapshot comes from the layer that is on top at this moment; a clone is kept
                // so that later nudges, which change the live group, do not change the saved copy.
                var transformations = viewer.GetTargetPlanForAlignment().Transformations;
                viewer._oldTransformations = transformations == null
                    ? new TransformGroup()
                    : transformations.Clone();
            }
        }

        public static readonly DependencyProperty ForegroundCustomColorProperty = DependencyProperty.Register(
            nameof(ForegroundCustomColor),
            typeof(Color),
            typeof(StackedDocumentViewer),
            new PropertyMetadata(default(Color)));

        public Color ForegroundCustomColor
        {
            get => (Color)GetValue(ForegroundCustomColorProperty);
            set => SetValue(ForegroundCustomColorProperty, value);
        }

        /// <summary>
        /// Each of the four image-size properties recomputes ImageWidth or ImageHeight from both
        /// images, so the background and foreground sizes can arrive in any order.
        /// </summary>
        public static readonly DependencyProperty BackgroundImageHeightProperty = DependencyProperty.Register(
            nameof(BackgroundImageHeight),
            typeof(double),
            typeof(StackedDocumentViewer),
            new PropertyMetadata(0.0d, (o, args) => (o as StackedDocumentViewer)?.ImageHeightChanged()));

        public double BackgroundImageHeight
        {
            get => (double)GetValue(BackgroundImageHeightProperty);
            set => SetValue(BackgroundImageHeightProperty, value);
        }

        public static readonly DependencyProperty BackgroundImageWidthProperty = DependencyProperty.Register(
            nameof(BackgroundImageWidth),
            typeof(double),
            typeof(StackedDocumentViewer),
            new PropertyMetadata(0.0d, (o, args) => (o as StackedDocumentViewer)?.ImageWidthChanged()));

        public double BackgroundImageWidth
        {
            get => (double)GetValue(BackgroundImageWidthProperty);
            set => SetValue(BackgroundImageWidthProperty, value);
        }

        public static readonly DependencyProperty ForegroundImageWidthProperty = DependencyProperty.Register(
            nameof(ForegroundImageWidth),
            typeof(double),
            typeof(StackedDocumentViewer),
            new PropertyMetadata(0.0d, (o, args) => (o as StackedDocumentViewer)?.ImageWidthChanged()));

        public double ForegroundImageWidth
        {
            get => (double)GetValue(ForegroundImageWidthProperty);
            set => SetValue(ForegroundImageWidthProperty, value);
        }

        public static readonly DependencyProperty ForegroundImageHeightProperty = DependencyProperty.Register(
            nameof(ForegroundImageHeight),
            typeof(double),
            typeof(StackedDocumentViewer),
            new PropertyMetadata(0.0d, (o, args) => (o as StackedDocumentViewer)?.ImageHeightChanged()));

        public double ForegroundImageHeight
        {
            get => (double)GetValue(ForegroundImageHeightProperty);
            set => SetValue(ForegroundImageHeightProperty, value);
        }

        /// <summary>
        /// Only a change to true restores the saved alignment; setting it back to false does
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty IsCancelRequestedProperty = DependencyProperty.Register(
            nameof(IsCancelRequested),
            typeof(bool),
            typeof(StackedDocumentViewer),
            new PropertyMetadata(
                false,
                (o, args) =>
                {
                    if (!(bool)args.NewValue)
                    {
                        return;
                    }

                    ((StackedDocumentViewer)o).ResetPlan();
                }));


        public bool IsCancelRequested
        {
            get => (bool)GetValue(IsCancelRequestedProperty);
            set => SetValue(IsCancelRequestedProperty, value);
        }

        #endregion

        /// <summary>
        /// Template part names; the zoom-in and zoom-out names are looked up in OnApplyTemplate as
        /// well.
        /// </summary>
        private const string ForegroundTileLayerPart = "PART_ForegroundTilesLayer";
        private const string AlignControlPart = "PART_AlignControl";
        private const string ZoomControlPart = "PART_ZoomControl";
        private const string AlignLeftPart = "PART_LeftButton";
        private const string AlignRightPart = "PART_RightButton";
        private const string AlignUpPart = "PART_UpButton";
        private const string AlignDownPart = "PART_DownButton";
        private const string ZoomInPart = "PART_ZoomIn";
        private const string ZoomOutPart = "PART_ZoomOut";

        private TileLayer _foregroundLayer;
        private Border _alignControl;
        private ButtonBase _leftButton;
        private ButtonBase _rightButton;
        private ButtonBase _upButton;
        private ButtonBase _downButton;
        private Grid _zoomControl;
        private ButtonBase _zoomInForeground;
        private ButtonBase _zoomOutForeground;
        /// <summary>
        /// Distance, in layer units, of one arrow-key or nudge-button step; the scale transform
        /// adjusts it in TranslatePlan.
        /// </summary>
        private const int OffsetAmount = 1;
        /// <summary>
        /// Copy of the aligned layer's transformations taken when align mode started; null when no
        /// session is open or after a reset.
        /// </summary>
        private TransformGroup _oldTransformations;

        /// <summary>
        /// Makes the control look up its default style under its own type rather than the base
        /// viewer's type.
        /// </summary>
        static StackedDocumentViewer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(StackedDocumentViewer),
                new FrameworkPropertyMetadata(typeof(StackedDocumentViewer)));
        }

        /// <summary>
        /// Sets IsTilesLoading to true, waits until each layer's TilesLoaded stream first reports
        /// true, then clears the flag. Both waits resume on the dispatcher. If either layer never
        /// reports true, the flag stays set. Without both layers the method does nothing.
        /// </summary>
        public async void DisplayLoading()
        {
            if (TileLayer == null || _foregroundLayer == null)
            {
                return;
            }
            IsTilesLoading = true;
            // Take(1) after the filter turns each stream into a task that completes on the first
            // true value; WhenAll waits for the slower of the two layers.
            await Task.WhenAll(
                TileLayer.TilesLoaded().ObserveOnDispatcher().Where(isLoaded => isLoaded).Take(1).ToTask(),
                _foregroundLayer.TilesLoaded().ObserveOnDispatcher().Where(isLoaded => isLoaded).Take(1).ToTask());
            IsTilesLoading = false;
        }

        /// <summary>
        /// Panning writes the new offset into the translate transform that the base viewer returns,
        /// and PosYChanged does the same for the vertical axis.
        /// </summary>
        protected override void PosXChanged(double value)
        {
            var translate = GetTranslateTransform();
            translate.X = value;
        }

        protected override void PosYChanged(double value)
        {
            var translate = GetTranslateTransform();
            translate.Y = value;
        }

        /// <summary>
        /// In a 64-bit process the thumbnail is shown only when the foreground has no tiles. In a
        /// 32-bit process the foreground always shows the thumbnail and never the tiles view.
        /// </summary>
        private void ShowThumbnailOrTilesOnly()
        {
            if (_foregroundLayer == null)
            {
                return;
            }

            if (Environment.Is64BitProcess)
            {
                _foregroundLayer.ShowThumbnailView = !HasForegroundTiles;
            }
            else
            {
                _foregroundLayer.ShowThumbnailView = true;
                _foregroundLayer.ShowTilesView = false;
            }
        }

        /// <summary>
        /// Only exact rotations of 90 or 270 degrees count as sideways, because the tolerance is
        /// double.Epsilon; values such as 450 or -90 are treated as upright.
        /// </summary>
        private bool IsBackgroundImageOnSide()
        {
            return Math.Abs(Rotation - 90.0d) < double.Epsilon || Math.Abs(Rotation - 270.0d) < double.Epsilon;
        }

        private bool IsForegroundImageOnSide()
        {
            return Math.Abs(ForegroundRotation - 90.0d) < double.Epsilon ||
                   Math.Abs(ForegroundRotation - 270.0d) < double.Epsilon;
        }

        /// <summary>
        /// Each image contributes its rotated width, and the wider one wins. Example: background
        /// 1000x600 at 90 degrees gives 600, foreground 800x1200 at 0 gives 800, so ImageWidth is
        /// 800.
        /// </summary>
        protected override void ImageWidthChanged()
        {
            var backgroundWidth = IsBackgroundImageOnSide() ? BackgroundImageHeight : BackgroundImageWidth;
            var foregroundWidth = IsForegroundImageOnSide() ? ForegroundImageHeight : ForegroundImageWidth;
            ImageWidth = Math.Max(backgroundWidth, foregroundWidth);
        }

        /// <summary>
        /// Same rule for height. With the example above, the background gives 1000 and the
        /// foreground gives 1200, so ImageHeight is 1200.
        /// </summary>
        protected override void ImageHeightChanged()
        {
            var backgroundHeight = IsBackgroundImageOnSide() ? BackgroundImageWidth : BackgroundImageHeight;
            var foregroundHeight = IsForegroundImageOnSide() ? ForegroundImageWidth : ForegroundImageHeight;
            ImageHeight = Math.Max(backgroundHeight, foregroundHeight);
        }

        /// <summary>
        /// Finds the foreground layer and the align controls, then copies every foreground-related
        /// property value into the new layer, because the property callbacks returned early while
        /// it was missing. Button and keyboard wiring waits until Loaded.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Each part is looked up by name and passed through ValidateNotNull together with that
            // name.
            _foregroundLayer =
                this.FindChildControl<TileLayer>(ForegroundTileLayerPart).ValidateNotNull(ForegroundTileLayerPart);
            _alignControl = this.FindChildControl<Border>(AlignControlPart).ValidateNotNull(AlignControlPart);
            _leftButton = this.FindChildControl<ButtonBase>(AlignLeftPart).ValidateNotNull(AlignLeftPart);
            _rightButton = this.FindChildControl<ButtonBase>(AlignRightPart).ValidateNotNull(AlignRightPart);
            _upButton = this.FindChildControl<ButtonBase>(AlignUpPart).ValidateNotNull(AlignUpPart);
            _downButton = this.FindChildControl<ButtonBase>(AlignDownPart).ValidateNotNull(AlignDownPart);
            _zoomControl = this.FindChildControl<Grid>(ZoomControlPart).ValidateNotNull(ZoomControlPart);
            _zoomInForeground = this.FindChildControl<ButtonBase>(ZoomInPart).ValidateNotNull(ZoomInPart);
            _zoomOutForeground = this.FindChildControl<ButtonBase>(ZoomOutPart).ValidateNotNull(ZoomOutPart);

            // Rotation goes first so that the width and height recalculation further down already
            // sees the foreground's final orientation.
            SetRotation(ForegroundRotation);
            _foregroundLayer.IsDocumentOffline = IsForegroundDocumentOffline;
            _foregroundLayer.HasTiles = HasForegroundTiles;
            ShowThumbnailOrTilesOnly();
            _foregroundLayer.UseCustomColor = UseCustomColor;
            _foregroundLayer.UseTransparency = UseTransparency;
            _foregroundLayer.BackgroundImage = ForegroundBackImage;
            ImageWidthChanged();
            ImageHeightChanged();
            // Their callbacks skipped these two while the layers and parts were missing.
            if (IsFlipped)
            {
                IsFlippedChanged(this, new DependencyPropertyChangedEventArgs(IsFlippedProperty, false, true));
            }
            if (IsAlignMode)
            {
                IsAlignModeChanged(this, new DependencyPropertyChangedEventArgs(IsAlignModeProperty, false, true));
            }

            // The input streams are disposed with the base viewer's Subscriptions.
            Loaded += (sender, args) =>
            {
                DisplayLoading();
                // The foreground backing image is set here again, after the same assignment in the
                // template setup above.
                _foregroundLayer.BackgroundImage = ForegroundBackImage;
                // Each nudge button merges mouse clicks with touch holds; one event moves the
                // aligned layer by OffsetAmount in the button's direction.
                Observable
                    .Merge(
                        ObserveMouseClick(_leftButton),
                        ObserveTouchDownEvent(_leftButton))
                    .Do(_ => TranslatePlan(new Vector(-OffsetAmount, 0), useDelta: true))
                    .LogException()
                    .Subscribe()
                    .DisposeWith(Subscriptions);
                Observable
                    .Merge(
                        ObserveMouseClick(_rightButton),
                        ObserveTouchDownEvent(_rightButton))
                    .Do(_ => TranslatePlan(new Vector(OffsetAmount, 0), useDelta: true))
                    .LogException()
                    .Subscribe()
                    .DisposeWith(Subscriptions);
                Observable
                    .Merge(
                        ObserveMouseClick(_upButton),
                        ObserveTouchDownEvent(_upButton))
                    .Do(_ => TranslatePlan(new Vector(0, -OffsetAmount), useDelta: true))
                    .LogException()
                    .Subscribe()
                    .DisposeWith(Subscriptions);
                Observable
                    .Merge(
                        ObserveMouseClick(_downButton),
                        ObserveTouchDownEvent(_downButton))
                    .Do(_ => TranslatePlan(new Vector(0, OffsetAmount), useDelta: true))
                    .LogException()
                    .Subscribe()
                    .DisposeWith(Subscriptions);
                // Zoom in adds 0.005 to the aligned layer's scale and zoom out subtracts 0.005,
                // because ScalePlan adds scale minus one.
                Observable
                    .Merge(
                        ObserveMouseClick(_zoomInForeground),
                        ObserveTouchDownEvent(_zoomInForeground))
                    .Do(_ => ScalePlan(1.005))
                    .LogException()
                    .Subscribe()
                    .DisposeWith(Subscriptions);
                Observable
                    .Merge(
                        ObserveMouseClick(_zoomOutForeground),
                        ObserveTouchDownEvent(_zoomOutForeground))
                    .Do(_ => ScalePlan(0.995))
                    .LogException()
                    .Subscribe()
                    .DisposeWith(Subscriptions);
                // Arrow keys go through the same TranslatePlan path as the buttons, with the
                // default relative mode.
                ObserveKeyboard().ObserveOnDispatcher().Do(vector => TranslatePlan(vector)).LogException().Subscribe()
                    .DisposeWith(Subscriptions);
            };
        }

        /// <summary>
        /// On unload, the foreground layer is cleared with true before the base viewer's own unload
        /// handling runs.
        /// </summary>
        protected override void UnloadEventHandler(object sender, RoutedEventArgs args)
        {
            _foregroundLayer.Clear(true);
            base.UnloadEventHandler(sender, args);
        }

        /// <summary>
        /// On becoming visible, shows loading and asks the foreground layer to rebuild its tiles;
        /// on becoming hidden, clears the layer with false. The base handler runs afterwards in
        /// both cases.
        /// </summary>
        protected override void ViewerVisibleChanged(bool isViewerVisible)
        {
            if (isViewerVisible)
            {
                DisplayLoading();
                _foregroundLayer?.InvalidateTiles();
                _foregroundLayer?.LayoutTilesIfNeeded();
            }
            else
            {
                _foregroundLayer?.Clear(false);
            }
            
            base.ViewerVisibleChanged(isViewerVisible);
        }

        /// <summary>
        /// Listens to KeyDown on the application's main window rather than on this control, so
        /// arrow keys work without focus. Keys are ignored outside align mode, and each arrow key
        /// becomes a one-step vector.
        /// </summary>
        private IObservable<Vector> ObserveKeyboard()
        {
            var window = Application.Current.MainWindow;
            return Observable.FromEventPattern<KeyEventHandler, KeyEventArgs>(
                    h => window.KeyDown += h,
                    h => window.KeyDown -= h,
                    DispatcherScheduler.Current)
                .Where(_ => IsAlignMode)
                .Select(args => args.EventArgs.Key)
                .Where(key => key == Key.Up || key == Key.Down || key == Key.Left || key == Key.Right)
                .Select(key =>
                {
                    switch (key)
                    {
                        case Key.Up: return new Vector(0, -OffsetAmount);
                        case Key.Down: return new Vector(0, OffsetAmount);
                        case Key.Left: return new Vector(-OffsetAmount, 0);
                        case Key.Right: return new Vector(OffsetAmount, 0);
                    }

                    // The filter above only lets arrow keys through, so this default zero vector
                    // is never produced.
                    return default;
                });
        }

        /// <summary>
        /// Turns each Click of the button into a Unit value, delivered on the dispatcher that was
        /// current when the stream was built.
        /// </summary>
        private IObservable<Unit> ObserveMouseClick(ButtonBase button)
        {
            return Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
                    h => button.Click += h,
                    h => button.Click -= h,
                    DispatcherScheduler.Current)
                .Select(_ => Unit.Default);
        }

        /// <summary>
        /// Each TouchDown is marked handled and starts a timer. The timer fires at once and then
        /// every second until TouchLeave, so holding a finger on a button repeats the step once a
        /// second. Each new touch starts its own timer.
        /// </summary>
        private IObservable<Unit> ObserveTouchDownEvent(ButtonBase button)
        {
            return Observable.FromEventPattern<EventHandler<TouchEventArgs>, TouchEventArgs>(
                    h => button.TouchDown += h,
                    h => button.TouchDown -= h)
                .Do(e => e.EventArgs.Handled = true)
                .SelectMany(_ => Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(1))
                    .Select(__ => Unit.Default)
                    .TakeUntil(Observable.FromEventPattern<EventHandler<TouchEventArgs>, TouchEventArgs>(
                        h => button.TouchLeave += h,
                        h => button.TouchLeave -= h)))
                .ObserveOn(DispatcherScheduler.Current)
                .Select(_ => Unit.Default);
        }

        /// <summary>
        /// Keeps the foreground layer's custom-colour flag in step with the base viewer's, after
        /// the base handles the change; UseTransparenceForBackgroundChanged does the same for
        /// transparency.
        /// </summary>
        protected override void UseCustomColorChanged(bool useCustomColor)
        {
            base.UseCustomColorChanged(useCustomColor);
            if (_foregroundLayer == null)
            {
                return;
            }

            _foregroundLayer.UseCustomColor = useCustomColor;
        }

        protected override void UseTransparenceForBackgroundChanged(bool useTransparency)
        {
            base.UseTransparenceForBackgroundChanged(useTransparency);
            if (_foregroundLayer == null)
            {
                return;
            }

            _foregroundLayer.UseTransparency = useTransparency;
        }

        /// <summary>
        /// Outside align mode, gestures pan and zoom the whole viewer through the base class. In
        /// align mode they scale and move only the aligned layer.
        /// </summary>
        protected override void HandleManipulationDelta(ManipulationDeltaEventArgs args)
        {
            if (!IsAlignMode)
            {
                base.HandleManipulationDelta(args);
                return;
            }

            var scaleX = args.DeltaManipulation.Scale.X;
            var scaleY = args.DeltaManipulation.Scale.Y;
            // The smaller of the two pinch factors is used, so a pinch that is stronger on one
            // axis cannot make the layer wider than it is tall, or the reverse.
            var scale = Math.Min(scaleX, scaleY);
            if (Math.Abs(scale - 1.0) > double.Epsilon)
            {
                ScalePlan(scale);
            }


            if (args.DeltaManipulation.Translation.Length > 0)
            {
                // Setting IsManipulating runs IsManipulatingChanged, which switches the foreground
                // to its lighter view while dragging.
                IsManipulating = true;
                TranslatePlan(args.DeltaManipulation.Translation);
            }
        }

        /// <summary>
        /// Puts the snapshot back as both Transformations and RenderTransform of the layer that is
        /// on top now, then drops it, so a second cancel does nothing.
        /// </summary>
        private void ResetPlan()
        {
            if (_oldTransformations == null)
            {
                return;
            }

            var foregroundPlan = GetTargetPlanForAlignment();
            foregroundPlan.Transformations = _oldTransformations;
            foregroundPlan.RenderTransform = _oldTransformations;
            _oldTransformations = null;
        }

        /// <summary>
        /// Moves the aligned layer by changing the first TranslateTransform in its TransformGroup.
        /// Missing parts are created first. With useDelta the vector is added to the current
        /// offset; otherwise it replaces the offset.
        /// </summary>
        private void TranslatePlan(Vector translateVector, bool useDelta = true)
        {
            var foregroundPlan = GetTargetPlanForAlignment();

            var transformations = foregroundPlan.Transformations;

            // A layer with no transformations yet gets an empty group, which is stored on the
            // layer so that later calls find the same group.
            if (transformations == null)
            {
                transformations = new TransformGroup();
                foregroundPlan.Transformations = transformations;
            }

            var translate = transformations?.Children.OfType<TranslateTransform>().FirstOrDefault();
            if (translate == null)
            {
                translate = new TranslateTransform();
                transformations!.Children.Add(translate);
            }

            if (useDelta)
            {
                var p = new Point(translateVector.X, translateVector.Y);
                // The step is mapped through the inverse of the viewer's scale transform, so it is
                // measured in screen terms at the current zoom; a scale that cannot be inverted
                // gives a null Inverse, and the step is then used unchanged.
                var p2 = GetScaleTransform().Inverse?.Transform(p) ?? p;
                translate.Y += p2.Y;
                translate.X += p2.X;
            }
            else
            {
                translate.Y = translateVector.Y;
                translate.X = translateVector.X;
            }

            // Assigning the group to RenderTransform makes the changed transforms visible on the
            // layer.
            foregroundPlan.RenderTransform = transformations;
        }

        /// <summary>
        /// Scales the aligned layer by adding scale minus one to both axes of its first
        /// ScaleTransform, creating one if needed. The step is refused when the new ScaleX would
        /// fall below MinimumScale or rise above 4.
        /// </summary>
        private void ScalePlan(double scale)
        {
            var foregroundPlan = GetTargetPlanForAlignment();
            var transformations = foregroundPlan.Transformations;

            if (transformations == null)
            {
                transformations = new TransformGroup();
                foregroundPlan.Transformations = transformations;
            }

            var scaleTransform = transformations?.Children.OfType<ScaleTransform>().FirstOrDefault();
            if (scaleTransform == null)
            {
                scaleTransform = new ScaleTransform();
                transformations!.Children.Add(scaleTransform);
                // A newly created ScaleTransform is centred on the background image's middle,
                // using the background size at that moment.
                scaleTransform.CenterX = BackgroundImageWidth / 2;
                scaleTransform.CenterY = BackgroundImageHeight / 2;
            }

            // The change is added, not multiplied. Example: ScaleX 2.0 with scale 1.005 gives
            // 2.005, not 2.01. At 3.999, zoom in gives 4.004, which is above 4, so nothing
            // changes.
            var newScaleX = scaleTransform.ScaleX + scale - 1;
            if (newScaleX < MinimumScale || newScaleX > 4)
            {
                return;
            }

            scaleTransform.ScaleX += scale - 1;
            scaleTransform.ScaleY += scale - 1;

            foregroundPlan.RenderTransform = transformations;
        }

        /// <summary>
        /// In align mode the wheel scales the aligned layer instead of zooming the view. Each wheel
        /// notch of 120 changes the scale by 0.02: a delta of 240 gives 2 clicks and a ratio of
        /// 1.04, and -120 gives 0.98.
        /// </summary>
        protected override void HandleMouseWheel(MouseWheelEventArgs e)
        {
            if (!IsAlignMode)
            {
                base.HandleMouseWheel(e);
                return;
            }

            const double wheelClickRatio = 120;
            var mouseClicks = e.Delta / wheelClickRatio;
            var scaleRatio = Math.Abs(1 + mouseClicks * 0.02);
            ScalePlan(scaleRatio);
        }

        /// <summary>
        /// Align mode always works on the layer drawn on top: the foreground normally, and the
        /// background tile layer when flipped.
        /// </summary>
        private TileLayer GetTargetPlanForAlignment()
        {
            return IsFlipped ? TileLayer : _foregroundLayer;
        }

        /// <summary>
        /// Only matters when the foreground layer exists and has tiles. With
        /// ToggleBetweenThumbnailAndTiles in a 64-bit process, the layer shows the thumbnail during
        /// the gesture.
        /// </summary>
        protected override void IsManipulatingChanged(bool isManipulating)
        {
            base.IsManipulatingChanged(isManipulating);
            if (_foregroundLayer == null)
            {
                return;
            }

            if (!HasForegroundTiles)
            {
                return;
            }

            if (ToggleBetweenThumbnailAndTiles && Environment.Is64BitProcess)
            {
                _foregroundLayer.ShowThumbnailView = isManipulating;
                return;
            }
            
            // Otherwise the tiles are cleared while dragging and rebuilt with InvalidateTiles and
            // LayoutTilesIfNeeded when the gesture ends.
            if (isManipulating)
            {
                _foregroundLayer.IsDragging = true;
                _foregroundLayer.Clear(false);
            }
            else
            {
                _foregroundLayer.IsDragging = false;
                _foregroundLayer.InvalidateTiles();
                _foregroundLayer.LayoutTilesIfNeeded();
            }
        }
    }
}
