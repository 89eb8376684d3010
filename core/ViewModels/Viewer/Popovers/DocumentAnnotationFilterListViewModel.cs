namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// An entry of the document's annotation filter that opens a list of choices: the filter shows
    /// it as a button where the other entries are toggles.
    /// </summary>
    public class DocumentAnnotationFilterListViewModel
    {
    }
}
