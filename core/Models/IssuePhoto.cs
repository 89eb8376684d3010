namespace LannoDor.Core.Models
{
    /// <summary>
    /// A photo of an issue: its id in the service's files and its local copy.
    /// </summary>
    public record IssuePhoto(string Id, string Path);
}
