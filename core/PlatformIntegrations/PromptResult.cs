namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// What the user entered in a prompt.
    /// </summary>
    public class PromptResult
    {
        public string Text { get; set; }

        public bool? IsChecked { get; set; }
    }
}
