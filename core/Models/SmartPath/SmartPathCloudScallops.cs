/*
 * Turns a closed polygon into cloud-outline arcs. Each edge is split into equal pieces close to
 * 2·radius long, and each piece becomes an arc over it with its apex pushed away from the mean of
 * the vertices.
 */
namespace LannoDor.Core.Models.SmartPath
{
    public static class SmartPathCloudScallops
    {
        /// <summary>
        /// Half-circle hoops along every edge of the closed polygon, each about 2·radius long,
        /// bulging away from the polygon's middle.
        /// </summary>
        public static IReadOnlyList<CloudScallop> PolygonCloudArcs(List<(double X, double Y)> vertices, double radius)
        {
            var scallops = new List<CloudScallop>();
            if (vertices.Count < 3 || radius <= 0)
                return scallops;

            var (mx, my) = (vertices.Average(v => v.X), vertices.Average(v => v.Y));
            for (var i = 0; i < vertices.Count; i++)
            {
                var (a, b) = (vertices[i], vertices[(i + 1) % vertices.Count]);
                var length = Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));
                if (length == 0)
                    continue;

                // Rounds to the nearest count, with a minimum of one: an edge of 10 with radius 2
                // gives 10/4 = 2.5, which Math.Round takes to the even 2, so two arcs of radius
                // 2.5.
                var count = Math.Max(1, (int)Math.Round(length / (2 * radius)));
                // Unit normal of the edge, a quarter turn from its direction; it is flipped when
                // it points from the edge's midpoint toward the vertex mean.
                var (nx, ny) = (-(b.Y - a.Y) / length, (b.X - a.X) / length);
                if (((a.X + b.X) / 2 - mx) * nx + ((a.Y + b.Y) / 2 - my) * ny < 0)
                    (nx, ny) = (-nx, -ny);

                for (var k = 0; k < count; k++)
                {
                    var (sx, sy) = (a.X + (b.X - a.X) * k / count, a.Y + (b.Y - a.Y) * k / count);
                    var (ex, ey) = (a.X + (b.X - a.X) * (k + 1) / count, a.Y + (b.Y - a.Y) * (k + 1) / count);
                    var (cx, cy) = ((sx + ex) / 2, (sy + ey) / 2);
                    // Each piece is the diameter of its own circle, so its ends are opposite and
                    // the two angles below differ by π.
                    var r = length / count / 2;
                    scallops.Add(new CloudScallop(cx, cy, r, Math.Atan2(sy - cy, sx - cx), Math.Atan2(ey - cy, ex - cx), cx + nx * r, cy + ny * r));
                }
            }

            return scallops;
        }
    }
}
