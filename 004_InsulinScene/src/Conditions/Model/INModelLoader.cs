/*
 * INModelLoader has no members; the factory maps the exact name "InstanceManager" to a new
 * instance manager visitor and throws for any other name.
 */
using System;
using SyveVel.Script;
using SyveVel.Environment.Mesh;
using SyveVel.Environment.Mesh.Visitors;
using Insulin.Scene.Conditions.EffectBuilding;
using SyveVel.Common;
using SyveVel.Effects;
using SyveVel.Environment.Texture;
using SyveVel.Util.FileSystem;

namespace Insulin.Scene.Conditions.Model
{
    public class INModelLoader
    {
    }

    public class INDrawVisitorsFactory<D>
    {
        public static BCMeshPartVisitor getDrawVisitor(string name, BCPropertyScript script)
        {
            if (name.Equals("InstanceManager"))
            {
                return new BCInstanceManagerVisitor();
            }
            // The message includes the unknown name.
            throw new Exception("INDrawVisitorsFactory > getDrawVisitor() > unknown visitor: " + name);
        }
    }
}
