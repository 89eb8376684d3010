using System.Windows.Input;
using MvvmCross.Commands;
using LannoDor.Core.Models.Workflows;
using LannoDor.Core.ViewModels.Workflows.Entities;

namespace LannoDor.Core.ViewModels.Workflows
{
    /// <summary>
    /// Which workflow pins a document shows, by their workflow's status. FilterChanged is raised
    /// on every change; the viewer then asks IsVisible of each pin.
    /// </summary>
    public class WorkflowPinFilterViewModel : BaseViewModel
    {
        public WorkflowPinFilterViewModel(IEnumerable<WorkflowPinInfo> pins)
        {
            var items = pins.Cast<object>().ToList();
            Filters = new List<WorkflowFilterItemViewModel>
            {
                new(Localize("workflows_group_by_status"), items, p => ((WorkflowPinInfo)p).Status, status => status)
            };
            Filters.ForEach(f => f.PropertyChanged += (_, _) => FilterChanged?.Invoke(this, EventArgs.Empty));
            ClearCommand = new MvxCommand(() => Filters.ForEach(f => f.Clear()));
        }

        public event EventHandler FilterChanged;

        public List<WorkflowFilterItemViewModel> Filters { get; }

        public ICommand ClearCommand { get; }

        public bool IsVisible(WorkflowPinInfo pin) => Filters.All(f => f.Matches(pin));
    }
}
