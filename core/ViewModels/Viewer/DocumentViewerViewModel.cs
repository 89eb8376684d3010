namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// The document viewer screen.
    /// </summary>
    public class DocumentViewerViewModel : BaseViewModel
    {
    }
}
