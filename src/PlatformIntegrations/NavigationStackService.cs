using LannoDor.Core.PlatformIntegrations;

namespace LannoDor.PlatformIntegrations;

/// <summary>
/// The screen stack is the presenter's Container (WpfViewPresenter.BackStack); nothing else is kept.
/// </summary>
public class NavigationStackService : INavigationStackService
{
}
