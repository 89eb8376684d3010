/*
 * Wraps one issue as a row of the issues list. The plain fields read through to the issue, but the
 * type acronym, category name and assignee name are looked up once when the row is built, so rows
 * have to be rebuilt when the lookups change.
 */
using LannoDor.Client.Entities.IssueTracking;
using LannoDor.Core.Models;

namespace LannoDor.Core.ViewModels.IssueTracking
{
    /// <summary>
    /// A row of the issues list: the issue with the names of what it refers to.
    /// </summary>
    public class IssueItemViewModel
    {
        public IssueItemViewModel(Issue issue, IssueLookups lookups)
        {
            Issue = issue;
            // Null when the type id matches no type in the lookups.
            TypeAcronym = lookups.Type(issue.TypeId)?.Acronym;
            CategoryName = lookups.CategoryName(issue.CategoryId);
            AssigneeName = lookups.AssigneeName(issue.AssigneeId);
        }

        public Issue Issue { get; }
        public int Number => Issue.Number;
        public string Title => Issue.Title;
        public IssueStatus Status => Issue.Status;
        public IssuePriority Priority => Issue.Priority;
        public DateTime? DueDate => Issue.DueDate;
        public bool IsOverdue => Issue.IsOverdue;
        public string DocumentName => Issue.Location?.DocumentName;
        public string TypeAcronym { get; }
        public string CategoryName { get; }
        public string AssigneeName { get; }
    }
}
