using System.Windows.Input;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// An entry of a menu; one without a command is shown inactive.
    /// </summary>
    public class MenuItemViewModel
    {
        public ICommand Command { get; set; }

        public bool HasCommand => Command != null;
    }
}
