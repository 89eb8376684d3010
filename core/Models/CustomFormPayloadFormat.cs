namespace LannoDor.Core.Models
{
    /// <summary>
    /// Format of a submission the forms engine returns.
    /// </summary>
    public enum CustomFormPayloadFormat
    {
        JsonClientTree
    }
}
