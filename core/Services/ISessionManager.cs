namespace LannoDor.Core.Services
{
    /// <summary>
    /// The user's use of the app: whether it is in front, minimised, and when the last input came.
    /// </summary>
    public interface ISessionManager
    {
    }
}
