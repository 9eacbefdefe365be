using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Common;
using SyveVel.Environment.Light;
using SyveVel.Util.Sort.Octree;
using SyveVel.Common.Bounding.Sphere;
using Insulin.Scene.Conditions.ConcreteConditions.PointLight;
using Insulin.Scene.Object;
using SyveVel.Util;

namespace Insulin.Scene.Conditions.ConcreteConditions.PointLight
{
    /// <summary>
    /// A description of how a point light impacts the scene.
    /// </summary>
    public class INPointLight<D>
    {
        /// <summary>
        /// The name of this light.
        /// </summary>
        private string name;

        /// <summary>
        /// The owner of this light.
        /// </summary>
        private INPointLightCondition<D> owner;

        /// <summary>
        /// The data behind this light.
        /// </summary>
        private BCBasicLight lightData;

        /// <summary>
        /// The matrix of projection of the light.
        /// </summary>
        private Matrix lightProjection;

        /// <summary>
        /// The light bounding.
        /// </summary>
        private BCSphereBounding lightBounding;

        /// <summary>
        /// The light frustum.
        /// </summary>
        private Plane[] lightFrustum = new Plane[6];

        /// <summary>
        /// The intersection with the scene.
        /// </summary>
        public BCPooledLinkedList<BCOctree<INSceneNode<D>>> intersectingNodes = new BCPooledLinkedList<BCOctree<INSceneNode<D>>>();

        /// <summary>
        /// If true, the shadow map cache was updated once.
        /// </summary>
        private bool shadowMapCacheUpdatedOnce;

        /// <summary>
        /// True if the shadow map should be updated.
        /// </summary>
        private bool shadowMapCacheUpdate;

        /// <summary>
        /// True if cache is being used.
        /// </summary>
        private bool useShadowMapCache;

        /// <summary>
        /// The size of the cache.
        /// </summary>
        private int shadowMapCacheMapSize;

        /// <summary>
        /// The directory where cache file is stored.
        /// </summary>
        private string shadowMapCacheDirectory;

        /// <summary>
        /// The shadow map.
        /// </summary>
        private Texture2D shadowMapCache;

        /// <summary>
        /// The bytes of color per pixel.
        /// </summary>
        private int bytesPerPixel;

        /// <summary>
        /// The last distance to the eye.
        /// </summary>
        private float lastDistanceSQToEye;

        /// <summary>
        /// The last shadow map coordinates.
        /// </summary>
        private long lastShadowMapUpdate = -1;
        /// <summary>
        /// Holds the coordinates from the last drawOnShadowMap that drew into the map. They are
        /// valid only while lastShadowMapUpdate equals the current draw number.
        /// </summary>
        private Vector4 lastShadowMapCoords;

        /// <summary>
        /// A buffer for texture handling.
        /// </summary>
        private static byte[] textureBuffer;

        /// <summary>
        /// Initialization constructor.
        /// </summary>
        public INPointLight(string name, INPointLightCondition<D> owner, INScene<D> scene, BCBasicLight lightData, Matrix lightProjection, int bytesPerPixel,
            bool useShadowMapCache, int shadowMapCacheMapSize, string shadowMapCacheDirectory, int[] logicIntersectingNodes)
        {
            this.name = name;
            this.owner = owner;
            this.lightData = lightData;
            this.lightProjection = lightProjection;
            // The bounding sphere is centred on the light data and sized by its range, so it moves
            // with the light only if BCSphereBounding reads the light data rather than keeping its
            // own copy.
            this.lightBounding = new BCSphereBounding(lightData, lightData.range);
            this.bytesPerPixel = bytesPerPixel;

            // The frustum must be filled before getVisible reads it. Nodes are collected only down
            // to treeDepth minus sceneDrawDepth, so the light works on coarser octree cells than
            // the leaves.
            BCMathUtil.calculateFrustum(lightProjection, lightFrustum);
            scene.octree.getVisible(ref intersectingNodes, ref lightFrustum, true, scene.octree.treeDepth - scene.sceneDrawDepth);
            List<BCOctree<INSceneNode<D>>> list = scene.octree.getLeafs();
            // logicIntersectingNodes holds indices into the leaf list. Each index must be valid
            // for the current octree, or the lookup throws.
            for (int i = 0; i < logicIntersectingNodes.Length; ++i)
            {
                list[logicIntersectingNodes[i]].getData().addPointLight(this);
            }
            // Starts out pending so that the first updateShadowMapCache builds or loads the cache.
            this.shadowMapCacheUpdate = true;
            this.shadowMapCacheDirectory = shadowMapCacheDirectory;
            this.useShadowMapCache = useShadowMapCache;
            this.shadowMapCacheMapSize = shadowMapCacheMapSize;
        }

