/*
 * Satisfies IContextMenuService with empty methods, so setting a context, showing or closing a
 * menu has no effect.
 */
using LannoDor.Core.PlatformIntegrations;

namespace LannoDor.PlatformIntegrations;

public class ContextMenuService : IContextMenuService
{
    public void SetContext(object view)
    {
    }

    public void Show(object? data = null)
    {
    }

    public void Close()
    {
    }
}
