// Stand-in for NetOffice Outlook (host program not rebuilt): behaves as on a machine without Outlook.
using System.Runtime.InteropServices;
using NetOffice.OutlookApi.Enums;

namespace NetOffice.OutlookApi
{
	public class Application
	{
		/// <summary>Throws, as starting Outlook fails where it is not installed.</summary>
		public Application()
		{
			throw new COMException("Outlook is not available: the Outlook stand-in cannot start it.");
		}

		/// <summary>No Outlook is ever running: null, or an exception when asked for one.</summary>
		public static Application GetActiveInstance(bool throwExceptionIfNotFound = false)
		{
			if (throwExceptionIfNotFound)
				throw new COMException("No running instance of Outlook was found.");
			return null;
		}

		public object CreateItem(OlItemType itemType) => itemType == OlItemType.olMailItem ? new MailItem() : null;
	}
}