        /// <summary>
        /// Retrieves the name of this light.
        /// </summary>
        public string getName()
        {
            return name;
        }

        /// <summary>
        /// Retrieves the light data.
        /// </summary>
        public BCBasicLight getLightData()
        {
            return lightData;
        }

        /// <summary>
        /// Retrieves the light frustum.
        /// </summary>
        public Plane[] getLightFrustum()
        {
            return lightFrustum;
        }

        /// <summary>
        /// Retrieves the projection matrix.
        /// </summary>
        public Matrix getLightProjection()
        {
            return lightProjection;
        }

        /// <summary>
        /// Retrieves the light bounding.
        /// </summary>
        public BCSphereBounding getBounding()
        {
            return lightBounding;
        }

        /// <summary>
        /// Sets the last distance to the eye.
        /// </summary>
        public void setLastDistanceSQToEye(float lastDistanceSQToEye)
        {
            this.lastDistanceSQToEye = lastDistanceSQToEye;
        }

        /// <summary>
        /// Retrieves the last distance to the eye.
        /// </summary>
        public float getLastDistanceSQToEye()
        {
            return lastDistanceSQToEye;
        }

        /// <summary>
        /// Sets the shadow map cache for update.
        /// </summary>
        public void setUpdateShadowMapCache()
        {
            shadowMapCacheUpdate = true;
        }

        /// <summary>
        /// Retrieves the shadow map coordinates.
        /// </summary>
        public Vector4 getShadowMapCoords()
        {
            // Stale coordinates from an earlier frame are never returned. When the light was not
            // drawn this frame, the empty light coordinates are returned instead.
            if (lastShadowMapUpdate == INEngine.instance.currentDraw)
            {
                return lastShadowMapCoords;
            }
            
            return owner.lightDrawerPoint.getEmptyLightTexCoords();
        }

