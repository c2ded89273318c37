/*
 * Lists a curve's corner points, taken as the start point of each segment the curve splits into.
 */
using Rhino.Geometry;

namespace Converter;

internal static class Extensions
{
    internal static Point3d[] Points(this Curve curve)
    {
        var points = curve.DuplicateSegments().Select(segment => segment.PointAtStart);
        // A closed curve ends where its first segment starts, so the end point is added only for
        // open curves.
        if (curve.IsClosed)
        {
            return points.ToArray();
        }

        var pointList = points.ToList();
        pointList.Add(curve.PointAtEnd);
        return pointList.ToArray();
    }
}
