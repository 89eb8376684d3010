namespace LannoDor.Core.Models
{
    /// <summary>
    /// Format of a form definition handed to the forms engine.
    /// </summary>
    public enum CustomFormFormat
    {
        JsonString
    }
}
