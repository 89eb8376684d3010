using System.Threading.Tasks;

namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// Short notices that go away by themselves.
    /// </summary>
    public interface IAsyncToast
    {
        Task Show(string message, string icon, double duration = 3);
    }
}
