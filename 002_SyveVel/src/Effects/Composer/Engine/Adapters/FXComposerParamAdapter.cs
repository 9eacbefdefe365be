using System;
using System.Collections.Generic;
using System.Linq;
using SyveVel.Util.GlobalInfo;

namespace SyveVel.Effects.Composer.Engine.Adapters
{
    /**
     * Adapts so the parameters will be recognised in the fxcomposer. This param adapter will add special initializers for the uniforms
     * that will be recognised in the FXComposer. It uses in some parameters (e.g. world matrix) the special uiwidgets for applications.
     * 
     * These is also the fourth one which is the one that has to be taken from the mesh the modelview one.<br>
     * <b>You have to set them:</b> View, Projection and Fourth. No need to set the world parameter.
     */
    public class FXComposerParamAdapter : BCParamAdapter
    {
        // uniform original_values: World : WORLD < string UIWidget="None"; >
        private String[] definitions = new String[] {
            ": World < string UIWidget=\"None\"; >",
            ": View < string UIWidget=\"None\"; >",
            ": Projection < string UIWidget=\"None\"; >",
            ": WorldViewProjection < string UIWidget=\"None\"; >",
            ": ViewProjection < string UIWidget=\"None\"; >",
            ": ViewInverse < string UIWidget=\"None\"; >",
            ": World < string UIWidget=\"None\"; >"
        };

        /// <summary>
        /// Adds a float4x4 uniform with an FX Composer semantic; the index selects both the global
        /// name and its definition.
        /// </summary>
        public void addParam(LinkedList<BCInstruction> insts, int globalinfoIndex)
        {
            // AddFirst puts each uniform at the head, so several calls leave them in reverse order
            // of the calls.
            insts.AddFirst(new BCInstruction("uniform extern float4x4 "+BCGlobalInfo.instance.names[globalinfoIndex]+definitions[globalinfoIndex]+";"));
        }
    }
}
