// Stand-in for DesktopBridge.Helpers: the app is never packaged here.
namespace DesktopBridge
{
	public class Helpers
	{
		public bool IsRunningAsUwp() => false;
	}
}
