// Stand-in for Rhino's document (RhinoCommon's Rhino.RhinoDoc): a .3dm file read with Rhino3dm.
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.FileIO;

namespace Rhino;

public class RhinoDoc
{
    private RhinoDoc(File3dm file)
    {
        foreach (var instanceDefinition in file.AllInstanceDefinitions)
        {
            InstanceDefinitions.Add(new InstanceDefinition(instanceDefinition));
        }

        Objects = new ObjectTable(this, file.Objects);
    }

    public static RhinoDoc OpenHeadless(string path)
    {
        return new RhinoDoc(File3dm.Read(path));
    }

    public ObjectTable Objects { get; }

    /// <summary>
    /// The block definitions of the document
    /// </summary>
    public List<InstanceDefinition> InstanceDefinitions { get; } = new();
}
