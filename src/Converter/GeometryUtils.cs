/*
 * Merges bounding boxes into one enclosing box and skips invalid ones. If no valid box is given,
 * the result stays BoundingBox.Empty.
 */
using Rhino.Geometry;

namespace Converter;

internal static class GeometryUtils
{
    internal static BoundingBox UnionBoundingBoxes(this IEnumerable<BoundingBox> boundingBoxes)
    {
        var boundingBox = BoundingBox.Empty;
        foreach (var box in boundingBoxes)
        {
            if (box.IsValid)
            {
                boundingBox.Union(box);
            }
        }

        return boundingBox;
    }
}
