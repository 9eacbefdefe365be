/*
 * Visitor that sets every mesh part it visits to the one effect in toSet, so all those parts share
 * it.
 */
using System;
using SyveVel.Effects;

namespace SyveVel.Environment.Mesh.Visitors
{
    public class BCEffectSetterVisitor : BCMeshPartVisitor
    {
        public BCEffect toSet;
        public BCEffectSetterVisitor(BCEffect toSet)
        {
            this.toSet = toSet;
        }
        public void visit(BCMeshPart visited)
        {
            visited.effect = toSet;
        }
    }
}
