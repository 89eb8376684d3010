// Stand-in for MvvmCross (not served here): finds and builds the view for a view-model request.
using System.Reflection;
using System.Windows;
using MvvmCross.Exceptions;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Wpf.Views;

public interface IMvxWpfViewLoader
{
    Type GetViewType(Type viewModelType);

    /// <summary>Builds the view and sets its ViewModel (DataContext): the request's instance, else one loaded for the request.</summary>
    FrameworkElement CreateView(MvxViewModelRequest request);
}

/// <summary>
/// Maps view models to views by scanning the view assemblies: the type argument of MvxWpfView&lt;T&gt; or
/// MvxWindow&lt;T&gt; decides; a non-generic MvxWpfView/MvxWindow "XView" maps to the view model "XViewModel".
/// </summary>
public class MvxWpfViewLoader : IMvxWpfViewLoader
{
    private readonly Lazy<Dictionary<Type, Type>> _views;

    public MvxWpfViewLoader(IEnumerable<Assembly> viewAssemblies, IEnumerable<Assembly> viewModelAssemblies) =>
        _views = new Lazy<Dictionary<Type, Type>>(() => BuildMap(viewAssemblies.ToList(), viewModelAssemblies.ToList()));

    public Type GetViewType(Type viewModelType) =>
        _views.Value.TryGetValue(viewModelType, out var viewType) ? viewType : throw new MvxException($"No view found for {viewModelType.FullName}");

    public virtual FrameworkElement CreateView(MvxViewModelRequest request)
    {
        var view = (FrameworkElement)Activator.CreateInstance(GetViewType(request.ViewModelType));
        view.DataContext = (request as MvxViewModelInstanceRequest)?.ViewModelInstance
            ?? Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(request);
        return view;
    }

    private static Dictionary<Type, Type> BuildMap(List<Assembly> viewAssemblies, List<Assembly> viewModelAssemblies)
    {
        var viewModelsByName = new Dictionary<string, Type>();
        foreach (var type in viewModelAssemblies.SelectMany(LoadableTypes).Where(t => typeof(IMvxViewModel).IsAssignableFrom(t) && !t.IsAbstract))
            viewModelsByName.TryAdd(type.Name, type);

        var map = new Dictionary<Type, Type>();
        foreach (var view in viewAssemblies.Distinct().SelectMany(LoadableTypes).Where(t => !t.IsAbstract && !t.ContainsGenericParameters))
        {
            var viewModel = GenericViewModelArgument(view);
            if (viewModel == null && (view.IsSubclassOf(typeof(MvxWpfView)) || view.IsSubclassOf(typeof(MvxWindow))) && view.Name.EndsWith("View"))
                viewModelsByName.TryGetValue(view.Name + "Model", out viewModel);
            if (viewModel != null) map.TryAdd(viewModel, view);
        }
        return map;
    }

    private static Type GenericViewModelArgument(Type view)
    {
        for (var type = view.BaseType; type != null; type = type.BaseType)
            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(MvxWpfView<>) || type.GetGenericTypeDefinition() == typeof(MvxWindow<>)))
                return type.GetGenericArguments()[0];
        return null;
    }

    private static IEnumerable<Type> LoadableTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            return e.Types.Where(t => t != null);
        }
    }
}
