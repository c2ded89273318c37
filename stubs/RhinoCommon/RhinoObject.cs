// Stand-in for Rhino's document objects (RhinoCommon's Rhino.DocObjects.RhinoObject and InstanceObject).
using Rhino.FileIO;
using Rhino.Geometry;

namespace Rhino.DocObjects;

/// <summary>
/// Non-block objects stay plain RhinoObjects here; RhinoCommon uses subclasses like CurveObject.
/// </summary>
public class RhinoObject
{
    internal RhinoObject(File3dmObject file3dmObject)
    {
        Id = file3dmObject.Id;
        Geometry = file3dmObject.Geometry;
    }

    public Guid Id { get; }
    public GeometryBase Geometry { get; }
    public ObjectType ObjectType => Geometry.ObjectType;
}

/// <summary>
/// A block instance
/// </summary>
public class InstanceObject : RhinoObject
{
    internal InstanceObject(File3dmObject file3dmObject, InstanceDefinition instanceDefinition) : base(file3dmObject)
    {
        InstanceDefinition = instanceDefinition;
    }

    public InstanceDefinition InstanceDefinition { get; }
}
