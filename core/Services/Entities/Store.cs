namespace LannoDor.Core.Services.Entities
{
    /// <summary>
    /// Store the app was installed from.
    /// </summary>
    public enum Store
    {
        None,
        Microsoft
    }
}
