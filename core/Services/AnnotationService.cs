namespace LannoDor.Core.Services
{
    public class AnnotationService
    {
        /// <summary>
        /// Set while the middle mouse button pans the document instead of drawing.
        /// </summary>
        public bool InScrollMode { get; set; }
    }
}
