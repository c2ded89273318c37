/*
 * Makes a point record whose one descriptor point is the point itself, passing true as the
 * result's second argument.
 */
using Chonk.DocumentGeometries;
using Rhino.Geometry;

namespace Converter;

public static partial class Conversion
{
    internal static ConversionResult DocumentGeometry(Point3d point, Guid id)
    {
        return new ConversionResult(new DocumentGeometryPoint(new[] { point }, id), true);
    }
}
