/*
 * Kinds of takeoff markup; a SmartPathGeometry stores Count, Linear or LinearCylinder as a number
 * in DrawingToolId.
 */
namespace LannoDor.Client.Entities.SmartPath
{
    public enum SmartPathAnnotationType
    {
        Text,
        Callout,
        Highlight,
        Legend,
        Dimension,
        Arrow,
        ArrowTextBox,
        StickyNote,
        Comment,
        Cloud,
        /// <summary>
        /// Stored as numbers, so these values must keep their positions.
        /// </summary>
        Count,
        Linear,
        LinearCylinder,
        SmartDraw_Arrow,
        SmartDraw_Box,
        SmartDraw_BoxFill,
        SmartDraw_Freehand,
        SmartDraw_HighlighterFreehand,
        NoteMarker_Info,
        NoteMarker_Warning,
        NoteMarker_Question
    }
}
