/*
 * No-op toast implementation: Show ignores its arguments and returns an already completed task.
 */
#nullable enable

using System.Threading.Tasks;
using LannoDor.Core.PlatformIntegrations;

namespace LannoDor.PlatformIntegrations;

public class AsyncToast : IAsyncToast
{
    public Task Show(string message, string icon, double duration = 3) => Task.CompletedTask;
}
