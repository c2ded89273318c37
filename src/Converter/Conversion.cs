/*
 * Turns Rhino curves, breps, hatches, block instances and meshes into document geometry records,
 * each wrapped in a ConversionResult. Each overload gathers descriptor points, and all but the
 * block-instance overload reject input with too few of them by returning a null geometry with a
 * false flag. Curves need two points; breps, hatches and meshes need three. Curves, breps and
 * hatches also carry geometry-type tags built by Classify in GeometryConversion.
 */
using Chonk.DocumentGeometries;
using Rhino.Geometry;
using static Converter.Extensions;

namespace Converter;

public static partial class Conversion
{
    internal static ConversionResult DocumentGeometry(Curve curve, Guid id)
    {
        var descriptorPoints = curve.DescriptorPoints();
        // An open curve yielding a single point, for example, has no extent, so it is reported as
        // not converted.
        if (descriptorPoints.Length < 2)
        {
            return new ConversionResult(null, false);
        }

        var geometryTypes = curve.Classify().ToArray();
        return new ConversionResult(
            new DocumentGeometryCurve(
                descriptorPoints,
                id,
                geometryTypes,
                curve.IsClosed),
            true);
    }

    internal static ConversionResult DocumentGeometry(Brep brep, Guid id)
    {
        // Brep points are the control points of each face's NURBS form, followed by the control
        // points of each edge's NURBS form. Points shared by faces and edges appear once for each
        // of them.
        var descriptorPoints = brep.Faces.SelectMany(brepFace => brepFace.ToNurbsSurface().Points
                .Select(p => p.Location)).ToList();

        descriptorPoints.AddRange(brep.Edges.SelectMany(edge => edge.ToNurbsCurve().Points)
            .Select(p => p.Location));

        if (descriptorPoints.Count < 3)
        {
            return new ConversionResult(null, false);
        }

        // Edges are classified, faces are not. Each edge gets its own tag array, so the result is
        // jagged and follows the order of brep.Edges.
        var geometryTypes = brep.Edges.Select(e => e.ToNurbsCurve().Classify().ToArray()).ToArray();
        return new ConversionResult(
            new DocumentGeometryBrep(
                descriptorPoints.ToArray(),
                id,
                geometryTypes),
            true);
    }

    internal static ConversionResult DocumentGeometry(Hatch hatch, Guid id)
    {
        var allCurves = hatch.Curves();
        // The points follow the order of Curves(): points from outer boundaries first, then points
        // from inner boundaries.
        var descriptorPoints = GeometryConversion.DescriptorPoints(allCurves);
        if (descriptorPoints.Length < 3)
        {
            return new ConversionResult(null, false);
        }

        // Tags from all boundary curves are flattened into one array, so it no longer shows which
        // tag came from which boundary.
        var geometryTypes = allCurves.SelectMany(curve => curve.Classify()).ToArray();
        return new ConversionResult(
            new DocumentGeometryHatch(
                descriptorPoints,
                id,
                geometryTypes),
            true);
    }

    internal static ConversionResult DocumentGeometry(InstanceReferenceGeometry instanceReference,
        Guid id,
        string instanceDefinitionName,
        BoundingBox instanceDefinitionGeometryBoundingBox)
    {
        // No minimum point count is checked here, so a block instance is always reported as
        // converted.
        return new ConversionResult(
            new DocumentGeometryBlockInstance(
                instanceReference.DescriptorPoints(instanceDefinitionGeometryBoundingBox),
                id,
                instanceDefinitionName),
            true);
    }

    internal static ConversionResult DocumentGeometry(Mesh mesh, Guid id)
    {
        var descriptorPoints = mesh.DescriptorPoints();
        if (descriptorPoints.Length < 3)
        {
            return new ConversionResult(null, false);
        }

        return new ConversionResult(new DocumentGeometryMesh(descriptorPoints, id), true);
    }

    /// <summary>
    /// Copies the vector's X, Y and Z unchanged into a point with the same coordinates.
    /// </summary>
    public static Point3d ToRhinoPoint(this Vector3d vector)
    {
        return new Point3d(vector.X, vector.Y, vector.Z);
    }
}
