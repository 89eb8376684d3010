// Stand-in for NetOffice Outlook: the OlItemType value DeviceInfo uses.
namespace NetOffice.OutlookApi.Enums
{
	public enum OlItemType
	{
		olMailItem = 0,
	}
}
