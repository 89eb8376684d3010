using System.Threading.Tasks;

namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// Alerts the user answers.
    /// </summary>
    public interface IAsyncAlert
    {
        /// <summary>
        /// Asks the question; true when the user chose the ok button.
        /// </summary>
        Task<bool> ShowSystem(string title, string message, string okButton, string cancelButton);
    }
}
