using System.Windows.Input;

namespace LannoDor
{
    /// <summary>
    /// In the root namespace, so every LannoDor namespace sees it without a using.
    /// </summary>
    public static class ICommandExtensions
    {
        /// <summary>
        /// Executes the command when there is one and it can execute with the parameter.
        /// </summary>
        public static void ExecuteIfPossible(this ICommand command, object parameter = null)
        {
            if (command?.CanExecute(parameter) == true)
                command.Execute(parameter);
        }
    }
}
