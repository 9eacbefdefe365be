/*
 * Draws a cube-mapped sphere around the parent node. The constructor builds the sphere and
 * attaches an effect fed with global values and the cube map. It then assigns that effect to the
 * mesh. draw recentres the sphere on the parent and renders it between pushRenderStates and
 * popRenderStates. The saved device states live in fields, so each push must be matched by a pop
 * before the next push.
 */
using System;
using System.Linq;
using SyveVel.Environment.Mesh;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util.Procedural;
using SyveVel.Common.Vertex;
using SyveVel.Effects;
using SyveVel.Util.GlobalInfo;
using SyveVel.Util;
using Microsoft.Xna.Framework;
using SyveVel.Effects.Basic;
using SyveVel.Environment.Mesh.Visitors;
using SyveVel.Common;

namespace SyveVel.Environment.Terrain
{
    public class BCSuroundingBox
    {
        private BCMesh sphere;
        private BCNode parent;
        private GraphicsDevice device;

        /// <summary>
        /// These hold the device states captured by pushRenderStates so popRenderStates can put
        /// them back unchanged.
        /// </summary>
        private CullMode currentCullMode;
        private CompareFunction currentDepthCompareFunction;
        private bool currentStencilEnable;
        private CompareFunction currentStencilCompareFunction;
        private StencilOperation currentStencilOperation;
        private int currentReferenceStencil;


        public BCSuroundingBox(GraphicsDevice device, BCNode parent,TextureCube cubeMap)
        {
            this.parent = parent;
            this.device = device;

            //create our drawable sphere from internal to external.
            sphere = ProceduralModelers.SPHERE_MODELER.createSlicedSphere(16, 4, 10, new BCVertexPosContainer());
            BCMeshGraphicUtil.resetDevice(sphere,device);

            string path = "/SyveVel/Effects/Essentials/Environment/SurroundingBox.fx";
            
            //load the efect
            BCEffect effect = new BCLocalEffect(device,path);
            BCEffectFeeder feeder = BCGlobalInfo.instance.createGlobalFeeder(effect);
            effect.addFeeder(feeder);

            // The second feeder selects the technique by this exact name and binds the cube map to
            // the effect's environment parameter.
            BCBasicFeeder feederM = new BCBasicFeeder("surroudingTechnique");
            feederM.setValue("environment", cubeMap);
            effect.addFeeder(feederM);

            //set the effect to the object
            BCEffectSetterVisitor visitor = new BCEffectSetterVisitor(effect);
            sphere.visit(visitor);
        }

        private void pushRenderStates(GraphicsDevice device, int stencilRefValue)
        {
            currentCullMode = device.RenderState.CullMode;
            // Culling is off, so the faces draw whichever side of them the camera is on.
            device.RenderState.CullMode = CullMode.None;

            currentDepthCompareFunction = device.RenderState.DepthBufferFunction;
            // The depth test always passes, so the sphere draws over whatever is already in the
            // depth buffer.
            device.RenderState.DepthBufferFunction = CompareFunction.Always;

            currentStencilEnable = device.RenderState.StencilEnable;
            device.RenderState.StencilEnable = true;

            currentStencilCompareFunction = device.RenderState.StencilFunction;
            device.RenderState.StencilFunction = CompareFunction.Always;

            currentStencilOperation = device.RenderState.StencilPass;
            // The stencil test always passes and Replace runs on pass, so each pixel the sphere
            // covers gets stencilRefValue written to the stencil buffer.
            device.RenderState.StencilPass = StencilOperation.Replace;

            currentReferenceStencil = device.RenderState.ReferenceStencil;
            device.RenderState.ReferenceStencil = stencilRefValue;
        }

        private void popRenderStates(GraphicsDevice device)
        {
            device.RenderState.CullMode = currentCullMode;
            device.RenderState.DepthBufferFunction = currentDepthCompareFunction;
            device.RenderState.StencilEnable = currentStencilEnable;
            device.RenderState.StencilFunction = currentStencilCompareFunction;
            device.RenderState.StencilPass = currentStencilOperation;
            device.RenderState.ReferenceStencil = currentReferenceStencil;
        }

        public void draw(GameTime time, int stencilRefValue)
        {
            pushRenderStates(device, stencilRefValue);
            
            // Only the parent's position is used, so the sphere follows the parent without taking
            // its rotation or scale.
            sphere.transform = Matrix.CreateTranslation(parent.getTransform().extractPosition());
            sphere.Draw(time);

            popRenderStates(device);
        }
    }
}
