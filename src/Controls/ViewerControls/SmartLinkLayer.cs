/*
 * Hosts link elements and selection decorators on a canvas that it takes from its template.
 * Callers add and remove elements, and they select a target to overlay a decorator that is sized
 * to the target's bounds and bound to this layer's Scale. Links are looked up by the Id of their
 * view model. The canvas is set only in OnApplyTemplate, so the template must be applied before
 * any other member touches it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using LannoDor.Core.ViewModels.Viewer;
using LannoDor.Extensions;

namespace LannoDor.Controls.ViewerControls;

[TemplatePart(Name = SmartLinkLayerPart, Type = typeof(Canvas))]
public class SmartLinkLayer : Control
{
    public SmartLinkLayer()
    {
        HyperlinkPopups = [];
    }

    public const string SmartLinkLayerPart = "PART_SmartLinkLayer";
    public static readonly DependencyProperty ScaleProperty;

    private Canvas _canvas;
    public double Scale
    {
        get => (double)GetValue(ScaleProperty);
        set => SetValue(ScaleProperty, value);
    }
    static SmartLinkLayer()
    {
        ScaleProperty = DependencyProperty.Register(
            nameof(Scale),
            typeof(double),
            typeof(SmartLinkLayer),
            new PropertyMetadata(0.0));
        // Points the default style key at this type, so the theme style, which must supply the
        // canvas part, is applied.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(SmartLinkLayer), new FrameworkPropertyMetadata(typeof(SmartLinkLayer)));
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        _canvas = this.FindChildControl<Canvas>(SmartLinkLayerPart);
    }

    public void Add(UIElement item)
    {
        _canvas.Children.Add(item);
    }

    private FrameworkElement _selectedHyperlink;

    public void SelectHyperlink(FrameworkElement target)
    {
        // Bounds are measured relative to the canvas, so the Top and Left values set below place
        // the decorator over the target in canvas coordinates.
        var bounds = target.GetBoundsRelative(_canvas);
        _selectedHyperlink = target;
        var decorator = new SmartLinkSelectionDecorator
        {
            Height = bounds.Height,
            Width = bounds.Width,
            Scale = Scale,
            AssociatedElement = target
        };
        // The initializer only copies the current Scale, and this binding keeps the decorator
        // following later changes to the layer's Scale.
        var binding = new Binding
        {
            Path = new PropertyPath(nameof(Scale)),
            Source = this
        };
        decorator.SetBinding(SmartLinkSelectionDecorator.ScaleProperty, binding);
        Canvas.SetTop(decorator, bounds.Y);
        Canvas.SetLeft(decorator, bounds.X);
        _canvas.Children.Add(decorator);
    }

    public void Clear()
    {
        // Runs on the control's dispatcher thread, so callers on other threads can clear the
        // canvas; decorators are removed along with links.
        Dispatcher.Invoke(() =>
        {
            _canvas.Children.Clear();
        });
    }

    public void Remove(UIElement item)
    {
        _canvas.Children.Remove(item);
    }

    public IEnumerable<UIElement> GetAllHyperlinks()
    {
        // Only Button children count as links, so decorators and other added elements are
        // excluded.
        var all = _canvas.Children.OfType<Button>();
        return all;
    }

    public FrameworkElement GetHyperlinkFromViewModel(HyperlinkViewModel viewModel)
    {
        // Casts each Button's DataContext to HyperlinkViewModel and returns null when no Id
        // matches.
        var first = GetAllHyperlinks().OfType<FrameworkElement>().FirstOrDefault(p => ((HyperlinkViewModel)p.DataContext).Hyperlink.Id == viewModel.Hyperlink.Id);
        return first;
    }

    public List<FrameworkElement> HyperlinkPopups { get; }

    public void UnselectSmartLinkIfNeeded()
    {
        if (_selectedHyperlink == null)
        {
            return;
        }
        // Removes only the first decorator found, even if several were added.
        var decorator = _canvas.Children.OfType<SmartLinkSelectionDecorator>().FirstOrDefault();
        if (decorator != null)
        {
            _canvas.Children.Remove(decorator);
        }
        _selectedHyperlink = null;
    }
}
