// Stand-in for NetOffice Outlook (host program not rebuilt): the attachments of a mail.
namespace NetOffice.OutlookApi
{
	public class Attachments
	{
		private readonly List<Attachment> _items = new();

		public Attachment Add(object source, object type, object position)
		{
			var attachment = new Attachment(source as string);
			var index = position is int p && p >= 1 && p <= _items.Count ? p - 1 : _items.Count;
			_items.Insert(index, attachment);
			return attachment;
		}
	}
}
