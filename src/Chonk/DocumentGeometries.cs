/*
 * Describes document objects as records, one class per kind: every record carries the object id
 * and its descriptor points through the abstract base, whose constructor each subclass calls.
 * Curve and hatch records add a flat list of curve kinds, a curve also whether it is closed, a
 * brep one list of kinds per edge, and a block instance its definition name. Properties are
 * get-only, but arrays are kept by reference, so a caller that changes an array after construction
 * changes the record too.
 */
using Rhino.Geometry;

namespace Chonk.DocumentGeometries;

public interface IDocumentGeometry
{
    Point3d[] DescriptorPoints { get; }
    Guid Id { get; }
}

public abstract class DocumentGeometryBase : IDocumentGeometry
{
    protected DocumentGeometryBase(Point3d[] descriptorPoints, Guid id)
    {
        DescriptorPoints = descriptorPoints;
        Id = id;
    }

    public Point3d[] DescriptorPoints { get; }
    public Guid Id { get; }
}

public class DocumentGeometryPoint : DocumentGeometryBase
{
    public DocumentGeometryPoint(Point3d[] descriptorPoints, Guid id) : base(descriptorPoints, id)
    {
    }
}

public class DocumentGeometryMesh : DocumentGeometryBase
{
    public DocumentGeometryMesh(Point3d[] descriptorPoints, Guid id) : base(descriptorPoints, id)
    {
    }
}

public class DocumentGeometryCurve : DocumentGeometryBase
{
    public DocumentGeometryCurve(Point3d[] descriptorPoints, Guid id, GeometryType[] geometryTypes, bool isClosed)
        : base(descriptorPoints, id)
    {
        GeometryTypes = geometryTypes;
        IsClosed = isClosed;
    }

    public GeometryType[] GeometryTypes { get; }
    public bool IsClosed { get; }
}

public class DocumentGeometryHatch : DocumentGeometryBase
{
    public DocumentGeometryHatch(Point3d[] descriptorPoints, Guid id, GeometryType[] geometryTypes)
        : base(descriptorPoints, id)
    {
        GeometryTypes = geometryTypes;
    }

    public GeometryType[] GeometryTypes { get; }
}

public class DocumentGeometryBrep : DocumentGeometryBase
{
    /// <param name="geometryTypes">The curve kinds of each edge of the brep</param>
    public DocumentGeometryBrep(Point3d[] descriptorPoints, Guid id, GeometryType[][] geometryTypes)
        : base(descriptorPoints, id)
    {
        GeometryTypes = geometryTypes;
    }

    /// <summary>
    /// Jagged by edge: GeometryTypes[i] lists the curve kinds of edge i, so a brep with three edges
    /// holds three inner arrays.
    /// </summary>
    public GeometryType[][] GeometryTypes { get; }
}

public class DocumentGeometryBlockInstance : DocumentGeometryBase
{
    public DocumentGeometryBlockInstance(Point3d[] descriptorPoints, Guid id, string instanceDefinitionName)
        : base(descriptorPoints, id)
    {
        InstanceDefinitionName = instanceDefinitionName;
    }

    public string InstanceDefinitionName { get; }
}
