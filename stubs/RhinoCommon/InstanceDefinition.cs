// Stand-in for Rhino's block definition (RhinoCommon's Rhino.DocObjects.InstanceDefinition), over Rhino3dm's
// InstanceDefinitionGeometry, of which it is the subclass in Rhino.
using Rhino.Geometry;

namespace Rhino.DocObjects;

public class InstanceDefinition
{
    private readonly InstanceDefinitionGeometry instanceDefinitionGeometry;

    internal InstanceDefinition(InstanceDefinitionGeometry instanceDefinitionGeometry)
    {
        this.instanceDefinitionGeometry = instanceDefinitionGeometry;
    }

    public string Name => instanceDefinitionGeometry.Name;
    public bool IsDeleted => instanceDefinitionGeometry.IsDeleted;

    public static explicit operator InstanceDefinitionGeometry(InstanceDefinition instanceDefinition)
    {
        return instanceDefinition.instanceDefinitionGeometry;
    }
}
