// Stand-in for DirectShowLib: device category ids.
namespace DirectShowLib
{
	public static class FilterCategory
	{
		/// <summary>CLSID_VideoInputDeviceCategory.</summary>
		public static readonly Guid VideoInputDevice = new("860BB310-5D01-11d0-BD3B-00A0C911CE86");
	}
}
