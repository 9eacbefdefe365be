/*
 * Builds and runs a three-dimensional grid maze. The constructor lays out one MazeNode per cell
 * and links neighbouring cells into a graph, then passes that graph to MazeGenerator. It then
 * merges every cell's cap and connection mesh pieces into one vertex and index buffer, drawn with
 * an effect composed from a colour set, a light and an environment map. During play it holds the
 * blobs and items in the maze, updates items and homing powerups each frame, and answers Dijkstra
 * route searches over the maze graph. A search runs either at once under a lock or is queued and
 * drained in batches by update, with each result reported back through its SearchListener.
 */
using System;
using System.Collections.Generic;
using SyveVel.Environment.Camera;
using SyveVel.Util;
using SyveVel.Util.Sort.Graph;
using SyveVel.Common;
using SyveVel.Environment.Mesh.Visitors;
using SyveVel.Util.FileSystem;
using SyveVel.Environment.Mesh;
using SyveVel.Common.Index;
using SyveVel.Common.Vertex;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SyveVel.Common.Bounding.Sphere;
using SyveVel.Effects;
using SyveVel.Environment;
using SyveVel.Effects.Composer;
using SyveVel.Environment.Light;
using SyveVel.Environment.Texture.Feeder;
using Starter.Match.Blob;
using Starter.Match.Items;
using Starter.Match.Items.Powerups;
using SyveVel.Util.GlobalInfo;
using Starter.Match.Items.Homing;
using SyveVel.Util.Sort.Graph.SearchStrategies;


namespace Starter.Match.Maze
{
    public class LogicMaze
    {
        /// <summary>
        /// Distance in world units between the centres of neighbouring cells on each axis.
        /// </summary>
        private const float SIDE_SIZE = 10f;
        public static Vector3 LIGHT_DIRECTION = new Vector3(-0.5f, -0.5f, -0.5f);
        private static Random random = new Random();
        /// <summary>
        /// Cap on queued searches processed per update call; any that remain stay queued for later
        /// calls.
        /// </summary>
        private const int MAX_SEARCHES_PER_UPDATE = 20;
        /// <summary>
        /// Chance, from 0 to 1, that a non-corner cell gets an item when powerups are enabled.
        /// </summary>
        private const float ITEM_PROBABILITY = 0.25f;
        /// <summary>
        /// Passed as the cool-down to every Item created in the constructor.
        /// </summary>
        private const float ITEM_COOL_DOWN = 5.0f;

        public BCGraph<MazeNode, float> mazeGraph;
        /// <summary>
        /// Cells indexed [x][y][z]; each entry is the graph's own node for that grid position, so
        /// grid coordinates lead straight to graph ids and edges.
        /// </summary>
        public BCGraphNode<MazeNode, float>[][][] nodeMaze;

        public Vector3 center;
        private int xSize;
        private int ySize;
        private int zSize;

        /// <summary>
        /// Two separate Dijkstra strategies, so a queued search run from update and an immediate
        /// search never share one working state; both are sized to the graph's node capacity.
        /// </summary>
        private BCDijkstraStrategy<float> immediateDijkstraSearch;
        private BCDijkstraStrategy<float> deferredDijkstraSearch;
        /// <summary>
        /// FIFO queue of pending searches, filled by performDeferredSearch and drained from the
        /// front by update.
        /// </summary>
        private BCPooledLinkedList<SearchData> deferredSearches = new BCPooledLinkedList<SearchData>();

        private BCParameterHolder feederHolder;
        private BCEffect effect;
        private VertexDeclaration declaration;
        private VertexBuffer vertexBuffer;
        /// <summary>
        /// Stride passed to SetSource when the merged vertex buffer is bound in draw.
        /// </summary>
        private int vertexSizeInBytes;
        private IndexBuffer indexBuffer;
        private int vertexCount;
        /// <summary>
        /// Triangle count: the index count divided by three, since the buffer is drawn as a
        /// triangle list.
        /// </summary>
        private int faceCount;
        /// <summary>
        /// Sphere around all cell centres, used to size the camera distance and the far plane.
        /// </summary>
        public BCSphereBounding bounding;

        private TextureCube environment;

