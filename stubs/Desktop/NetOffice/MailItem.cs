// Stand-in for NetOffice Outlook (host program not rebuilt): a mail being composed.
using NetOffice.OutlookApi.Enums;

namespace NetOffice.OutlookApi
{
	public class MailItem
	{
		public string Subject { get; set; }

		public string To { get; set; }

		public OlBodyFormat BodyFormat { get; set; }

		public string HTMLBody { get; set; }

		public Attachments Attachments { get; } = new();

		public void Display(object modal)
		{
			throw new InvalidOperationException("Outlook is not available to display the mail.");
		}
	}
}
