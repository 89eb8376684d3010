// Stand-in for Microsoft.Xaml.Behaviors.Wpf: the Interaction.Behaviors attached property.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
	public static class Interaction
	{
		private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
			"ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new FrameworkPropertyMetadata(null, OnBehaviorsChanged));

		/// <summary>
		/// Creates the collection and attaches it to <paramref name="obj"/> on first call; XAML's &lt;b:Interaction.Behaviors&gt; adds to it.
		/// </summary>
		public static BehaviorCollection GetBehaviors(DependencyObject obj)
		{
			ArgumentNullException.ThrowIfNull(obj);
			var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
			if (behaviors == null)
			{
				behaviors = new BehaviorCollection();
				obj.SetValue(BehaviorsProperty, behaviors);
			}
			return behaviors;
		}

		private static void OnBehaviorsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			(args.OldValue as BehaviorCollection)?.Detach();
			(args.NewValue as BehaviorCollection)?.Attach(obj);
		}
	}
}
