using LannoDor.Client.Entities.IssueTracking;

namespace LannoDor.Core.Models
{
    /// <summary>
    /// The lists an issue of a project refers to by id, and the names shown for those ids.
    /// </summary>
    public class IssueLookups
    {
        public List<IssueType> Types { get; set; } = new();
        public List<IssueCategory> Categories { get; set; } = new();
        public List<IssueCustomField> CustomFields { get; set; } = new();
        public List<IssueAssignee> Assignees { get; set; } = new();

        public IssueType Type(Guid? id) => Types.FirstOrDefault(t => t.Id == id);

        public string TypeName(Guid? id) => Type(id)?.Name;

        public string CategoryName(Guid? id) => Categories.FirstOrDefault(c => c.Id == id)?.Name;

        public string AssigneeName(string id) => Assignees.FirstOrDefault(a => a.Id == id)?.Name;
    }
}
