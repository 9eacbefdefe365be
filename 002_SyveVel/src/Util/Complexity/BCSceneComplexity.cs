/*
 * Shows overdraw with the stencil buffer. prepareSceneComplexity is called before the scene is
 * drawn: color writes and depth testing are off, and every pixel drawn raises its stencil value by
 * one, saturating at the maximum. postProcessSceneComplexity then swaps global matrix slots 2 and
 * 1 for an orthographic projection and a look-at matrix. It draws a full-screen quad once per
 * stencil value from 0 to maxComplexity−1, so pixels with that count get a proportional shade of
 * blue, and finally restores the saved matrices.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util.GlobalInfo;
using Microsoft.Xna.Framework;
using SyveVel.Common.Vertex;
using SyveVel.Environment.Mesh;

namespace SyveVel.Util.Complexity {
  public class BCSceneComplexity {
    /// <summary>
    /// A 2×2 billboard at the origin, which exactly covers the −1..1 orthographic volume set in
    /// buildOrthMatrix.
    /// </summary>
    BCMesh cover;

    SyveVel.Environment.BCColorSet colorSet;

    /// <summary>
    /// Hold the matrices that were in slots 2 and 1 so buildProjMatrix and buildViewMatrix can put
    /// them back.
    /// </summary>
    Matrix backProj, backView;

    public BCSceneComplexity(GraphicsDevice device) {
      cover  = SyveVel.Util.Procedural.ProceduralModelers.BILLBOARD_MODELER.createStaticBillboard(new Vector3[]{ new Vector3(0.0f, 0.0f, 0.0f)}, 2, 2, new BCVertexPosNorTexContainer());
      SyveVel.Environment.Mesh.BCMeshGraphicUtil.init(cover, device);
      colorSet = new SyveVel.Environment.BCColorSet(Color.Black);
      // The dynamic effect reads colorSet, so changing baseColor before each draw recolors the
      // quad.
      cover.visit(new SyveVel.Environment.Mesh.Visitors.BCDynamicEffectVisitor(colorSet.getFunction("Shader.ColorSet"), colorSet, 0));
    }

    private void buildOrthMatrix() {
      this.backProj = BCGlobalInfo.instance.getMatrix(2);
      BCGlobalInfo.instance.setMatrix(2, Matrix.CreateOrthographicOffCenter(-1, 1, -1, 1, -1, 10));

    }

    private void buildOrthoViewMatrix() {
      this.backView = BCGlobalInfo.instance.getMatrix(1);
      BCGlobalInfo.instance.setMatrix(1, Matrix.CreateLookAt(new Vector3(0, 0, 2), new Vector3(0, 0, 0), new Vector3(0, 1, 0)));
    }

    private void buildProjMatrix() {
      BCGlobalInfo.instance.setMatrix(2, this.backProj);
    }

    private void buildViewMatrix() {
      BCGlobalInfo.instance.setMatrix(1, this.backView);
    }


    /// <summary>
    /// Needs a stencil buffer that starts cleared; the counts stay in it until
    /// postProcessSceneComplexity reads them.
    /// </summary>
    public void prepareSceneComplexity(GraphicsDevice device) {
      device.RenderState.ColorWriteChannels = ColorWriteChannels.None;
      device.RenderState.DepthBufferEnable = false;
      device.RenderState.StencilEnable = true;
      device.RenderState.StencilFunction = CompareFunction.Always;
      device.RenderState.StencilPass = StencilOperation.IncrementSaturation;
      device.RenderState.StencilFail = StencilOperation.Keep;
      device.RenderState.StencilDepthBufferFail = StencilOperation.Keep;
    }


    /// <summary>
    /// Shade i is Blue·i/max, including alpha. For example, with max 4, value 2 gives
    /// (0,0,0.5,0.5), and value 0 is drawn as transparent black. Pixels whose count reaches max or
    /// more are not drawn.
    /// </summary>
    public void postProcessSceneComplexity(int maxComplexity, GraphicsDevice device, GameTime gameTime) {
      this.buildOrthMatrix();
      this.buildOrthoViewMatrix();
      for (int i = 0; i < maxComplexity; i++) {
        Vector4 color = Color.Blue.ToVector4();        
        color *= (((float)i) / maxComplexity);
        this.drawStencilValue(device, color, i, gameTime);        
      }
      this.buildProjMatrix();
      this.buildViewMatrix();
    }

    /// <summary>
    /// Only pixels whose stencil equals value pass. Culling is turned off so the quad shows
    /// whatever its winding, and afterwards the previous cull mode comes back. Depth testing is
    /// left enabled and stencil disabled whatever their earlier state.
    /// </summary>
    public void drawStencilValue(GraphicsDevice device, Vector4 color, int value, GameTime time) {
      device.RenderState.ColorWriteChannels = ColorWriteChannels.All;
      device.RenderState.DepthBufferEnable = false;
      device.RenderState.StencilEnable = true;
      device.RenderState.StencilFunction = CompareFunction.Equal;
      device.RenderState.StencilPass = StencilOperation.Keep;
      device.RenderState.StencilFail = StencilOperation.Keep;
      device.RenderState.StencilDepthBufferFail = StencilOperation.Keep;
      device.RenderState.ReferenceStencil = value;
      this.colorSet.baseColor = new Color(color).ToVector4();
      CullMode backCullMode = device.RenderState.CullMode;
      device.RenderState.CullMode = CullMode.None;
      cover.transform = Matrix.Identity;
      cover.Draw(time);
      device.RenderState.CullMode = backCullMode;
      device.RenderState.DepthBufferEnable = true;
      device.RenderState.StencilEnable = false;
    }
  }
}
