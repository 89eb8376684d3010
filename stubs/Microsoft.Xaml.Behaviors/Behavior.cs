// Stand-in for Microsoft.Xaml.Behaviors.Wpf: base of all behaviors.
using System.Windows;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors
{
	/// <summary>
	/// A Freezable, so that bindings on a behavior's properties find the host's DataContext through the inheritance context.
	/// </summary>
	public abstract class Behavior : Animatable
	{
		private readonly Type _associatedType;
		private DependencyObject _associatedObject;

		internal Behavior(Type associatedType)
		{
			_associatedType = associatedType;
		}

		protected DependencyObject AssociatedObject => _associatedObject;

		protected Type AssociatedType => _associatedType;

		/// <summary>
		/// Attaching to a second object, or to one that is not of the associated type, throws.
		/// </summary>
		public void Attach(DependencyObject dependencyObject)
		{
			if (ReferenceEquals(dependencyObject, _associatedObject))
				return;
			if (_associatedObject != null)
				throw new InvalidOperationException($"{GetType().Name} is already attached to another object.");
			if (dependencyObject != null && !_associatedType.IsInstanceOfType(dependencyObject))
				throw new InvalidOperationException($"{GetType().Name} cannot be attached to {dependencyObject.GetType().Name}; it needs {_associatedType.Name}.");
			WritePreamble();
			_associatedObject = dependencyObject;
			WritePostscript();
			if (dependencyObject != null)
				OnAttached();
		}

		public void Detach()
		{
			if (_associatedObject == null)
				return;
			OnDetaching();
			WritePreamble();
			_associatedObject = null;
			WritePostscript();
		}

		protected virtual void OnAttached()
		{
		}

		protected virtual void OnDetaching()
		{
		}

		protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
	}
}
