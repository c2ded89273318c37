// Stand-in for RhinoCommon's Curve.DuplicateSegments, which Rhino3dm lacks.
namespace Rhino.Geometry;

public static class CurveExtensions
{
    /// <summary>
    /// A polycurve's segments, a polyline's line segments, any other curve as its one segment
    /// </summary>
    public static Curve[] DuplicateSegments(this Curve curve)
    {
        if (curve is PolyCurve polyCurve)
        {
            return polyCurve.Explode();
        }

        if (curve.TryGetPolyline(out var polyline))
        {
            return polyline.GetSegments().Select(line => (Curve)new LineCurve(line)).ToArray();
        }

        return new[] { curve.DuplicateCurve() };
    }
}
