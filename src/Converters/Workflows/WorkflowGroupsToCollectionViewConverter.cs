/*
 * Flattens grouped workflows into one ListCollectionView, optionally regrouped by their original
 * group. Source 0 is the group collection, anything else counting as empty; source 1 enables
 * grouping only when it is true. Each conversion builds a new view.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using LannoDor.Core.ViewModels.Workflows;
using LannoDor.Core.ViewModels.Workflows.Entities;

namespace LannoDor.Converters.Workflows;

public class WorkflowGroupsToCollectionViewConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        var groups = (values.ElementAtOrDefault(0) as IEnumerable<GroupedWorkflowsViewModel>)?.ToList()
                     ?? new List<GroupedWorkflowsViewModel>();

        var shouldGroup = values.ElementAtOrDefault(1) is bool b && b;

        var mapping = new Dictionary<WorkflowViewModel, GroupedWorkflowsViewModel>();
        var all = new List<WorkflowViewModel>();
        foreach (var group in groups)
        foreach (var workflow in group.Workflows)
        {
            // Workflows keep group order; a workflow listed in two groups appears twice in the
            // view but maps only to the last group it was found in.
            mapping[workflow] = group;
            all.Add(workflow);
        }

        var view = new ListCollectionView(all);
        if (shouldGroup)
            view.GroupDescriptions.Add(new PropertyGroupDescription(null, new LookupConverter(mapping)));

        return view;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();

    private class LookupConverter : IValueConverter
    {
        private readonly Dictionary<WorkflowViewModel, GroupedWorkflowsViewModel> _groups;

        public LookupConverter(Dictionary<WorkflowViewModel, GroupedWorkflowsViewModel> groups) => _groups = groups;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is WorkflowViewModel workflow && _groups.TryGetValue(workflow, out var group) ? group : null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
