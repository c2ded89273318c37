using Rhino.DocObjects;
using System.Collections.Generic;

namespace Converter
{
  /// <summary>
  /// Lists the object types the Converter supports, in one static set shared by all callers.
  /// </summary>
  public static class Settings
  {
    /// <summary>
    /// These are supported by the Converter
    /// </summary>
    public static HashSet<ObjectType> implementedObjectTypes = new HashSet<ObjectType>() { ObjectType.Point, ObjectType.Curve, ObjectType.InstanceReference, ObjectType.Brep, ObjectType.Mesh, ObjectType.Hatch };
  }
}
