/*
 * Draws a bone between two points as a sphere and a cylinder. The constructor builds both meshes
 * once and gives them one shared effect, fed with global values and a fixed color. drawBone then
 * rebuilds their transforms on each call so the pair starts at Po, points toward Pf and is scaled
 * by the distance between them.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Environment.Mesh;
using SyveVel.Util.Procedural;
using SyveVel.Common.Vertex;
using SyveVel.Effects;
using SyveVel.Effects.Basic;
using SyveVel.Util.GlobalInfo;
using SyveVel.Environment.Mesh.Visitors;

namespace SyveVel.Environment.Animation
{
    public class BCGraphicBone
    {
        private Matrix sOffset = Matrix.CreateTranslation(0, 0.125f, 0.125f);
        private Matrix cOffset = Matrix.CreateTranslation(0, 0.125f, 0.25f);

        private BCMesh cylinder;
        private BCMesh sphere;
	
        public BCGraphicBone(GraphicsDevice device, Color color){
            BCEffect basicEffect = new BCLocalEffect(device, "SyveVel/Effects/Essentials/Simple/Simple.fx");

            BCEffectFeeder txtFeeder = BCGlobalInfo.instance.createGlobalFeeder(basicEffect);
            basicEffect.addFeeder(txtFeeder);

            BCBasicFeeder colorFeeder = new BCBasicFeeder("BasicTechnique");
            colorFeeder.setValue("color", color.ToVector4());
            basicEffect.addFeeder(colorFeeder);

            // One visitor carrying one effect serves both meshes, so they share the color and the
            // BasicTechnique set through colorFeeder.
            BCEffectSetterVisitor visitor = new BCEffectSetterVisitor(basicEffect);

            sphere = ProceduralModelers.SPHERE_MODELER.createSlicedSphere(8, 3, 0.125f, new BCVertexPosNormalContainer());
            BCMeshGraphicUtil.init(sphere, device);
            sphere.visit(visitor);

            cylinder = ProceduralModelers.CYLINDER_MODELER.createCylinder(3,0.75f, 0.125f, 0,
                                                                          new BCVertexPosNormalContainer());
            BCMeshGraphicUtil.init(cylinder, device);
            cylinder.visit(visitor);
        }
        /// <summary>
        /// Equal points give a zero scale, which collapses both meshes onto Po.
        /// </summary>
        public void drawBone(Vector3 Po, Vector3 Pf, GameTime time)
        {
            //Set Direction from Po to Pf
            Vector3 N = Pf - Po;
            //Scale factor
            float scaleFactor = Math.Abs(N.Length());
            Matrix scale = Matrix.CreateScale(scaleFactor, scaleFactor, scaleFactor);
            // If Po equals Pf the length is zero, so any unit direction serves since the scale is
            // zero.
            N = scaleFactor > 0 ? Vector3.Normalize(N) : Vector3.UnitZ;

            Vector3 tmp = Math.Abs(N.Y) > 0.999f ? new Vector3(1, 0, 0) : new Vector3(0, 1, 0);
            // R is built against world up, or against X when the bone points nearly straight up
            // or down, so the cross product never vanishes.
            Vector3 R = Vector3.Normalize(Vector3.Cross(N, tmp));
            tmp = Vector3.Cross(N, R);

            //Rotation
            Matrix rotX = Matrix.CreateRotationY((float)Math.PI/2);
            // The rows R, tmp and N form an orthonormal basis, so with XNA's row vectors the
            // mesh's local +Z is sent along N. For Po (0,0,0) and Pf (0,0,2): N is (0,0,1), R is
            // (-1,0,0) and tmp is (0,-1,0).
            rotX.M11 = R.X;   rotX.M12 = R.Y;   rotX.M13 = R.Z;   rotX.M14 = 0.0f;
            rotX.M21 = tmp.X; rotX.M22 = tmp.Y; rotX.M23 = tmp.Z; rotX.M24 = 0.0f;
            rotX.M31 = N.X;   rotX.M32 = N.Y;   rotX.M33 = N.Z;   rotX.M34 = 0.0f;
            rotX.M41 = 0.0f;  rotX.M42 = 0.0f;  rotX.M43 = 0.0f;   rotX.M44 = 1.0f;

            //Translation
            Matrix trans = Matrix.CreateTranslation(Po);

            // XNA applies the leftmost factor first: the fixed offset is placed in local space,
            // then rotated, then scaled by the bone length (so the offset grows with it), then
            // moved to Po.
            sphere.transform = sOffset*rotX*scale*trans;
            cylinder.transform = cOffset*rotX*scale*trans;
            sphere.Draw(time);
            cylinder.Draw(time);
        }
    }
}
