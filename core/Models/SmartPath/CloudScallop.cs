namespace LannoDor.Core.Models.SmartPath
{
    /// <summary>
    /// One hoop of a cloud: the arc of the circle (Cx, Cy, Radius) from StartAngle to EndAngle
    /// (radians) through its outermost point (ApexX, ApexY).
    /// </summary>
    public record CloudScallop(double Cx, double Cy, double Radius, double StartAngle, double EndAngle, double ApexX, double ApexY);
}
