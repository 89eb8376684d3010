namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// The canvases of one drawing context and their zoom.
    /// </summary>
    public class AnnotationManagerContext<T> where T : class
    {
        public string Id { get; set; }

        public T MainContainer { get; set; }

        public T EditionContainer { get; set; }

        /// <summary>
        /// The first scale set, the base of the zoom; NaN until then.
        /// </summary>
        public float InitialDocumentScale { get; set; } = float.NaN;

        public float Scale { get; set; } = 1;

        public bool IsAnimated { get; set; }
    }
}
