// Stand-in for NetOffice Outlook (host program not rebuilt): MAPI properties of an item.
namespace NetOffice.OutlookApi
{
	public class PropertyAccessor
	{
		private readonly Dictionary<string, object> _properties = new();

		public void SetProperty(string schemaName, object value) => _properties[schemaName] = value;
	}
}
