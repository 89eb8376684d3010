/*
 * A named string value attached to a takeoff geometry.
 */
namespace LannoDor.Client.Entities.SmartPath
{
    public class GeometryProperty
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
