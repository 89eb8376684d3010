// Stand-in for NetOffice Outlook: the OlBodyFormat value DeviceInfo uses.
namespace NetOffice.OutlookApi.Enums
{
	public enum OlBodyFormat
	{
		olFormatHTML = 2,
	}
}
