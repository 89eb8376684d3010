/*
 * Copies an overlay result's Text and IsChecked into a new PromptResult.
 */
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Controls;

namespace LannoDor.Extensions;

public static class PromptResultExtensions
{
    public static PromptResult ToPromptResult(this PromptOverlayResult source) =>
        new() { Text = source.Text, IsChecked = source.IsChecked };
}
