/*
 * Two smart link choices: create one, or manage existing ones.
 */
namespace LannoDor.Core.ViewModels.Viewer
{
    public enum SmartLinkOption
    {
        Create,
        Manage
    }
}
