/*
 * Builds descriptor points and geometry-type tags for curves, hatches and meshes, for use by the
 * Conversion overloads. Curve classification runs its shape tests in a fixed order and returns the
 * first match. Polycurves are split into pieces, and each piece is classified on its own.
 */
using Chonk;
using Rhino.Geometry;
using Utils;

namespace Converter;

internal static partial class GeometryConversion
{
    internal static Point3d[] DescriptorPoints(IEnumerable<Curve> curves)
    {
        var allPoints = new List<Point3d>();
        foreach (var curve in curves)
        {
            allPoints.AddRange(curve.DescriptorPoints());
        }

        return allPoints.ToArray();
    }

    internal static Curve[] Curves(this Hatch hatch)
    {
        // Passing true returns the outer boundary curves; passing false returns the inner ones.
        var outerCurves = hatch.Get3dCurves(true);
        var innerCurves = hatch.Get3dCurves(false);

        return Common.ConcatenateArrays(outerCurves, innerCurves);
    }

    internal static List<GeometryType> Classify(this Curve curve)
    {
        // Order matters: a curve that passes several of these tests gets only the first matching
        // tag.
        if (curve.IsPolyline())
        {
            return Common.ListFromSingleElement(GeometryType.Polyline);
        }

        if (curve.IsCircle())
        {
            return Common.ListFromSingleElement(GeometryType.Circle);
        }

        if (curve.IsArc())
        {
            return Common.ListFromSingleElement(GeometryType.Arc);
        }

        if (curve.IsEllipse())
        {
            return Common.ListFromSingleElement(GeometryType.Ellipse);
        }

        if (curve is PolyCurve polyCurve)
        {
            // This flattens the passed polycurve itself, so the caller's curve is changed. After
            // flattening, Explode yields only leaf segments, and the result has one tag per
            // segment.
            polyCurve.RemoveNesting();
            var curves = polyCurve.Explode();
            var geometryTypes = new List<GeometryType>();
            foreach (var c in curves)
            {
                geometryTypes.Add(c.Classify()[0]);
            }

            return geometryTypes;
        }

        if (curve is NurbsCurve)
        {
            return Common.ListFromSingleElement(GeometryType.Spline);
        }

        return new List<GeometryType>
        {
            GeometryType.Other
        };
    }

    internal static Point3d[] DescriptorPoints(this Mesh mesh)
    {
        // Mesh vertices are stored as single-precision Point3f, so each one is widened to Point3d.
        return mesh.Vertices.Select(v => v.ToRhino3dmPoint()).ToArray();
    }

    private static Point3d ToRhino3dmPoint(this Point3f point)
    {
        return new Point3d(point.X, point.Y, point.Z);
    }
}
