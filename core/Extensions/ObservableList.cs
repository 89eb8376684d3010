using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LannoDor.Core.Extensions
{
    /// <summary>
    /// The list a view model hands to the viewer controls; they follow its Add, Remove and Reset
    /// notifications.
    /// </summary>
    public class ObservableList<T> : ObservableCollection<T>
    {
        public ObservableList()
        {
        }

        public ObservableList(IEnumerable<T> items) : base(items)
        {
        }
    }
}
