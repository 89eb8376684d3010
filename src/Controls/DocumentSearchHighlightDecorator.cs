/*
 * Paints search-hit rectangles for one page of a document onto a canvas taken from the control's
 * template. Changes to the hits, brush, view model or page number, a new template, and a resize
 * all lead to UpdateHighlights, which rebuilds the canvas from scratch each time. Rectangles are
 * drawn in document coordinates inside a path sized to the document, with a minimum size given in
 * screen pixels that is converted to document units from the current render size.
 */
namespace LannoDor.Controls;

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using LannoDor.Core.Extensions;
using LannoDor.Core.ViewModels.Browse;
using LannoDor.Extensions;
using LannoDor.Client.Entities.SheetText;

public class DocumentSearchHighlightDecorator : Control
{
    public static readonly DependencyProperty HighlightTextInfosProperty =
         DependencyProperty.Register(
            nameof(HighlightTextInfos), typeof(IEnumerable<SheetText>),
            typeof(DocumentSearchHighlightDecorator),
            new PropertyMetadata(HighlightPropertyChanged));

    public static readonly DependencyProperty HighlightBrushProperty =
        DependencyProperty.Register(
            nameof(HighlightBrush), typeof(Brush),
            typeof(DocumentSearchHighlightDecorator),
            new PropertyMetadata(HighlightPropertyChanged));

    public static readonly DependencyProperty DocumentViewModelProperty =
        DependencyProperty.Register(
            nameof(DocumentViewModel), typeof(DocumentItemViewModel),
            typeof(DocumentSearchHighlightDecorator),
            new PropertyMetadata(HighlightPropertyChanged));

    public static readonly DependencyProperty PageNumberProperty =
        DependencyProperty.Register(
            nameof(PageNumber), typeof(int), typeof(DocumentSearchHighlightDecorator),
            new PropertyMetadata(1, HighlightPropertyChanged));

    /// <summary>
    /// This property has no change callback, so a new value takes effect at the next redraw, for
    /// example on a resize.
    /// </summary>
    public static readonly DependencyProperty MinimumHighlightPixelsSizeProperty =
        DependencyProperty.Register(
            nameof(MinimumHighlightPixelsSize),
            typeof(Size), typeof(DocumentSearchHighlightDecorator),
            new PropertyMetadata(new Size(10, 10)));

    private Canvas? _canvas;

    public IEnumerable<SheetText>? HighlightTextInfos
    {
        get => (IEnumerable<SheetText>?)GetValue(HighlightTextInfosProperty);
        set => SetValue(HighlightTextInfosProperty, value);
    }

    public Brush? HighlightBrush
    {
        get => (Brush?)GetValue(HighlightBrushProperty);
        set => SetValue(HighlightBrushProperty, value);
    }

    public DocumentItemViewModel? DocumentViewModel
    {
        get => (DocumentItemViewModel?)GetValue(DocumentViewModelProperty);
        set => SetValue(DocumentViewModelProperty, value);
    }

    public int PageNumber
    {
        get => (int)GetValue(PageNumberProperty);
        set => SetValue(PageNumberProperty, value);
    }

    public Size MinimumHighlightPixelsSize
    {
        get => (Size)GetValue(MinimumHighlightPixelsSizeProperty);
        set => SetValue(MinimumHighlightPixelsSizeProperty, value);
    }

    static DocumentSearchHighlightDecorator()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(DocumentSearchHighlightDecorator), new FrameworkPropertyMetadata(typeof(DocumentSearchHighlightDecorator)));
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // Looks up a Canvas in the template; if the lookup yields null, UpdateHighlights returns
        // without drawing.
        _canvas = this.FindChildControl<Canvas>();
        UpdateHighlights();
    }

    private static void HighlightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as DocumentSearchHighlightDecorator)?.UpdateHighlights();
    }

    /// <summary>
    /// A resize triggers a redraw because minWidth and minHeight depend on RenderSize.
    /// </summary>
    protected override void OnRenderSizeChanged(SizeChangedInfo info)
    {
        base.OnRenderSizeChanged(info);

        if (MinimumHighlightPixelsSize != Size.Empty)
        {
            UpdateHighlights();
        }
    }

    private void UpdateHighlights()
    {
        // Returns before clearing when there is no canvas or the control is under one pixel in
        // either direction, which also keeps the divisions below off a zero render size; the
        // previous highlights stay in that case.
        if (_canvas == null || RenderSize.Width < 1 || RenderSize.Height < 1)
        {
            return;
        }

        _canvas.Children.Clear();

        // Past this point the canvas is empty, so a missing view model or brush, an empty list, or
        // a list whose first entry is null leaves no highlights.
        if (DocumentViewModel == null || HighlightBrush == null || HighlightTextInfos?.FirstOrDefault() == null)
        {
            return;
        }

        var renderArea = new Path
        {
            Width = DocumentViewModel.Document.Width,
            Height = DocumentViewModel.Document.Height,
            Fill = HighlightBrush
        };

        // Nonzero fill paints overlapping rectangles as one union, rather than leaving holes where
        // they overlap as EvenOdd would.
        var geometry = new GeometryGroup { FillRule = FillRule.Nonzero };

        // Converts the pixel minimum into document units. Example: 10 px on a 500 px wide render
        // of a 1000-unit document gives 10 / 500 × 1000 = 20 units.
        float minWidth = (float)(MinimumHighlightPixelsSize.Width / RenderSize.Width) * DocumentViewModel.Document.Width;
        float minHeight = (float)(MinimumHighlightPixelsSize.Height / RenderSize.Height) * DocumentViewModel.Document.Height;

        // Only hits whose PageIndex equals PageNumber are drawn, and PageNumber defaults to 1.
        foreach (var highlightTextInfo in HighlightTextInfos.Where(t => t.PageIndex == PageNumber))
        {
            var rect = new RectangleGeometry(highlightTextInfo.ComputeHighlightArea(DocumentViewModel.Document, minWidth, minHeight)
                .ToRect());
            geometry.Children.Add(rect);
        }

        renderArea.Data = geometry;
        Canvas.SetLeft(renderArea, 0);
        Canvas.SetTop(renderArea, 0);
        _canvas.Children.Add(renderArea);
    }
}