        /// <summary>
        /// Rebuilds the shadow map cache when an update is pending and
        /// caching is enabled. On the first update a stored cache is
        /// loaded from content if it exists.
        /// </summary>
        public bool updateShadowMapCache(GameTime gameTime, int shadowPass)
        {
            // Locks the light so that two callers cannot rebuild the same cache at once.
            // textureBuffer is static, though, and is not covered by this lock.
            lock (this)
            {
                // Does nothing unless a rebuild was requested and caching is enabled. The method
                // returns true on every path.
                if (shadowMapCacheUpdate && useShadowMapCache)
                {
                    //------------------------------------------------------------
                    // Handles caching.
                    //------------------------------------------------------------
                    if (!shadowMapCacheUpdatedOnce)
                    {
                        // Set before loading, so the stored cache is tried only once. A later
                        // rebuild always renders the map again.
                        shadowMapCacheUpdatedOnce = true;
                        if (INEngine.instance.contentManager.Exists<Texture2D>(shadowMapCacheDirectory + name))
                        {
                            shadowMapCache = (Texture2D)INEngine.instance.contentManager.Load<Texture2D>(shadowMapCacheDirectory + name);
                            // The pending flag is left set here, so the next call renders the map
                            // anyway.
                            return true;
                        }
                    }

                    if(owner.shadow.shadowMap == null)
                    {
                        owner.shadow.initShadowMap(INEngine.instance.device);
                    }

                    shadowMapCacheUpdate = false;
                    if (textureBuffer == null)
                    {
                        // Sized from the first light's shadow map, then shared by every light
                        // because the field is static.
                        textureBuffer = new byte[owner.shadow.shadowMap.Width * owner.shadow.shadowMap.Height * bytesPerPixel];
                    }

                    // Creates new render target.
                    RenderTarget2D target = new RenderTarget2D(INEngine.instance.device, shadowMapCacheMapSize, shadowMapCacheMapSize,
                        1, owner.shadow.shadowMap.Format);
                    // The depth buffer must match the render target size. A target larger than the
                    // device's own depth buffer cannot use that buffer.
                    DepthStencilBuffer depthStencil = new DepthStencilBuffer(INEngine.instance.device, shadowMapCacheMapSize,
                        shadowMapCacheMapSize, INEngine.instance.device.DepthStencilBuffer.Format);

                    // Saves old render target and sets the new one.
                    RenderTarget oldTarget = INEngine.instance.device.GetRenderTarget(0);
                    // The previous target and depth buffer are saved here and restored after
                    // drawing, so the caller's rendering continues unchanged.
                    DepthStencilBuffer oldDepthStencil = INEngine.instance.device.DepthStencilBuffer;
                    INEngine.instance.device.SetRenderTarget(0, target);
                    INEngine.instance.device.DepthStencilBuffer = depthStencil;
                    INEngine.instance.device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

                    //------------------------------------------------------------
                    // Prepares for drawing.
                    //------------------------------------------------------------
                    owner.lightDrawerPoint.reset();
                    owner.lightDrawerPoint.setCompleteViewport(INEngine.instance.device, lightProjection);
                    // Passing null as the depth store map makes this pass render the map itself
                    // instead of reusing a cached one.
                    owner.lightDrawerPoint.setMapForDepthStore(null, INEngine.instance.device);

                    //------------------------------------------------------------
                    // Draws the shadow map.
                    //------------------------------------------------------------
                    for (LinkedListNode<BCOctree<INSceneNode<D>>> node = intersectingNodes.First();
                         node != null; node = node.Next)
                    {
                        // Only static parts are baked into the cache. Dynamic parts are drawn
                        // every frame in drawOnShadowMap.
                        List<INScenePart<D>> parts = node.Value.getData().getStaticVisualParts();
                        for (int i = 0; i < parts.Count; ++i)
                        {
                            parts[i].registerForShadowDraw(owner, gameTime, shadowPass);
                            parts[i].slowerShadowMapDraw(this.owner, gameTime, shadowPass);
                        }
                    }
                    // Registered parts are drawn only when the effects are flushed. The flush must
                    // therefore happen before the render target is restored.
                    owner.flushEffects(gameTime);

                    //------------------------------------------------------------
                    // Restores the render target and keeps the shadow map.
                    //------------------------------------------------------------
                    INEngine.instance.device.SetRenderTarget(0, (RenderTarget2D)oldTarget);
                    INEngine.instance.device.DepthStencilBuffer = oldDepthStencil;

                    // The texture is taken before the target is disposed. This assumes GetTexture
                    // keeps the texture alive after its target is disposed.
                    shadowMapCache = target.GetTexture();
                    target.Dispose();
                    depthStencil.Dispose();
                }
            }
            
            return true;
        }

        /// <summary>
        /// Renders the shadow map.
        /// </summary>
        public void drawOnShadowMap(GameTime gameTime, int shadowPass)
        {
            bool completeOrEmpty;
            // completeOrEmpty reports whether anything should be drawn for this light in this
            // pass. When it is false, no parts are drawn and lastShadowMapUpdate is not moved.
            owner.lightDrawerPoint.setShadowProjection(INEngine.instance.device, lightProjection, out completeOrEmpty, out lastShadowMapCoords);

            if (useShadowMapCache)
            {
                // With caching, the cached static depth is supplied as the starting map, so only
                // dynamic parts are drawn on top of it.
                owner.lightDrawerPoint.setMapForDepthStore(shadowMapCache, INEngine.instance.device);
            }
            else
            {
                owner.lightDrawerPoint.setMapForDepthStore(null, INEngine.instance.device);
            }

            if (completeOrEmpty)
            {
                // Marks this frame so that getShadowMapCoords returns the coordinates just
                // computed.
                lastShadowMapUpdate = INEngine.instance.currentDraw;
                for (LinkedListNode<BCOctree<INSceneNode<D>>> node = intersectingNodes.First();
                     node != null; node = node.Next)
                {
                    List<INScenePart<D>> list = node.Value.getData().getStaticVisualParts();

                    if (!useShadowMapCache)
                    {
                        for (int i = 0; i < list.Count; ++i)
                        {
                            list[i].registerForShadowDraw(owner, gameTime, shadowPass);
                            list[i].slowerShadowMapDraw(owner, gameTime, shadowPass);
                        }
                    }

                    for (LinkedListNode<INScenePart<D>> part = node.Value.getData().getDynamicVisualParts().First();
                         part != null; part = part.Next)
                    {
                        part.Value.registerForShadowDraw(owner, gameTime, shadowPass);
                        part.Value.slowerShadowMapDraw(owner, gameTime, shadowPass);
                    }
                }
                owner.flushEffects(gameTime);
            }
        }
    }
}
