// Stand-in for NetOffice Outlook (host program not rebuilt): one attached file.
namespace NetOffice.OutlookApi
{
	public class Attachment
	{
		internal Attachment(string path)
		{
			Path = path;
		}

		internal string Path { get; }

		public PropertyAccessor PropertyAccessor { get; } = new();
	}
}
