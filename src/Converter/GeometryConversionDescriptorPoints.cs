/*
 * Derives descriptor points: a curve gives its NURBS control point locations, a block instance its
 * definition's eight bounding-box corners moved by the instance transform.
 */
using Rhino.Geometry;

namespace Converter;

internal static partial class GeometryConversion
{
    internal static Point3d[] DescriptorPoints(this Curve curve)
    {
        return curve.ToNurbsCurve().Points.Select(p => p.Location).ToArray();
    }

    internal static Point3d[] DescriptorPoints(this InstanceReferenceGeometry instanceReference,
        BoundingBox instanceDefinitionBoundingBox)
    {
        return instanceDefinitionBoundingBox.GetCorners().Select(corner => instanceReference.Xform * corner).ToArray();
    }
}
