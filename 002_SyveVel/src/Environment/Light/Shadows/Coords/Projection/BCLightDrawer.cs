/*
 * Support for drawing shadow maps. BCLightDrawer builds a square viewport that is mapSize pixels
 * on each side, placed at the origin with a depth range of 0 to 1. It passes that viewport, the
 * divider and the pixel separation to a BCViewportManager, which subclasses use to split the map
 * into regions. The drawer owns one BCDepthStoreFeeder. Callers set its currentProjection, useMap
 * and currentMap fields. When feed runs for an effect, it caches a BCLightDrawerParameters in that
 * effect's parameter list at this feeder's global position, then writes the projection and,
 * optionally, the shadow map into the effect.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util.Sort.Octree;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using SyveVel.Util.Drawing.Viewports;
using SyveVel.Effects;
using SyveVel.Common.Bounding;

namespace SyveVel.Environment.Light.Shadows.Coords.Projection
{
    /// <summary>
    /// Parameters of the ligth drawer.
    /// </summary>
    public class BCLightDrawerParameters
    {
        public EffectParameter lightProjectionParameter;
        public EffectParameter shadowMapParameter;

        /// <summary>
        /// Both effect parameters are looked up by name once, here, so each later feed call can set
        /// values directly without another name lookup.
        /// </summary>
        public BCLightDrawerParameters(BCEffect effect)
        {
            lightProjectionParameter = effect.getEffect().Parameters["lightProjection"];
            shadowMapParameter = effect.getEffect().Parameters["shadowMap"];
        }
    }

    /// <summary>
    /// Base class for shadow map drawers.
    /// </summary>
    public abstract class BCLightDrawer
    {
        protected BCViewportManager viewportManager;
        protected int mapSize;

        protected BCDepthStoreFeeder depthFeeder;

        private Viewport mainViewport;

        protected BCLightDrawer(int mapSize, BCViewportDivider viewportDivider, int separationInPixels)
        {
            this.mainViewport = new Viewport();
            this.mainViewport.Width = mapSize;
            this.mainViewport.Height = mapSize;
            this.mainViewport.X = 0;
            this.mainViewport.Y = 0;
            this.mainViewport.MinDepth = 0;
            this.mainViewport.MaxDepth = 1;

            depthFeeder = new BCDepthStoreFeeder();

            this.mapSize = mapSize;
            this.viewportManager = new BCViewportManager(viewportDivider, separationInPixels, getViewport());
        }

        protected Viewport getViewport()
        {
            return mainViewport;
        }

        public BCDepthStoreFeeder getDepthStoreFeeder()
        {
            return depthFeeder;
        }
    }

    /// <summary>
    /// Parameter feeder, when drawing the shadow maps, to draw onthe next step using them.
    /// </summary>
    public class BCDepthStoreFeeder : BCEffectFeeder
    {
        public Matrix currentProjection;
        public bool useMap;
        public Texture2D currentMap;

        public BCDepthStoreFeeder()
        {

        }

        public override void feed(BCEffect effect, BCParameterHolder caller)
        {
            // The slot at getGlobalPosition() must hold either null or a BCLightDrawerParameters;
            // any other object makes this cast throw. On the first call for an effect the slot is
            // null, so the parameters are built and stored, and later calls reuse them.
            BCLightDrawerParameters parameters = (BCLightDrawerParameters)effect.getParametersList()[getGlobalPosition()];

            if (parameters == null)
            {
                parameters = new BCLightDrawerParameters(effect);
                effect.getParametersList()[getGlobalPosition()] = parameters;
            }

            // The projection is written on every call. The map is written only when useMap is true
            // and a texture is present; otherwise the effect keeps whatever shadowMap value it
            // already had.
            parameters.lightProjectionParameter.SetValue(this.currentProjection);

            if (useMap && (currentMap != null))
            {
                parameters.shadowMapParameter.SetValue(this.currentMap);
            }
        }
    }
}
