/*
 * Converts Rhino geometry into IDocumentGeometry items through the per-type overloads of
 * Conversion.DocumentGeometry, and drops every result whose Valid flag is false. The input can be
 * loose geometry, a subset of a live RhinoDoc picked by id, objects read from an external File3dm,
 * or objects already grouped by type. Instance references need the bounding box of their block
 * definition. Each path that handles them first builds a name-to-box map from the definition's
 * member objects, then looks up each instance in it. The batch methods group output by type in a
 * fixed order, while the streaming CreateDocumentGeometries keeps input order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Chonk.DocumentGeometries;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.FileIO;
using Rhino.Geometry;
using Utils;

namespace Converter;

public static class MultiConversion
{

    /// <summary>
    /// Each item gets a fresh Guid from Guid.NewGuid, so repeated calls on the same geometry yield
    /// different ids. Only points, curves, meshes, hatches and breps are converted, and a Point is
    /// passed by its Location. Instance references and all other types are dropped. The input is
    /// walked once per type, five times in all, so it must yield the same items on each
    /// enumeration.
    /// </summary>
    public static IDocumentGeometry[] GetDocumentGeometries(IEnumerable<GeometryBase> geometries)
    {
        var pointResults = geometries
            .Where(g => g.ObjectType == ObjectType.Point)
            .Select(o => Conversion.DocumentGeometry(((Point)o).Location, Guid.NewGuid()))
            .KeepValidConversionResults().ToArray();
        var curveResults =  geometries
            .Where(g => g.ObjectType == ObjectType.Curve)
            .Select(o => Conversion.DocumentGeometry((Curve)o, Guid.NewGuid()))
            .KeepValidConversionResults().ToArray();
        var meshResults = geometries
            .Where(g => g.ObjectType == ObjectType.Mesh)
            .Select(m => Conversion.DocumentGeometry((Mesh)m, Guid.NewGuid()))
            .KeepValidConversionResults().ToArray();
        var hatchResults = geometries
            .Where(g => g.ObjectType == ObjectType.Hatch)
            .Select(h => Conversion.DocumentGeometry((Hatch)h, Guid.NewGuid()))
            .KeepValidConversionResults().ToArray();
        var brepResults = geometries
            .Where(g => g.ObjectType == ObjectType.Brep)
            .Select(b => Conversion.DocumentGeometry((Brep)b, Guid.NewGuid()))
            .KeepValidConversionResults().ToArray();
        // The five arrays go to ConcatenateArrays in this order, so results are grouped by type
        // rather than following the input order.
        return new[] { pointResults, curveResults, meshResults, hatchResults, brepResults }.ConcatenateArrays();
    }

    /// <summary>
    /// Create different document geometries out of objects of interest without macro bounding box
    /// </summary>
    public static IDocumentGeometry[] GetDocumentGeometries(ICollection<Guid> interest, RhinoDoc doc)
    {
        // Each type is fetched from the object table separately and kept only if its Id is in
        // interest. Converted objects keep their document Id instead of a new Guid.
        // interest.Contains runs once per object per type, so its cost depends on the collection
        // passed in.
        ObjectTable objectTableDoc = doc.Objects;
        IDocumentGeometry[] pointResults = objectTableDoc.GetObjectList(ObjectType.Point)
            .Where(o => interest.Contains(o.Id))
            .Select(o => Conversion.DocumentGeometry(((Point)o.Geometry).Location, o.Id))
            .KeepValidConversionResults().ToArray();
        IDocumentGeometry[] curveResults = objectTableDoc.GetObjectList(ObjectType.Curve)
            .Where(o => interest.Contains(o.Id))
            .Select(o => Conversion.DocumentGeometry((Curve)o.Geometry, o.Id))
            .KeepValidConversionResults().ToArray();
        
        // The map covers every non-deleted definition, even when no instance is of interest. An
        // instance whose definition name is absent from the map makes the indexer throw
        // KeyNotFoundException.
        Dictionary<string, BoundingBox> instanceDefinitionBoundingBoxes = CreateInstanceDefinitionBoundingBoxes(doc);
        IDocumentGeometry[] instanceResults = objectTableDoc.GetObjectsByType<InstanceObject>()
            .Where(o => interest.Contains(o.Id))
            .Select(o => Conversion.DocumentGeometry((InstanceReferenceGeometry)o.Geometry, o.Id, o.InstanceDefinition.Name, instanceDefinitionBoundingBoxes[o.InstanceDefinition.Name]))
            .KeepValidConversionResults().ToArray();
        IDocumentGeometry[] meshResults = objectTableDoc.GetObjectList(ObjectType.Mesh)
            .Where(o => interest.Contains(o.Id))
            .Select(m => Conversion.DocumentGeometry((Mesh)m.Geometry, m.Id))
            .KeepValidConversionResults().ToArray();
       
        IDocumentGeometry[] hatchResults = objectTableDoc.GetObjectList(ObjectType.Hatch)
            .Where(o => interest.Contains(o.Id))
            .Select(o => Conversion.DocumentGeometry((Hatch)o.Geometry, o.Id))
            .KeepValidConversionResults().ToArray();
        
        IDocumentGeometry[] brepResults = objectTableDoc
            .GetObjectList(ObjectType.Brep)
            .Where(o => interest.Contains(o.Id))
            .Select(o => Conversion.DocumentGeometry((Brep)o.Geometry, o.Id))
            .KeepValidConversionResults().ToArray();
        
        // Instance results sit between curves and meshes here; the loose-geometry overload has no
        // instance results at all.
        return new[] { pointResults, curveResults, instanceResults, meshResults, hatchResults, brepResults }.ConcatenateArrays();
    }

    public static IDocumentGeometry[] GetDocumentGeometries(RhinoDoc doc)
    {
        // Passes the ids of all non-null objects as interest. Because they go in as a List, each
        // Contains check in the overload above scans that list, so cost grows with the square of
        // the object count.
        return GetDocumentGeometries(
            doc.Objects.Where(o => o is not null).Select(o => o.Id).ToList(),
            doc);
    }
    /// <summary>
    /// Create different document geometries out of objects of interest without macro bounding boxes
    /// </summary>
    public static IDocumentGeometry[] GetDocumentGeometries(IEnumerable<RhinoObjectExternalFile> objectsExternalFile, File3dm externalFile)
    {
        // Objects are filtered by their geometry's ObjectType rather than fetched per type from a
        // table, and each keeps the Id stored with the external object.
        IDocumentGeometry[] pointResults = objectsExternalFile
            .Where(o => o.Geometry.ObjectType == ObjectType.Point)
            .Select(o => Conversion.DocumentGeometry(((Point)o.Geometry).Location, o.Id))
            .KeepValidConversionResults().ToArray();
        IDocumentGeometry[] curveResults = objectsExternalFile
            .Where(o => o.Geometry.ObjectType == ObjectType.Curve)
            .Select(o => Conversion.DocumentGeometry((Curve)o.Geometry, o.Id))
            .KeepValidConversionResults().ToArray();
       
        // Boxes come from the File3dm's own definitions, and instances look them up by
        // BlockDefinitionName. A name missing from the map throws KeyNotFoundException.
        Dictionary<string, BoundingBox> instanceDefinitionBoundingBoxes = CreateInstanceDefinitionBoundingBoxes(externalFile);
        IDocumentGeometry[] instanceResults = objectsExternalFile
            .Where(o => o.Geometry.ObjectType == ObjectType.InstanceReference)
            .Select(o => Conversion.DocumentGeometry((InstanceReferenceGeometry)o.Geometry, o.Id, o.BlockDefinitionName, instanceDefinitionBoundingBoxes[o.BlockDefinitionName]))
            .KeepValidConversionResults().ToArray();
       
        
        IDocumentGeometry[] meshResults = objectsExternalFile
            .Where(o => o.Geometry.ObjectType == ObjectType.Mesh)
            .Select(m => Conversion.DocumentGeometry((Mesh)m.Geometry, m.Id))
            .KeepValidConversionResults().ToArray();
        IDocumentGeometry[] hatchingResults = objectsExternalFile
            .Where(o => o.Geometry.ObjectType == ObjectType.Hatch)
            .Select(o => Conversion.DocumentGeometry((Hatch)o.Geometry, o.Id)).KeepValidConversionResults().ToArray();
        IDocumentGeometry[] brepResults = objectsExternalFile
            .Where(o => o.Geometry.ObjectType == ObjectType.Brep)
            .Select(o => Conversion.DocumentGeometry((Brep)o.Geometry, o.Id)).KeepValidConversionResults().ToArray();
        return new[] { pointResults, curveResults, instanceResults, meshResults, hatchingResults, brepResults }.ConcatenateArrays();
    }
    
    /// <summary>
    /// Create a hashmap of instance block names to bounding boxes based on an external file
    /// </summary>
    private static Dictionary<string, BoundingBox> CreateInstanceDefinitionBoundingBoxes(File3dm externalFile)
    {
        var result = new Dictionary<string, BoundingBox>();
        File3dmInstanceDefinitionTable instanceDefinitions = externalFile.AllInstanceDefinitions;
        foreach (var iDefinition in instanceDefinitions)
        {
            File3dmObjectTable file3DmObjectsTable = externalFile.Objects;
            // Member ids are resolved in the file's object table, and each member gives its
            // accurate box through GetBoundingBox(true). UnionBoundingBoxes then merges these into
            // one box for the definition.
            BoundingBox iDefinitionBoundingBox = iDefinition.GetObjectIds()
                .Select((id) => file3DmObjectsTable.FindId(id))
                .Select(o => o.Geometry.GetBoundingBox(true))
                .UnionBoundingBoxes();
            // Add throws ArgumentException if two definitions share a name.
            result.Add(iDefinition.Name, iDefinitionBoundingBox);
        }
        return result;
    }

    /// <summary>
    /// Create a hashmap of instance block names to bounding boxes based on a document
    /// </summary>
    private static Dictionary<string, BoundingBox> CreateInstanceDefinitionBoundingBoxes(RhinoDoc doc)
    {
        var result = new Dictionary<string, BoundingBox>();
        // Deleted definitions are skipped, so an instance still pointing at one has no entry in
        // the map.
        var idefinitions = doc.InstanceDefinitions.Where(definition => !definition.IsDeleted);
        foreach (var idefinition in idefinitions)
        {
            // The cast to InstanceDefinitionGeometry gives access to GetObjectIds. Members are
            // resolved through doc.Objects.FindId and their accurate boxes are unioned, as in the
            // File3dm version.
            BoundingBox definitionBoundingBox = ((InstanceDefinitionGeometry)idefinition).GetObjectIds()
                .Select((id) => doc.Objects.FindId(id))
                .Select(o => o.Geometry.GetBoundingBox(true))
                .UnionBoundingBoxes();
            // Add throws ArgumentException on a duplicate definition name.
            result.Add(idefinition.Name, definitionBoundingBox);
        }
        return result;
    }
    
    /// <summary>
    /// Lazy extension: nothing is filtered until the caller enumerates, which the batch methods
    /// force with ToArray or AddRange.
    /// </summary>
    private static IEnumerable<IDocumentGeometry> KeepValidConversionResults(this IEnumerable<ConversionResult> conversionResults) => 
        conversionResults.Where(r => r.Valid).Select(r => r.DocumentGeometry);

    private static void AddValidConversionWhenPossible(List<IDocumentGeometry> allDocumentGeometries, IList<RhinoObject> rhinoObjects, Func<RhinoObject, ConversionResult> converterFunc)
    {
        // Each parallel iteration writes only its own slot i, so no lock is needed and conversions
        // keep the order of rhinoObjects. converterFunc must therefore tolerate calls from several
        // threads at once. Filtering and AddRange run after Parallel.For returns, on the calling
        // thread.
        ConversionResult[] conversions = new ConversionResult[rhinoObjects.Count];
        Parallel.For(0, rhinoObjects.Count, i =>
        {
            conversions[i] = converterFunc(rhinoObjects[i]);
        });
        IEnumerable<IDocumentGeometry> validResults = conversions.KeepValidConversionResults();
        allDocumentGeometries.AddRange(validResults);
    }

    /// <summary>
    /// Handles objects pre-grouped by type, one type at a time in the order points, curves,
    /// instances, meshes, hatches, breps, with each type converted in parallel. relevantObjects is
    /// read only for types in relevantObjectTypes. A type in the set with no key in the dictionary
    /// makes the indexer throw.
    /// </summary>
    public static IDocumentGeometry[] CreateDocumentGeometries(HashSet<ObjectType> relevantObjectTypes, Dictionary<ObjectType, IList<RhinoObject>> relevantObjects, RhinoDoc doc)
    {
        // Built before any type check, so the map is computed even when InstanceReference is not
        // requested.
        Dictionary<string, BoundingBox> instanceDefinitionsDocument = CreateInstanceDefinitionBoundingBoxes(doc);
        var allDocumentGeometries = new List<IDocumentGeometry>();
        if (relevantObjectTypes.Contains(ObjectType.Point))
        {
            IList<RhinoObject> points = relevantObjects[ObjectType.Point];
            AddValidConversionWhenPossible(allDocumentGeometries, points,
                o => Conversion.DocumentGeometry(((Point)o.Geometry).Location, o.Id));
        }
        if (relevantObjectTypes.Contains(ObjectType.Curve))
        {
            IList<RhinoObject> curves = relevantObjects[ObjectType.Curve];
            AddValidConversionWhenPossible(allDocumentGeometries, curves,
                o => Conversion.DocumentGeometry((Curve)o.Geometry, o.Id));
        }
        if (relevantObjectTypes.Contains(ObjectType.InstanceReference))
        {
            IList<RhinoObject> instances = relevantObjects[ObjectType.InstanceReference];
            // Each object is cast to InstanceObject to read its definition name. That name keys
            // both the conversion and the box lookup, and the shared dictionary is only read by
            // the parallel calls.
            AddValidConversionWhenPossible(allDocumentGeometries, instances,
                o => Conversion.DocumentGeometry((InstanceReferenceGeometry)o.Geometry, o.Id, ((InstanceObject)o).InstanceDefinition.Name, instanceDefinitionsDocument[((InstanceObject)o).InstanceDefinition.Name]));
        }
        if (relevantObjectTypes.Contains(ObjectType.Mesh))
        {
            IList<RhinoObject> meshes = relevantObjects[ObjectType.Mesh];
            AddValidConversionWhenPossible(allDocumentGeometries, meshes,
                o => Conversion.DocumentGeometry((Mesh)o.Geometry, o.Id));
        }
        if (relevantObjectTypes.Contains(ObjectType.Hatch))
        {
            IList<RhinoObject> hatches = relevantObjects[ObjectType.Hatch];
            AddValidConversionWhenPossible(allDocumentGeometries, hatches,
                o => Conversion.DocumentGeometry((Hatch)o.Geometry, o.Id));
        }
        if (relevantObjectTypes.Contains(ObjectType.Brep))
        {
            IList<RhinoObject> breps = relevantObjects[ObjectType.Brep];
            AddValidConversionWhenPossible(allDocumentGeometries, breps,
                o => Conversion.DocumentGeometry((Brep)o.Geometry, o.Id));
        }
        return allDocumentGeometries.ToArray();
    }

    /// <summary>
    /// Iterator: no work, including building the box map from objectTableDocument.Document, happens
    /// until the first MoveNext. Each valid result is yielded as its object is reached, so output
    /// keeps input order, and enumerating twice repeats all the work.
    /// </summary>
    public static IEnumerable<IDocumentGeometry> CreateDocumentGeometries(IEnumerable<RhinoObject> rhinoObjects, ObjectTable objectTableDocument)
    {
        Dictionary<string, BoundingBox> instanceDefinitions = CreateInstanceDefinitionBoundingBoxes(objectTableDocument.Document);
        foreach (RhinoObject rhinoObject in rhinoObjects)
        {
            ConversionResult conversionResult;
            switch (rhinoObject.ObjectType)
            {
                case ObjectType.Point:
                    conversionResult = Conversion.DocumentGeometry(((Point)rhinoObject.Geometry).Location, rhinoObject.Id);
                    break;
                case ObjectType.Curve:
                    conversionResult = Conversion.DocumentGeometry((Curve)rhinoObject.Geometry, rhinoObject.Id);
                    break;
                case ObjectType.InstanceReference:
                    string definitionName = ((InstanceObject)rhinoObject).InstanceDefinition.Name;
                    conversionResult = Conversion.DocumentGeometry((InstanceReferenceGeometry)rhinoObject.Geometry, rhinoObject.Id, definitionName, instanceDefinitions[definitionName]);
                    break;
                case ObjectType.Mesh:
                    conversionResult = Conversion.DocumentGeometry((Mesh)rhinoObject.Geometry, rhinoObject.Id);
                    break;
                case ObjectType.Hatch:
                    conversionResult = Conversion.DocumentGeometry((Hatch)rhinoObject.Geometry, rhinoObject.Id);
                    break;
                case ObjectType.Brep:
                    conversionResult = Conversion.DocumentGeometry((Brep)rhinoObject.Geometry, rhinoObject.Id);
                    break;
                // Objects of any other type are skipped without producing a result.
                default:
                    continue;
            }
            // Invalid conversions are dropped silently, so the output can be shorter than the
            // input.
            if (conversionResult.Valid)
            {
                yield return conversionResult.DocumentGeometry;
            }
        }
    }
}
