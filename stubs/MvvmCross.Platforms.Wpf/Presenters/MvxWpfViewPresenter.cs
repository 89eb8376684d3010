// Stand-in for MvvmCross (not served here): the WPF presenter that shows views as content or windows.
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Wpf.Presenters;

public interface IMvxWpfViewPresenter : IMvxViewPresenter
{
}

public class MvxWpfViewPresenter : IMvxWpfViewPresenter
{
    private readonly ContentControl _root;
    private readonly List<Window> _windows = new();
    private readonly List<FrameworkElement> _contentViews = new();

    public MvxWpfViewPresenter(ContentControl root) => _root = root;

    /// <summary>Builds the view through IMvxWpfViewLoader and shows it as its attribute (or CreatePresentationAttribute) says.</summary>
    public virtual Task<bool> Show(MvxViewModelRequest request)
    {
        var loader = Mvx.IoCProvider.Resolve<IMvxWpfViewLoader>();
        var viewType = loader.GetViewType(request.ViewModelType);
        var attribute = viewType.GetCustomAttribute<MvxBasePresentationAttribute>(true)
            ?? CreatePresentationAttribute(request.ViewModelType, viewType);
        attribute.ViewType ??= viewType;
        attribute.ViewModelType ??= request.ViewModelType;
        var element = loader.CreateView(request);
        return attribute switch
        {
            MvxWindowPresentationAttribute window => ShowWindow(element, window, request),
            MvxContentPresentationAttribute content => ShowContentView(element, content, request),
            _ => Task.FromResult(false)
        };
    }

    public virtual MvxBasePresentationAttribute CreatePresentationAttribute(Type viewModelType, Type viewType) =>
        typeof(Window).IsAssignableFrom(viewType)
            ? new MvxWindowPresentationAttribute { ViewModelType = viewModelType, ViewType = viewType }
            : new MvxContentPresentationAttribute { ViewModelType = viewModelType, ViewType = viewType };

    /// <summary>Shows a Window (or the element wrapped in an MvxWindow); showing one already shown is harmless.</summary>
    protected virtual Task<bool> ShowWindow(FrameworkElement element, MvxWindowPresentationAttribute attribute, MvxViewModelRequest request)
    {
        var window = element as Window ?? new MvxWindow { Content = element, DataContext = element.DataContext };
        if (!_windows.Contains(window))
        {
            _windows.Add(window);
            window.Closed += (_, _) => _windows.Remove(window);
        }
        if (attribute.Modal) window.ShowDialog();
        else window.Show();
        return Task.FromResult(true);
    }

    /// <summary>Adds the view to the root's Panel content, or makes it the root's content when that is not a Panel.</summary>
    protected virtual Task<bool> ShowContentView(FrameworkElement element, MvxContentPresentationAttribute attribute, MvxViewModelRequest request)
    {
        if (_root.Content is Panel panel) panel.Children.Add(element);
        else _root.Content = element;
        _contentViews.Add(element);
        return Task.FromResult(true);
    }

    /// <summary>Closes the view model's window, or else its content view; an unknown hint gives false.</summary>
    public virtual Task<bool> ChangePresentation(MvxPresentationHint hint) =>
        hint is MvxClosePresentationHint close ? Close(close.ViewModelToClose) : Task.FromResult(false);

    public virtual Task<bool> Close(IMvxViewModel toClose)
    {
        var window = _windows.LastOrDefault(w => w.DataContext == toClose);
        if (window == null) return CloseContentView(toClose);
        window.Close();
        return Task.FromResult(true);
    }

    protected virtual Task<bool> CloseContentView(IMvxViewModel toClose)
    {
        var view = _contentViews.LastOrDefault(v => v.DataContext == toClose);
        if (view == null) return Task.FromResult(false);
        _contentViews.Remove(view);
        if (_root.Content is Panel panel) panel.Children.Remove(view);
        else if (_root.Content == view) _root.Content = null;
        return Task.FromResult(true);
    }
}
