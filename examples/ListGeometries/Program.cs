// Prints the document geometries of a .3dm file: dotnet run --project examples/ListGeometries -- FILE.3dm
using Chonk.DocumentGeometries;
using Converter;
using Rhino;

var doc = RhinoDoc.OpenHeadless(args[0]);
foreach (var geometry in MultiConversion.GetDocumentGeometries(doc))
{
    // Points, meshes and any other kinds get no details.
    var details = geometry switch
    {
        DocumentGeometryCurve curve => string.Join(",", curve.GeometryTypes),
        DocumentGeometryHatch hatch => string.Join(",", hatch.GeometryTypes),
        DocumentGeometryBrep brep => string.Join(" ", brep.GeometryTypes.Select(edge => string.Join(",", edge))),
        DocumentGeometryBlockInstance block => block.InstanceDefinitionName,
        _ => ""
    };
    Console.WriteLine($"{geometry.GetType().Name} {geometry.Id} {geometry.DescriptorPoints.Length} {details}");
}
