namespace LannoDor.Core.Services.Entities
{
    /// <summary>
    /// Kind of device the app runs on.
    /// </summary>
    public enum FormFactor
    {
        Desktop
    }
}
