// Stand-in for Microsoft.Xaml.Behaviors.Wpf: the behaviors of one object.
using System.Collections.Specialized;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
	/// <summary>
	/// Added behaviors are attached to the owner at once; removed ones are detached.
	/// </summary>
	public sealed class BehaviorCollection : FreezableCollection<Behavior>
	{
		private readonly List<Behavior> _attached = new();
		private DependencyObject _owner;

		public BehaviorCollection()
		{
			((INotifyCollectionChanged)this).CollectionChanged += (_, _) => Sync();
		}

		internal void Attach(DependencyObject owner)
		{
			if (ReferenceEquals(owner, _owner))
				return;
			if (_owner != null)
				throw new InvalidOperationException("The behavior collection is already attached to another object.");
			_owner = owner;
			Sync();
		}

		internal void Detach()
		{
			_owner = null;
			Sync();
		}

		/// <summary>
		/// Except compares as sets, so a behavior added twice is attached only once here, whereas
		/// the library's collection throws on a duplicate instance.
		/// </summary>
		private void Sync()
		{
			var current = _owner == null ? new List<Behavior>() : this.ToList();
			foreach (var behavior in _attached.Except(current).ToList())
			{
				_attached.Remove(behavior);
				behavior.Detach();
			}
			foreach (var behavior in current.Except(_attached).ToList())
			{
				_attached.Add(behavior);
				behavior.Attach(_owner);
			}
		}

		protected override Freezable CreateInstanceCore() => new BehaviorCollection();
	}
}
