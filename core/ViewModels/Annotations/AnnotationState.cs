namespace LannoDor.Core.ViewModels.Annotations
{
    public enum AnnotationState
    {
        /// <summary>
        /// Just placed, not drawn yet.
        /// </summary>
        New,
        Creating,
        Drawing,
        Editing,
        Focused,
        Selected,
        Unfocused,
        Complete,
        /// <summary>
        /// Shown while being drawn or pasted; not saved.
        /// </summary>
        Temporary
    }
}
