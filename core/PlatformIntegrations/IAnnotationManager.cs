namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// Draws a document's annotations (the viewer's members come with the viewer).
    /// </summary>
    public interface IAnnotationManager
    {
    }
}
