/*
 * Lists the curve kinds stored in the curve, hatch and brep records.
 */
namespace Chonk;

public enum GeometryType
{
    Polyline,
    Circle,
    Arc,
    Ellipse,
    Spline,
    Other
}
