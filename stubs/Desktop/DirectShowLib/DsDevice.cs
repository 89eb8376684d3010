// Stand-in for DirectShowLib (camera device not rebuilt): device enumeration finds no device.
namespace DirectShowLib
{
	public class DsDevice
	{
		public DsDevice(string name, string devicePath)
		{
			Name = name;
			DevicePath = devicePath;
		}

		public string Name { get; }

		/// <summary>Stable per-device id.</summary>
		public string DevicePath { get; }

		/// <summary>No camera device exists on this stand-in: always an empty array.</summary>
		public static DsDevice[] GetDevicesOfCat(Guid filterCategory) => Array.Empty<DsDevice>();
	}
}
