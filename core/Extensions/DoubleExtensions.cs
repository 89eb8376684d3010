/*
 * Converts degrees to radians by multiplying by π/180, so 180 gives π.
 */
namespace LannoDor.Core.Extensions
{
    public static class DoubleExtensions
    {
        public static double DegreesToRadians(this double degrees) => degrees * Math.PI / 180;
    }
}
