// Stand-in for Microsoft.Xaml.Behaviors.Wpf: a command that runs an action.
using System.Windows.Input;

namespace Microsoft.Xaml.Behaviors.Core
{
	/// <summary>
	/// Always executable.
	/// </summary>
	public sealed class ActionCommand : ICommand
	{
		private readonly Action _action;

		public ActionCommand(Action action)
		{
			_action = action ?? throw new ArgumentNullException(nameof(action));
		}

		public event EventHandler CanExecuteChanged { add { } remove { } }

		public bool CanExecute(object parameter) => true;

		public void Execute(object parameter) => _action();
	}
}
