/*
 * A mesh-part visitor that writes its one stored material into each part it visits, replacing the
 * part's current material.
 */
namespace SyveVel.Environment.Mesh.Visitors
{
    public class BCMaterialVisitor : BCMeshPartVisitor
    {
        public BCMaterialBase material;

        public BCMaterialVisitor(BCMaterialBase material)
        {
            this.material = material;
        }

        public void visit(BCMeshPart visited)
        {
            visited.material = this.material;
        }
    }
}
