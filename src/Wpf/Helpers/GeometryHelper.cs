/*
 * Builds a UV sphere mesh for WPF 3D from spherical angles, with phi measured from the +Z axis and
 * theta around it. CreateSphereMesh lays out (pDiv+1) rings of (tDiv+1) vertices. Each vertex gets
 * a position, unit normal and texture coordinate, and neighbouring rings are stitched into two
 * triangles per cell.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace LannoDor.WPF.Helpers;

public static class GeometryHelper
{
    public static Point3D GetPosition(double theta, double phi, double radius)
    {
        var x = radius * Math.Sin(theta) * Math.Sin(phi);
        var z = radius * Math.Cos(phi);
        var y = radius * Math.Cos(theta) * Math.Sin(phi);

        return new Point3D(x, y, z);
    }

    public static Vector3D GetNormal(double theta, double phi)
    {
        // The normal is the point on the unit sphere, already of length 1.
        return (Vector3D)GetPosition(theta, phi, 1);
    }

    public static Point GetTextureCoordinate(double theta, double phi)
    {
        // Maps theta 0..2π to u 0..1 and phi 0..π to v 0..1.
        return new Point(theta / (2 * Math.PI), phi / Math.PI);
    }

    public static MeshGeometry3D CreateSphereMesh(int tDiv, int pDiv, double radius)
    {
        var tStep = 2 * Math.PI / tDiv;
        var pStep = Math.PI / pDiv;

        var mesh = new MeshGeometry3D();

        // Each ring repeats theta = 2π as its last vertex, so the seam gets u = 1 instead of
        // wrapping to 0. For example, tDiv = 4 and pDiv = 2 give 3 rings of 5, which is 15
        // vertices.
        for (var pi = 0; pi <= pDiv; pi++)
        {
            var phi = pi * pStep;
            for (var ti = 0; ti <= tDiv; ti++)
            {
                var theta = ti * tStep;

                mesh.Positions.Add(GetPosition(theta, phi, radius));
                mesh.Normals.Add(GetNormal(theta, phi));
                mesh.TextureCoordinates.Add(GetTextureCoordinate(theta, phi));
            }
        }

        // Vertex index is ring * (tDiv + 1) + column, and each cell adds 6 indices; tDiv = 4, pDiv
        // = 2 give 8 cells and 48 indices.
        for (var pi = 0; pi < pDiv; pi++)
        {
            for (var ti = 0; ti < tDiv; ti++)
            {
                var x0 = ti;
                var x1 = ti + 1;
                var y0 = pi * (tDiv + 1);
                var y1 = (pi + 1) * (tDiv + 1);

                mesh.TriangleIndices.Add(x0 + y0);
                mesh.TriangleIndices.Add(x0 + y1);
                mesh.TriangleIndices.Add(x1 + y0);
                mesh.TriangleIndices.Add(x1 + y0);
                mesh.TriangleIndices.Add(x0 + y1);
                mesh.TriangleIndices.Add(x1 + y1);
            }
        }

        // Freezing makes the mesh read-only and usable across threads.
        mesh.Freeze();
        
        return mesh;
    }
}
