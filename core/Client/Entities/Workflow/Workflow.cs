namespace LannoDor.Client.Entities.Workflow
{
    /// <summary>
    /// A workflow of a project (collection "workflows"). The pin, when PinDocumentId is set, marks
    /// a point of a document page: X/Y in document units of a page PinDocumentWidth x
    /// PinDocumentHeight, whose image is the file PinPageImageFileId.
    /// </summary>
    public class Workflow
    {
        public Guid Id { get; set; }
        public Guid ProjectId { get; set; }
        public int Number { get; set; }
        public string ReferenceNumber { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string TypeName { get; set; }
        public string IconName { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// A colour name of WorkflowVisuals (e.g. "green") or a hex colour.
        /// </summary>
        public string StatusColor { get; set; }
        public string AssigneeName { get; set; }
        public string CreatorName { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime? DueDate { get; set; }
        public decimal? CostImpact { get; set; }
        /// <summary>
        /// In days.
        /// </summary>
        public decimal? ScheduleImpact { get; set; }
        public List<WorkflowComment> Comments { get; set; } = new();
        public List<WorkflowRelatedItem> RelatedItems { get; set; } = new();
        public List<WorkflowField> AdditionalInformation { get; set; } = new();
        public List<WorkflowAttachment> Attachments { get; set; } = new();
        public Guid? PinDocumentId { get; set; }
        public int PinPageIndex { get; set; }
        public double PinX { get; set; }
        public double PinY { get; set; }
        public double PinDocumentWidth { get; set; }
        public double PinDocumentHeight { get; set; }
        public string PinPageImageFileId { get; set; }
    }
}
