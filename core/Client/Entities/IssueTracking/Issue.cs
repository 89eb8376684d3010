namespace LannoDor.Client.Entities.IssueTracking
{
    /// <summary>
    /// An issue of a project (collection "issues").
    /// </summary>
    public class Issue
    {
        public Guid Id { get; set; }
        public Guid ProjectId { get; set; }
        /// <summary>
        /// From 1 in each project, in creation order.
        /// </summary>
        public int Number { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public IssueStatus Status { get; set; }
        public IssuePriority Priority { get; set; }
        public IssueImpact Impact { get; set; }
        public Guid? TypeId { get; set; }
        public Guid? CategoryId { get; set; }
        public string AssigneeId { get; set; }
        public DateTime? DueDate { get; set; }
        public IssueLocation Location { get; set; }
        /// <summary>
        /// The chosen value of each custom field, by field id.
        /// </summary>
        public Dictionary<Guid, string> CustomFields { get; set; } = new();
        /// <summary>
        /// Ids of the photos in the service's files.
        /// </summary>
        public List<string> PhotoIds { get; set; } = new();
        public List<IssueFile> Files { get; set; } = new();
        public string CreatedById { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public DateTimeOffset UpdatedAt { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public bool IsOverdue => Status != IssueStatus.Closed && DueDate < DateTime.Today;

        public Issue Copy()
        {
            var copy = (Issue)MemberwiseClone();
            copy.CustomFields = new Dictionary<Guid, string>(CustomFields);
            copy.PhotoIds = new List<string>(PhotoIds);
            copy.Files = new List<IssueFile>(Files);
            return copy;
        }
    }
}
