// Stand-in for MvvmCross (not served here): the IoC container with constructor injection.
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.ExceptionServices;
using MvvmCross.Exceptions;

namespace MvvmCross.IoC;

/// <summary>
/// The stub interface has only generic, type-keyed registration and resolution. MvvmCross's
/// IMvxIoCProvider also has Type-based RegisterType and RegisterSingleton overloads and
/// CreateChildContainer, and none of these exist here.
/// </summary>
public interface IMvxIoCProvider
{
    bool CanResolve<T>() where T : class;
    bool CanResolve(Type type);
    T Resolve<T>() where T : class;
    object Resolve(Type type);
    bool TryResolve<T>(out T resolved) where T : class;
    bool TryResolve(Type type, out object resolved);
    T IoCConstruct<T>() where T : class;
    object IoCConstruct(Type type);
    void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
    void RegisterType<T>(Func<T> constructor) where T : class;
    void RegisterSingleton<T>(T instance) where T : class;
    void RegisterSingleton<T>(Func<T> constructor) where T : class;
}

/// <summary>
/// Here a registration maps one closed type to one resolver. Open generic registrations and the
/// container options that MvvmCross's container accepts in its constructor are not supported.
/// </summary>
public class MvxIoCContainer : IMvxIoCProvider
{
    private readonly ConcurrentDictionary<Type, Func<object>> _resolvers = new();

    public MvxIoCContainer() => RegisterSingleton<IMvxIoCProvider>(this);

    public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

    public bool CanResolve(Type type) => _resolvers.ContainsKey(type);

    public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

    public object Resolve(Type type) =>
        TryResolve(type, out var resolved) ? resolved : throw new MvxIoCResolveException($"Failed to resolve type {type.FullName}");

    public bool TryResolve<T>(out T resolved) where T : class
    {
        var found = TryResolve(typeof(T), out var value);
        resolved = value as T;
        return found;
    }

    public bool TryResolve(Type type, out object resolved)
    {
        resolved = _resolvers.TryGetValue(type, out var resolver) ? resolver() : null;
        return resolved != null;
    }

    public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

    /// <summary>
    /// Builds any class (internal ones too) with the constructor that has the most parameters the
    /// container can supply; optional parameters it cannot supply take their default.
    /// </summary>
    public object IoCConstruct(Type type)
    {
        var constructor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(c => !c.IsPrivate)
            .OrderByDescending(c => c.IsPublic).ThenByDescending(c => c.GetParameters().Length)
            .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType) || p.HasDefaultValue))
            ?? throw new MvxIoCResolveException($"No constructor of {type.FullName} has parameters the container can resolve");
        var arguments = constructor.GetParameters()
            .Select(p => TryResolve(p.ParameterType, out var value) ? value : p.DefaultValue).ToArray();
        try
        {
            return constructor.Invoke(arguments);
        }
        catch (TargetInvocationException e) when (e.InnerException != null)
        {
            ExceptionDispatchInfo.Throw(e.InnerException);
            throw;
        }
    }

    public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom =>
        _resolvers[typeof(TFrom)] = () => IoCConstruct(typeof(TTo));

    public void RegisterType<T>(Func<T> constructor) where T : class => _resolvers[typeof(T)] = constructor;

    public void RegisterSingleton<T>(T instance) where T : class => _resolvers[typeof(T)] = () => instance;

    /// <summary>Lazy singleton: the constructor runs on first resolve; a failed run is retried next time.</summary>
    public void RegisterSingleton<T>(Func<T> constructor) where T : class
    {
        T instance = null;
        var gate = new object();
        _resolvers[typeof(T)] = () =>
        {
            if (instance != null) return instance;
            lock (gate) return instance ??= constructor();
        };
    }
}

public static class MvxIoCContainerExtensions
{
    public static void LazyConstructAndRegisterSingleton<TInterface>(this IMvxIoCProvider ioc, Func<TInterface> constructor)
        where TInterface : class => ioc.RegisterSingleton(constructor);

    public static void LazyConstructAndRegisterSingleton<TInterface, TType>(this IMvxIoCProvider ioc)
        where TInterface : class where TType : class, TInterface => ioc.RegisterSingleton<TInterface>(() => ioc.IoCConstruct<TType>());

    public static TType ConstructAndRegisterSingleton<TInterface, TType>(this IMvxIoCProvider ioc)
        where TInterface : class where TType : class, TInterface
    {
        var instance = ioc.IoCConstruct<TType>();
        ioc.RegisterSingleton<TInterface>(instance);
        return instance;
    }

    public static void RegisterType<TType>(this IMvxIoCProvider ioc) where TType : class => ioc.RegisterType<TType, TType>();
}
