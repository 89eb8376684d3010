using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels.Takeoffs;
using LannoDor.Core.ViewModels.Workflows;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// What the viewer shows: the issue filters, the takeoff filter and, when the document has
    /// workflow pins, their filter. Changes apply to the viewer at once.
    /// </summary>
    public class DocumentViewerFilterViewModel : IssuesFilterViewModel, IMvxViewModel<DocumentViewerViewModel>
    {
        public TakeoffsFilterViewModel TakeoffsFilterViewModel { get; private set; }

        /// <summary>
        /// Null when the document has no workflow pin.
        /// </summary>
        public WorkflowPinFilterViewModel WorkflowPinFilterViewModel { get; private set; }

        public void Prepare(DocumentViewerViewModel viewer)
        {
            Load(viewer.IssueFilter, viewer.IssueLookups);
            TakeoffsFilterViewModel = viewer.TakeoffsFilter;
            WorkflowPinFilterViewModel = viewer.WorkflowPinFilter;
        }
    }
}
