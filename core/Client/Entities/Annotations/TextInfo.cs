namespace LannoDor.Client.Entities.Annotations
{
    public class TextInfo
    {
        /// <summary>
        /// The note shown behind the ⓘ marker of a text.
        /// </summary>
        public string Description { get; set; }
        public bool HasBackground { get; set; }
        public bool ShowBorder { get; set; }
    }
}
