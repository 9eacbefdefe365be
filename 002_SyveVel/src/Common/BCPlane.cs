/*
 * Keeps a plane as a normal and a point in a mesh's local space and rebuilds the world plane from
 * planeMesh.getTransform() on every getPlane call, so it follows the mesh.
 */
using SyveVel.Environment.Mesh;
using Microsoft.Xna.Framework;

namespace SyveVel.Common
{
    public class BCPlane
    {
        public BCMeshPartBase planeMesh;

        private Vector3 normal;
        private Vector3 point;

        public BCPlane(Vector3 normal, Vector3 point, BCMeshPartBase planeMesh)
        {
            this.planeMesh = planeMesh;
            this.normal = normal;
            this.point = point;
        }

        public Plane getPlane()
        {
            Vector3 m_normal = Vector3.TransformNormal(normal, planeMesh.getTransform());
            m_normal.Normalize();
            Vector3 m_point = Vector3.Transform(point, planeMesh.getTransform());
            // Setting d = -n·p puts the point on the plane; normal (0,1,0) through (0,2,0) gives d
            // = -2.
            float m_d = -Vector3.Dot(m_normal, m_point);
            return new Plane(m_normal, m_d);
        }
    }
}
