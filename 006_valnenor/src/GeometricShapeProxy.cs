using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace valnenor
{
    public class GeometricShapeProxy
    {
        protected unsafe aim_lib.GeometricShape* m_geometricShape;
        public unsafe aim_lib.GeometricShape* GetGeometricShape()
        {
            aim_lib.GeometricShape* ret = this.m_geometricShape;
            return ret;
        }
        /// <summary>
        /// Forwards straight to the native shape, so a derived class must have set
        /// m_geometricShape.
        /// </summary>
        public unsafe void SetShapeID(int id)
        {
            m_geometricShape -> SetShapeid(id);
        }
        protected GeometricShapeProxy()
        {
        }
    }
}
