/*
 * Lists the environments the app can run in; AppSettings defaults to DotNet.
 */
namespace LannoDor.Settings
{
    public enum AppEnvironment
    {
        DotNet,
        Test,
        Staging,
        Production
    }
}
