// Stand-in for MvvmCross (not served here): plugin loading, and the Json plugin.
namespace MvvmCross.Plugin
{
    public interface IMvxPlugin
    {
        void Load();
    }

    public interface IMvxPluginManager
    {
        void EnsurePluginLoaded<TPlugin>(bool forceLoad = false) where TPlugin : IMvxPlugin, new();
        bool IsPluginLoaded<TPlugin>() where TPlugin : IMvxPlugin;
    }

    /// <summary>Creates each plugin once and calls its Load().</summary>
    public class MvxPluginManager : IMvxPluginManager
    {
        private readonly HashSet<Type> _loaded = new();

        public void EnsurePluginLoaded<TPlugin>(bool forceLoad = false) where TPlugin : IMvxPlugin, new()
        {
            lock (_loaded)
            {
                if (!_loaded.Add(typeof(TPlugin)) && !forceLoad) return;
            }
            new TPlugin().Load();
        }

        public bool IsPluginLoaded<TPlugin>() where TPlugin : IMvxPlugin
        {
            lock (_loaded) return _loaded.Contains(typeof(TPlugin));
        }
    }
}

namespace MvvmCross.Plugin.Json
{
    /// <summary>Registers nothing: no caller resolves a JSON service from the container.</summary>
    public class Plugin : IMvxPlugin
    {
        public void Load() { }
    }
}
