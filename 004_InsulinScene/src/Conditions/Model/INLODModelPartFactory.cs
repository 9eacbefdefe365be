/*
 * Chooses the model part type for a mesh part. Instanced mesh parts go through
 * INInstancedLODModelPart's getPart, and all others get a new INLODModelPart. Both receive the
 * entity id with the form number appended, e.g. "tree" and 2 give "tree2".
 */
using System;

using SyveVel.Script;
using SyveVel.Environment.Mesh;

namespace Insulin.Scene.Conditions.Model
{
    public class INLODModelPartfactory<D> 
    {
        public static INLODModelPart<D> getPart(String entityId, int form, BCPropertyScript lodScript, INEffect<D> effect, BCMeshPart meshPart)
        {
            if (meshPart is BCInstancedMeshPart)
            {
                return INInstancedLODModelPart<D>.getPart(entityId + (form), lodScript, effect, meshPart);
            }
            else
            {
                return new INLODModelPart<D>(entityId + (form), lodScript, effect, meshPart);
            }
        }
    }
}
