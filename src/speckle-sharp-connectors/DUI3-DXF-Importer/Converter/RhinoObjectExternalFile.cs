using Rhino.FileIO;
using Rhino.Geometry;
using System;

namespace Converter
{
    public class RhinoObjectExternalFile
    {
        public GeometryBase Geometry { get; set; }
        public Guid Id { get; set; }
        public string BlockDefinitionName { get; set; }

        /// <summary>
        /// Imports the file from rhino
        /// 
        /// The blockdefinition is seperate from the geometry since it is not in the file3dmobject
        /// </summary>
        /// <param name="rhinoObject"></param>
        /// <param name="id"></param>
        /// <param name="instanceDefinitionTable">The block definitions of the file</param>
        public RhinoObjectExternalFile(File3dmObject rhinoObject, Guid id, File3dmInstanceDefinitionTable instanceDefinitionTable)
        {
            Geometry = rhinoObject.Geometry;
            Id = id;
            // BlockDefinitionName is set only for instance references and stays null for all other
            // geometry.
            if (Geometry.ObjectType == Rhino.DocObjects.ObjectType.InstanceReference)
            {
                // The geometry carries only the definition id, so the name has to be looked up in
                // the file's definition table.
                var referenceId = ((InstanceReferenceGeometry)Geometry).ParentIdefId;
                var reference = instanceDefinitionTable.FindId(referenceId);
                BlockDefinitionName = reference.Name;
            }
        }
    }
}
