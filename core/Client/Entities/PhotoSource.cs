namespace LannoDor.Client.Entities
{
    /// <summary>
    /// Where a photo was added from.
    /// </summary>
    public enum PhotoSource
    {
        Camera,
        File
    }
}
