using Autodesk.Revit.DB;

namespace ObroLix.Tests.ObjExport
{
    /// <summary>
    /// Emits faces and meshes for OBJ export.
    /// </summary>
    internal interface IFaceEmitter
    {
        /// <summary>
        /// Emits a face.
        /// </summary>
        int EmitFace(Face face, Color color, int shininess, int transparency);

        /// <summary>
        /// Emits a mesh.
        /// </summary>
        int EmitMesh(Mesh mesh);

        /// <summary>
        /// Face count.
        /// </summary>
        int GetFaceCount();

        /// <summary>
        /// Triangle count.
        /// </summary>
        int GetTriangleCount();

        /// <summary>
        /// Vertex count.
        /// </summary>
        int GetVertexCount();
    }
}
