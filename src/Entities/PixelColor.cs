/*
 * Holds one pixel's four 8-bit channels, declared in blue, green, red, alpha order.
 */
namespace LannoDor.Entities;

public struct PixelColor
{
    public byte Blue { get; set; }
    public byte Green { get; set; }
    public byte Red { get; set; }
    public byte Alpha { get; set; }
}
