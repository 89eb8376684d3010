// Stand-in for Microsoft.Xaml.Behaviors.Wpf: behavior with a typed associated object.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
	public abstract class Behavior<T> : Behavior where T : DependencyObject
	{
		protected Behavior() : base(typeof(T))
		{
		}

		protected new T AssociatedObject => (T)base.AssociatedObject;
	}
}
