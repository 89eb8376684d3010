// Stand-in for NetOffice Outlook: the OlAttachmentType value DeviceInfo uses.
namespace NetOffice.OutlookApi.Enums
{
	public enum OlAttachmentType
	{
		olByValue = 1,
	}
}
