/*
 * Visitor contract that receives a BCMeshPart through a single visit method.
 */
using System;

namespace SyveVel.Environment.Mesh.Visitors
{
    public interface BCMeshPartVisitor
    {
        void visit(BCMeshPart visited);
    }
}