        /// <summary>
        /// Pooled lists read through popBlobsIterator and popItemsIterator; blobs arrive through
        /// addBlob, while items are created only in the constructor.
        /// </summary>
        BCPooledLinkedList<LogicBlob> blobs = new BCPooledLinkedList<LogicBlob>();
        BCPooledLinkedList<Item> items = new BCPooledLinkedList<Item>();
        public HomingPowerupManager homingPowerupManager = new HomingPowerupManager();

        /// <summary>
        /// Order matters: nodes must exist before edges, edges before generateMaze, and the maze
        /// before initMeshes, which receives the generated graph. Mesh sizes are counted in one
        /// pass so the containers can be allocated before a second pass fills them. The corner edge
        /// calls index xSize - 2, so xSize must be at least 2.
        /// </summary>
        public LogicMaze(int xSize, int ySize, int zSize, TextureCube environment, bool usePowerups, GraphicsDevice device)
        {
            this.xSize = xSize;
            this.ySize = ySize;
            this.zSize = zSize;
            this.environment = environment;

            // Graph capacity is one node per cell; for example, 3x3x3 gives 27.
            mazeGraph = new BCGraph<MazeNode, float>(xSize * ySize * zSize);

            immediateDijkstraSearch = new BCDijkstraStrategy<float>(mazeGraph.getMaxSize());
            deferredDijkstraSearch = new BCDijkstraStrategy<float>(mazeGraph.getMaxSize());

            // generate nodes for metagraph
            nodeMaze = new BCGraphNode<MazeNode, float>[xSize][][];
            // Position of the lowest cell, chosen so the grid is centred on the origin: for xSize
            // 3 the x offset is -(3 - 1) * 10 * 0.5 = -10, giving cells at -10, 0 and 10.
            Vector3 start = new Vector3(-(xSize - 1) * SIDE_SIZE * 0.5f, -(ySize - 1) * SIDE_SIZE * 0.5f, -(zSize - 1) * SIDE_SIZE * 0.5f);
            for (int x = 0; x < xSize; x++)
            {
                nodeMaze[x] = new BCGraphNode<MazeNode, float>[ySize][];
                for (int y = 0; y < ySize; y++)
                {
                    nodeMaze[x][y] = new BCGraphNode<MazeNode, float>[zSize];
                    for (int z = 0; z < zSize; z++)
                    {
                        MazeNode node = new MazeNode(start + new Vector3(x * SIDE_SIZE, y * SIDE_SIZE, z * SIDE_SIZE), x, y, z);
                        // The graph assigns the id, and nodeMaze keeps the graph's own node for it
                        // so edges can later be set through grid coordinates.
                        int id = mazeGraph.addNode(node);
                        nodeMaze[x][y][z] = mazeGraph.getNode(id);
                    }
                }
            }

            // Generate corner edges to build a center connected maze
            generateEdgeUnrestricted(0, 0, 0, 1, 0, 0);
            generateEdgeUnrestricted(xSize - 1, 0, 0, xSize - 2, 0, 0);
            generateEdgeUnrestricted(0, ySize - 1, 0, 1, ySize - 1, 0);
            generateEdgeUnrestricted(xSize - 1, ySize - 1, 0, xSize - 2, ySize - 1, 0);
            generateEdgeUnrestricted(0, 0, zSize - 1, 1, 0, zSize - 1);
            generateEdgeUnrestricted(xSize - 1, 0, zSize - 1, xSize - 2, 0, zSize - 1);
            generateEdgeUnrestricted(0, ySize - 1, zSize - 1, 1, ySize - 1, zSize - 1);
            generateEdgeUnrestricted(xSize - 1, ySize - 1, zSize - 1, xSize - 2, ySize - 1, zSize - 1);

            // generate edges for graph
            for (int x = 0; x < xSize; x++)
            {
                for (int y = 0; y < ySize; y++)
                {
                    for (int z = 0; z < zSize; z++)
                    {
                        // Every cell requests an edge to each in-range neighbour, so each
                        // neighbouring pair is requested from both sides. generateEdge drops any
                        // edge touching one of the eight corners, so the single x-axis link made
                        // for each corner above remains that corner's only edge here.
                        if (x + 1 < xSize)
                        {
                            generateEdge(x, y, z, x + 1, y, z);
                        }
                        if (x - 1 > -1)
                        {
                            generateEdge(x, y, z, x - 1, y, z);
                        }

                        if (y + 1 < ySize)
                        {
                            generateEdge(x, y, z, x, y + 1, z);
                        }
                        if (y - 1 > -1)
                        {
                            generateEdge(x, y, z, x, y - 1, z);
                        }

                        if (z + 1 < zSize)
                        {
                            generateEdge(x, y, z, x, y, z + 1);
                        }
                        if (z - 1 > -1)
                        {
                            generateEdge(x, y, z, x, y, z - 1);
                        }
                    }
                }
            }

            // generate maze
            MazeGenerator<MazeNode, float>.generateMaze(mazeGraph, 0);

            // Load all cap and connectionparts
            Dictionary<string, SyveVel.Environment.Mesh.BCMeshPart> parts = new Dictionary<string, SyveVel.Environment.Mesh.BCMeshPart>();
            // One device-setter visitor is applied to both meshes before their parts are
            // collected.
            BCDeviceSetterVisitor setter = new BCDeviceSetterVisitor(device);
            BCMesh mesh = BCFileSystem.instance.Load<BCMesh>("Content/gameAssets/caps");
            mesh.visit(setter);
            for (int i = 0; i < mesh.getPartCount(); i++)
            {
                // Parts from both meshes share one table keyed by their "name" property;
                // Dictionary.Add throws if two parts share a name.
                parts.Add(mesh.getPart(i).getProperty("name"), mesh.getPart(i));
            }
            BCMesh mesh2 = BCFileSystem.instance.Load<BCMesh>("Content/gameAssets/connections");
            mesh2.visit(setter);
            for (int i = 0; i < mesh2.getPartCount(); i++)
            {
                parts.Add(mesh2.getPart(i).getProperty("name"), mesh2.getPart(i));
            }

            // init meshes
            int vertCount = 0;
            int indexCount = 0;
            for (int x = 0; x < xSize; x++)
            {
                for (int y = 0; y < ySize; y++)
                {
                    for (int z = 0; z < zSize; z++)
                    {
                        // First pass: each cell is given the part table, its own id, the graph and
                        // the grid, and vertCount and indexCount build up through ref so they can
                        // size the containers below.
                        nodeMaze[x][y][z].getData().initMeshes(parts, nodeMaze[x][y][z].getId(), mazeGraph, nodeMaze, xSize, ySize, zSize, ref vertCount, ref indexCount);
                    }
                }
            }

            // create vertex buffer
            this.feederHolder = mesh.getPart(0);
            // The merged buffer reuses the vertex layout of the first cap part by cloning its
            // container and sizing it to the total count; that same part feeds effect parameters
            // in draw.
            BCVertexContainer vertexContainer = ((BCMeshPartBase)mesh.getPart(0)).vertices.cloneContainer();
            vertexContainer.init(vertCount);
            this.declaration = ((BCMeshPartBase)mesh.getPart(0)).vertices.getVertexDeclaration(device);

            // create index buffer
            BCIndexContainer indexContainer = new BCIndexContainer(indexCount, vertCount);
            // Second pass, in the same x, y, z order: each cell writes its vertices and indices at
            // the running offsets and advances them.
            int vertexOffset = 0;
            int indexOffset = 0;
            for (int x = 0; x < xSize; x++)
            {
                for (int y = 0; y < ySize; y++)
                {
                    for (int z = 0; z < zSize; z++)
                    {
                        nodeMaze[x][y][z].getData().addMeshVertices(vertexContainer, indexContainer, ref vertexOffset, ref indexOffset);
                    }
                }
            }
            this.vertexBuffer = vertexContainer.createVertexBuffer(device);
            this.vertexSizeInBytes = vertexContainer.getVertexSizeInBytes();
            this.indexBuffer = indexContainer.createIndexBuffer(device);
            this.vertexCount = vertexContainer.getSize();
            this.faceCount = indexContainer.Length / 3;

            // create effect
            BCColorSet bcColorSet = new BCColorSet(Color.Black);
            // The effect is composed from three shader functions: a black colour set, a
            // directional light and environment mapping. Each source object is then registered as
            // a feeder so that its values reach the shader.
            BCFunction colorFunc = ((BCEffectFeeder)bcColorSet).getFunction("Shader.ColorSet");

            BCBasicLight light = new BCBasicLight();
            // A constant attenuation of 1, with zero linear and cubic terms, leaves only the
            // constant term.
            light.range = 3000.0f;
            light.transform = Matrix.CreateTranslation(LIGHT_DIRECTION);
            light.cubAtten = 0.0f;
            light.constAtten = 1.0f;
            light.linAtten = 0.0f;
            light.useShadows = false;
            BCFunction lightFunc = ((BCEffectFeeder)light).getFunction("Shader.Light.Classic.PixelDirectionLight");

            BCEnvMapFeeder envFeeder = new BCEnvMapFeeder(this.environment, new BCSampler("LINEAR", "LINEAR", "LINEAR", "4", "CLAMP", "CLAMP", "0xffffff"));
            BCFunction envFunc = ((BCEffectFeeder)envFeeder).getFunction("Shader.Texture.EnvMap.Basic");

            effect = new BCDynamicEffect(device, colorFunc, lightFunc, envFunc);
            effect.addFeeder(bcColorSet);
            effect.addFeeder(light);
            effect.addFeeder(envFeeder);

            // The sphere spans the first and last cell centres. For a 3x3x3 grid these are
            // (-10,-10,-10) and (10,10,10), so the center is the origin and the radius is
            // sqrt(1200) / 2, about 17.32.
            Vector3 min = this.nodeMaze[0][0][0].getData().position;
            Vector3 max = this.nodeMaze[this.xSize - 1][this.ySize - 1][this.zSize - 1].getData().position;
            this.center = (max + min) / 2.0f;
            float radius = Vector3.Distance(min, max) / 2.0f;
            bounding = new BCSphereBounding(new BCBasicNode { transform = Matrix.CreateTranslation(center) }, radius);

            // Items are placed at random only when powerups are enabled, and the eight corner
            // cells never receive one.
            if (usePowerups)
            {
                for (int x = 0; x < xSize; x++)
                {
                    for (int y = 0; y < ySize; y++)
                    {
                        for (int z = 0; z < zSize; z++)
                        {
                            if (random.NextDouble() < ITEM_PROBABILITY)
                            {
                                if (!((x == 0 && y == 0 && z == 0) || (x == xSize - 1 && y == 0 && z == 0) ||
                                (x == 0 && y == ySize - 1 && z == 0) || (x == xSize - 1 && y == ySize - 1 && z == 0) ||
                                (x == 0 && y == 0 && z == zSize - 1) || (x == xSize - 1 && y == 0 && z == zSize - 1) ||
                                (x == 0 && y == ySize - 1 && z == zSize - 1) || (x == xSize - 1 && y == ySize - 1 && z == zSize - 1)))
                                {

                                    // Each item records its cell's graph id and centre position.
                                    items.AddLast(new Item(nodeMaze[x][y][z].getId(), nodeMaze[x][y][z].getData().position, ITEM_COOL_DOWN, this,
                                        ItemsDrawer.instance.getDefaultAnimation(), ItemsDrawer.instance.getItemBoneCount()));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the camera distance at which the bounding sphere fits the view. rf is the
        /// horizontal field of view derived from the aspect ratio, taking PiOver4 as the vertical
        /// one. The narrower angle sets the distance, radius / tan(angle / 2). At aspect 4/3, rf is
        /// about 57.8 degrees, wider than 45, so the default branch gives about 2.414 times the
        /// radius.
        /// </summary>
        public float getMinCameraDistance(Viewport viewport)
        {
            float rf = 2.0f * (float)Math.Atan(viewport.AspectRatio * Math.Tan(MathHelper.PiOver4 / 2.0f));

            // With an aspect below 1, rf is narrower than PiOver4. For example, aspect 0.5 gives
            // rf of about 23.4 degrees and a distance of about 4.83 times the radius.
            if (rf < MathHelper.PiOver4)
            {
                // Return biggest distance
                return (float)(bounding.getTransformedBounding().Radius / Math.Tan(rf / 2.0f));
            }
            else
            {
                // Return default distance
                return (float)(bounding.getTransformedBounding().Radius / Math.Tan((double)MathHelper.PiOver4 / 2.0f));
            }
        }

        /// <summary>
        /// The far plane sits at the back of the sphere, one radius beyond the camera distance; for
        /// example, 2.414r + r = 3.414r at aspect 4/3.
        /// </summary>
        public float getCamFarPlaneDistance(Viewport viewport)
        {
            return getMinCameraDistance(viewport) + bounding.getTransformedBounding().Radius;
        }

        /// <summary>
        /// Adds a two-way edge unless either end is one of the eight grid corners; corners are
        /// linked only by the constructor's direct generateEdgeUnrestricted calls.
        /// </summary>
        private void generateEdge(int startX, int startY, int startZ, int endX, int endY, int endZ)
        {
            if ((startX == 0 && startY == 0 && startZ == 0) || (endX == 0 && endY == 0 && endZ == 0))
            {
                return;
            }
            if ((startX == xSize - 1 && startY == 0 && startZ == 0) || (endX == xSize - 1 && endY == 0 && endZ == 0))
            {
                return;
            }
            if ((startX == 0 && startY == ySize - 1 && startZ == 0) || (endX == 0 && endY == ySize - 1 && endZ == 0))
            {
                return;
            }
            if ((startX == xSize - 1 && startY == ySize - 1 && startZ == 0) || (endX == xSize - 1 && endY == ySize - 1 && endZ == 0))
            {
                return;
            }
            if ((startX == 0 && startY == 0 && startZ == zSize - 1) || (endX == 0 && endY == 0 && endZ == zSize - 1))
            {
                return;
            }
            if ((startX == xSize - 1 && startY == 0 && startZ == zSize - 1) || (endX == xSize - 1 && endY == 0 && endZ == zSize - 1))
            {
                return;
            }
            if ((startX == 0 && startY == ySize - 1 && startZ == zSize - 1) || (endX == 0 && endY == ySize - 1 && endZ == zSize - 1))
            {
                return;
            }
            if ((startX == xSize - 1 && startY == ySize - 1 && startZ == zSize - 1) || (endX == xSize - 1 && endY == ySize - 1 && endZ == zSize - 1))
            {
                return;
            }

            generateEdgeUnrestricted(startX, startY, startZ, endX, endY, endZ);
        }

        /// <summary>
        /// Links the two cells in both directions with the same values, so the graph stays
        /// symmetric for searches from either end.
        /// </summary>
        private void generateEdgeUnrestricted(int startX, int startY, int startZ, int endX, int endY, int endZ)
        {
            nodeMaze[startX][startY][startZ].updateEdge(nodeMaze[endX][endY][endZ].getId(), -1.0f, 1.0f);
            nodeMaze[endX][endY][endZ].updateEdge(nodeMaze[startX][startY][startZ].getId(), -1.0f, 1.0f);
        }

        public void addBlob(LogicBlob blob)
        {
            blobs.AddLast(blob);
        }

        /// <summary>
        /// Each iterator popped here must be returned through pushBlobsIterator once traversal is
        /// done, as AIDecisionCommander.getAttackedPlayer does.
        /// </summary>
        public BCPooledListIterator<LogicBlob> popBlobsIterator()
        {
            return blobs.popIterator();
        }

        public void pushBlobsIterator(BCPooledListIterator<LogicBlob> toRecycle)
        {
            blobs.pushIterator(toRecycle);
        }

        public BCPooledListIterator<Item> popItemsIterator()
        {
            return items.popIterator();
        }

        public void pushItemsIterator(BCPooledListIterator<Item> toRecycle)
        {
            items.pushIterator(toRecycle);
        }

        public void onActivated(Viewport viewport)
        {
            HomingPowerupRepository.instance.onActivated(viewport);
        }

        /// <summary>
        /// Per-frame step, in order: items, blob drawer state, up to MAX_SEARCHES_PER_UPDATE queued
        /// searches, then homing powerups.
        /// </summary>
        public void update(GameTime gameTime)
        {
            // update items
            for (LinkedListNode<Item> it = items.First(); it != null; it = it.Next)
            {
                it.Value.update(gameTime);
            }

            // update blobs
            BlobDrawer.instance.update(gameTime);

            // perform deferred searches
            for (int i = 0; i < MAX_SEARCHES_PER_UPDATE; i++)
            {
                // Always takes the head of the queue, so searches finish in the order they were
                // queued; with 50 queued, three updates finish 20, 20 and 10.
                LinkedListNode<SearchData> searchDataNode = deferredSearches.First();
                if (searchDataNode == null)
                {
                    break;
                }

                performSearch(searchDataNode.Value, deferredDijkstraSearch);
                // The node is removed only after performSearch has notified the listener and
                // returned the SearchData to its pool.
                deferredSearches.Remove(searchDataNode);
            }

            homingPowerupManager.update(gameTime);
        }

        /// <summary>
        /// Sets global matrix slot 0 before anything is drawn, then draws the maze mesh, blobs,
        /// items and homing powerups in that order.
        /// </summary>
        public void draw(GraphicsDevice device, GameTime gameTime, Matrix transform, BCCamera camera)
        {
            // Set transform
            BCGlobalInfo.instance.setMatrix(0, transform);


            // Draw maze
            // Update effect fields
            effect.updateFeed(feederHolder);

            // Set changes to the effect
            effect.getEffect().CommitChanges();

            // Effect parameters are fed and committed before Begin; each pass rebinds the vertex
            // stream, indices and declaration, then draws every triangle in one call.
            effect.getEffect().Begin();

            for (int p = 0; p < effect.getEffect().CurrentTechnique.Passes.Count; p++)
            {
                effect.getEffect().CurrentTechnique.Passes[p].Begin();

                // Draw triangles
                device.Vertices[0].SetSource(vertexBuffer, 0, vertexSizeInBytes);
                device.Indices = indexBuffer;
                device.VertexDeclaration = declaration;
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertexCount, 0, faceCount);

                effect.getEffect().CurrentTechnique.Passes[p].End();
            }

            effect.getEffect().End();

            // Draw blobs
            BlobDrawer.instance.drawBlobs(this, this.environment, gameTime, device, transform, camera);

            // Draw items
            ItemsDrawer.instance.draw(this, gameTime, device, transform, camera);
            
            // draw bounding hint if any homing powerup is following any blob
            homingPowerupManager.registerPowerupsForDraw(transform, camera);
            HomingPowerupRepository.instance.drawPowerups(gameTime, transform);
        }

        public void atFrameEnd()
        {
            homingPowerupManager.atFrameEnd();
        }

        /// <summary>
        /// Performs a immediate search, success = true when a route has been found, cost = route cost, route = RouteList
        /// </summary>
        public void performImmediateSearch(int start, int end, BCPooledLinkedList<BCGraphEdge<float>> route, out bool success, out float cost)
        {
            // The lock serialises callers sharing immediateDijkstraSearch. Queued searches in
            // update use the other strategy and take no lock, so they are not held up by it.
            lock (immediateDijkstraSearch)
            {
                float aux = 0.0f;
                immediateDijkstraSearch.search<MazeNode>(mazeGraph, start, end, null);
                // route receives the path, and the second cost output is discarded.
                success = immediateDijkstraSearch.getRoute(route, start, end, out cost, out aux);
            }
        }

        /// <summary>
        /// Queues the request in a pooled SearchData; the listener is called from a later update,
        /// not from this method.
        /// </summary>
        public void performDeferredSearch(int start, int end, SearchListener searchListener)
        {
            SearchData sc = SearchData.popSearchCommand();
            sc.start = start;
            sc.end = end;
            sc.searchListener = searchListener;
            deferredSearches.AddLast(sc);
        }

        /// <summary>
        /// Runs one queued search: bumps the strategy's stamp, searches, and fills the route list
        /// the listener supplies. It then stores the cost on searchData and reports success, and
        /// only then returns searchData to the pool, so searchData must not be used after this
        /// call.
        /// </summary>
        private void performSearch(SearchData searchData, BCDijkstraStrategy<float> dijkstraSearch)
        {
            dijkstraSearch.stamp++;
            dijkstraSearch.search<MazeNode>(mazeGraph, searchData.start, searchData.end, null);
            BCPooledLinkedList<BCGraphEdge<float>> routeToPopulate = searchData.searchListener.getRouteToPopulate();
            float autoCost = 0.0f;
            bool solutionFound = dijkstraSearch.getRoute(routeToPopulate, searchData.start, searchData.end, out searchData.cost, out autoCost);
            searchData.searchListener.onSearchDone( solutionFound);
            SearchData.pushSearchCommand(searchData);
        }
    }
}
