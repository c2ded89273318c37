using Chonk;
using Chonk.DocumentGeometries;
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Xunit;

namespace Converter.Tests;

public class MultiConversionTests
{
    private static readonly Transform Placement = Transform.Translation(10, 0, 0);

    /// <summary>
    /// The corners of the block "Frame" (a line from the origin to (1, 2, 3)), placed by <see cref="Placement"/>
    /// </summary>
    private static readonly Point3d[] PlacedFrameCorners =
        new BoundingBox(new Point3d(10, 0, 0), new Point3d(11, 2, 3)).GetCorners();

    /// <summary>
    /// This is an open polyline of three points, so its NURBS control points are these points
    /// themselves.
    /// </summary>
    private static readonly Point3d[] Triangle = { new(0, 0, 0), new(1, 0, 0), new(1, 1, 0) };

    /// <summary>
    /// A .3dm file holding a point, a curve, a mesh, an instance of the block "Frame" and a text dot, and their ids
    /// </summary>
    private static readonly (string Path, Guid[] Ids) Document = WriteDocument();

    /// <summary>
    /// The file is written once for the whole class, and every test reads it. A fresh GUID name
    /// keeps runs from overwriting each other's file.
    /// </summary>
    private static (string Path, Guid[] Ids) WriteDocument()
    {
        var file = new File3dm();
        var frame = file.AllInstanceDefinitions.Add("Frame", "", Point3d.Origin,
            new[] { new LineCurve(Point3d.Origin, new Point3d(1, 2, 3)) });
        var ids = new[]
        {
            file.Objects.AddPoint(new Point3d(5, 5, 5)),
            file.Objects.AddCurve(new PolylineCurve(Triangle)),
            file.Objects.AddMesh(TriangleMesh()),
            file.Objects.AddInstanceObject(frame, Placement),
            file.Objects.AddTextDot("dot", Point3d.Origin)
        };
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".3dm");
        file.Write(path, 8);
        return (path, ids);
    }

    private static Mesh TriangleMesh()
    {
        var mesh = new Mesh();
        mesh.Vertices.AddVertices(Triangle);
        mesh.Faces.AddFace(0, 1, 2);
        return mesh;
    }

    private static Guid[] Sorted(IEnumerable<Guid> ids) => ids.Order().ToArray();

    [Fact]
    public void LooseGeometryGivesOneDocumentGeometryOfItsKindEach()
    {
        // The square is closed by repeating its first point, giving the five control points
        // expected at 637.
        Point3d[] square = { new(0, 0, 0), new(2, 0, 0), new(2, 2, 0), new(0, 2, 0), new(0, 0, 0) };
        var twoVertexMesh = new Mesh();
        // The mesh has only two vertices, below the minimum of three, so of the six inputs five
        // give results.
        twoVertexMesh.Vertices.AddVertices(Triangle.Take(2));

        var result = MultiConversion.GetDocumentGeometries(new GeometryBase[]
        {
            new Point(new Point3d(5, 5, 5)),
            new PolylineCurve(Triangle),
            TriangleMesh(),
            twoVertexMesh,
            Hatch.Create(Plane.WorldXY, new PolylineCurve(square), Array.Empty<Curve>(), 0, 0, 1),
            Brep.CreateFromBox(new BoundingBox(Point3d.Origin, new Point3d(1, 1, 1)))
        });

        Assert.Equal(5, result.Length);
        Assert.Equal(new[] { new Point3d(5, 5, 5) }, Assert.IsType<DocumentGeometryPoint>(result[0]).DescriptorPoints);
        var curve = Assert.IsType<DocumentGeometryCurve>(result[1]);
        Assert.Equal(Triangle, curve.DescriptorPoints);
        Assert.Equal(new[] { GeometryType.Polyline }, curve.GeometryTypes);
        Assert.Equal(Triangle, Assert.IsType<DocumentGeometryMesh>(result[2]).DescriptorPoints);
        var hatch = Assert.IsType<DocumentGeometryHatch>(result[3]);
        Assert.Equal(square, hatch.DescriptorPoints);
        Assert.Equal(new[] { GeometryType.Polyline }, hatch.GeometryTypes);
        var brep = Assert.IsType<DocumentGeometryBrep>(result[4]);
        // A unit box has 6 faces of 4 surface control points each and 12 edges of 2 curve control
        // points each.
        Assert.Equal(6 * 4 + 12 * 2, brep.DescriptorPoints.Length);
        Assert.All(brep.GeometryTypes, edge => Assert.Equal(new[] { GeometryType.Polyline }, edge));
    }

    [Fact]
    public void CurvesAreClassifiedByKindAndPolyCurvesBySegment()
    {
        // This is a half circle of radius 1 about (2,0,0), through its ends and its top.
        var arc = new Arc(new Point3d(1, 0, 0), new Point3d(2, 1, 0), new Point3d(3, 0, 0));
        var polyCurve = new PolyCurve();
        polyCurve.Append(new Line(new Point3d(0, 0, 0), new Point3d(1, 0, 0)));
        polyCurve.Append(arc);
        // A degree-3 curve through five scattered points passes none of the earlier checks, so it
        // is classified as Spline.
        var spline = NurbsCurve.Create(false, 3,
            new Point3d[] { new(0, 0, 0), new(1, 2, 0), new(3, -1, 0), new(4, 3, 0), new(6, 0, 0) });

        var result = MultiConversion.GetDocumentGeometries(new Curve[]
        {
            new PolylineCurve(Triangle),
            new ArcCurve(new Circle(2)),
            new ArcCurve(arc),
            spline,
            polyCurve
        });

        Assert.Equal(
            new[]
            {
                new[] { GeometryType.Polyline },
                new[] { GeometryType.Circle },
                new[] { GeometryType.Arc },
                new[] { GeometryType.Spline },
                new[] { GeometryType.Polyline, GeometryType.Arc }
            },
            result.Select(g => ((DocumentGeometryCurve)g).GeometryTypes));
        // The circle of radius 2 converts to a rational NURBS with nine control points.
        Assert.Equal(9, result[1].DescriptorPoints.Length);
    }

    [Fact]
    public void ExternalFileBlockInstanceHasItsDefinitionNameAndPlacedCorners()
    {
        var file = File3dm.Read(Document.Path);
        var objects = new List<RhinoObjectExternalFile>();
        foreach (var file3dmObject in file.Objects)
        {
            // This builds the objects straight from the file, with no RhinoDoc, and reads the
            // block definitions from the same file.
            objects.Add(new RhinoObjectExternalFile(file3dmObject, file3dmObject.Id, file.AllInstanceDefinitions));
        }

        var result = MultiConversion.GetDocumentGeometries(objects, file);

        var block = Assert.Single(result.OfType<DocumentGeometryBlockInstance>());
        Assert.Equal(Document.Ids[3], block.Id);
        Assert.Equal("Frame", block.InstanceDefinitionName);
        Assert.Equal(PlacedFrameCorners, block.DescriptorPoints);
    }

    [Fact]
    public void WholeDocumentGivesOneDocumentGeometryPerObject()
    {
        var result = MultiConversion.GetDocumentGeometries(RhinoDoc.OpenHeadless(Document.Path));

        // the text dot is not supported, and the block's line is not converted on its own
        Assert.Equal(Sorted(Document.Ids.Take(4)), Sorted(result.Select(g => g.Id)));
    }

    [Fact]
    public void ChosenObjectsOfADocumentGiveJustThose()
    {
        // These are the curve and the block instance.
        var chosen = new[] { Document.Ids[1], Document.Ids[3] };

        var result = MultiConversion.GetDocumentGeometries(chosen, RhinoDoc.OpenHeadless(Document.Path));

        Assert.Equal(Sorted(chosen), Sorted(result.Select(g => g.Id)));
    }

    [Fact]
    public void ObjectsGroupedByTypeGiveThoseOfTheRelevantTypes()
    {
        var doc = RhinoDoc.OpenHeadless(Document.Path);
        // Only listed objects are grouped, so the line inside the block definition is left out.
        var objectsByType = Settings.implementedObjectTypes.ToDictionary(
            type => type, type => (IList<RhinoObject>)doc.Objects.GetObjectList(type).ToList());

        var all = MultiConversion.CreateDocumentGeometries(Settings.implementedObjectTypes, objectsByType, doc);
        var withoutCurves = MultiConversion.CreateDocumentGeometries(
            Settings.implementedObjectTypes.Where(type => type != ObjectType.Curve).ToHashSet(), objectsByType, doc);

        Assert.Equal(Sorted(Document.Ids.Take(4)), Sorted(all.Select(g => g.Id)));
        Assert.DoesNotContain(Document.Ids[1], withoutCurves.Select(g => g.Id));
        // The point, the mesh and the block instance remain.
        Assert.Equal(3, withoutCurves.Length);
    }

    [Fact]
    public void StreamedObjectsAreConvertedInOrderAndUnsupportedTypesSkipped()
    {
        var doc = RhinoDoc.OpenHeadless(Document.Path);

        var result = MultiConversion.CreateDocumentGeometries(doc.Objects, doc.Objects).ToArray();

        // Results follow the file's object order, and the unsupported text dot at the end leaves
        // no gap.
        Assert.Equal(Document.Ids.Take(4), result.Select(g => g.Id));
        var block = Assert.IsType<DocumentGeometryBlockInstance>(result[3]);
        Assert.Equal("Frame", block.InstanceDefinitionName);
        Assert.Equal(PlacedFrameCorners, block.DescriptorPoints);
    }
}
