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

        /// <summary>
        /// Confirms an action that can't be undone; true when the user chose the ok button.
        /// </summary>
        Task<bool> ShowDestructive(string title, string message, string warning, string okButton, string cancelButton);

        /// <summary>
        /// Asks for a text; null when the user cancelled.
        /// </summary>
        Task<PromptResult> ShowPrompt(string title, string message, string okButton, string cancelButton, string placeholder = null, bool isPassword = false);
    }
}
