// Stand-in for Rhino's object table (RhinoCommon's Rhino.DocObjects.Tables.ObjectTable).
using System.Collections;
using Rhino.FileIO;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables;

public class ObjectTable : IEnumerable<RhinoObject>
{
    private readonly Dictionary<Guid, RhinoObject> allObjects = new();

    /// <summary>
    /// The objects that are listed: those that do not belong to a block definition
    /// </summary>
    private readonly List<RhinoObject> listedObjects = new();

    internal ObjectTable(RhinoDoc document, File3dmObjectTable file3dmObjects)
    {
        Document = document;
        // File3dmObjectTable answers null through its indexer: enumerate it with foreach
        foreach (var file3dmObject in file3dmObjects)
        {
            var rhinoObject = file3dmObject.Geometry is InstanceReferenceGeometry instanceReference
                ? new InstanceObject(file3dmObject, document.InstanceDefinitions
                    .First(d => ((InstanceDefinitionGeometry)d).Id == instanceReference.ParentIdefId))
                : new RhinoObject(file3dmObject);
            allObjects.Add(rhinoObject.Id, rhinoObject);
            if (file3dmObject.Attributes.Mode != ObjectMode.InstanceDefinitionObject)
            {
                listedObjects.Add(rhinoObject);
            }
        }
    }

    public RhinoDoc Document { get; }

    public RhinoObject? FindId(Guid id)
    {
        return allObjects.GetValueOrDefault(id);
    }

    public IEnumerable<RhinoObject> GetObjectList(ObjectType objectType)
    {
        // Matches the object type exactly, so a filter combining flags such as Curve | Brep lists
        // nothing here, unlike RhinoCommon, where objects of any flagged type are returned.
        return listedObjects.Where(o => o.ObjectType == objectType);
    }

    public IEnumerable<T> GetObjectsByType<T>() where T : RhinoObject
    {
        return listedObjects.OfType<T>();
    }

    public IEnumerator<RhinoObject> GetEnumerator()
    {
        return listedObjects.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
