/*
 * Holds translation, scale, skew and rotation values for a 2D transform.
 */
namespace LannoDor.Entities;

public class TransformationInformation
{
    /// <summary>
    /// Scales start at 1 so a new instance means no scaling, while translation, skew and rotation
    /// stay at 0.
    /// </summary>
    public TransformationInformation()
    {
        ScaleX = 1;
        ScaleY = 1;
    }

    public double TranslateX { get; set; }
    public double TranslateY { get; set; }
    public double ScaleX { get; set; }
    public double ScaleY { get; set; }
    public double SkewX { get; set; }
    public double SkewY { get; set; }
    public double RotationAngle { get; set; }
}
