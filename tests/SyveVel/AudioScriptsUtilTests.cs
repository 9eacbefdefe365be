using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.AI.SkirmishSpace;
using SyveVel.Audio;
using SyveVel.Behavior.Procedural;
using SyveVel.Common;
using SyveVel.Common.Bounding;
using SyveVel.Common.Bounding.Cube;
using SyveVel.Common.Bounding.OrientedCube;
using SyveVel.Debug;
using DorteBex.SyveVel.Effects;
using SyveVel.Script;
using SyveVel.Util;
using SyveVel.Util.Complexity;
using SyveVel.Util.FileSystem;
using SyveVel.Util.GlobalInfo;
using SyveVel.Util.GlobalInfo.Content;
using SyveVel.Util.Obstacle;
using SyveVel.Util.Profiling;
using SyveVel.Util.Sort.List;
using SyveVel.Util.Sort.Octree;
using SyveVel.Util.Sort.Octree.Intersection;
using Tests;
using Xunit;

namespace SyveVelTests
{
    public class AudioScriptsUtilTests
    {
        const string data = "Data/AudioScriptsUtil/";

        class Log : BCContextLogger
        {
            public List<string> lines = new List<string>();
            public void logMessage(string message) { lines.Add(message); }
        }

        /// <summary>
        /// Reads the test's own Data folder whichever program folder another test pointed the base directory at.
        /// </summary>
        static ContentManager content(IServiceProvider services)
        {
            return new ContentManager(services, Path.GetDirectoryName(typeof(AudioScriptsUtilTests).Assembly.Location));
        }

        static GameTime frame(double seconds)
        {
            TimeSpan elapsed = TimeSpan.FromSeconds(seconds);
            return new GameTime(TimeSpan.Zero, elapsed, TimeSpan.Zero, elapsed);
        }

        /// <summary>
        /// A started game's null device; when asked, with the effect registry of OSD's Content and the test's effect store.
        /// </summary>
        static GraphicsDevice device(bool effects)
        {
            Microsoft.Xna.Framework.Game game = new Microsoft.Xna.Framework.Game();
            new GraphicsDeviceManager(game);
            game.Tick();
            if (effects)
            {
                ProgramFolder.use("OSD");
                BCInitializationManager.initialize(game.Content);
                BCGlobalInfo.instance.effectStore = content(game.Services).Load<BCEffectStore>(data + "effectStore");
            }
            return game.GraphicsDevice;
        }

        static string present(GraphicsDevice device)
        {
            TextWriter console = Console.Out;
            StringWriter text = new StringWriter();
            Console.SetOut(text);
            try
            {
                BCLogger.instance.flush();
                device.Present();
            }
            finally
            {
                Console.SetOut(console);
            }
            return text.ToString();
        }

        static string show(Vector3 v)
        {
            return "(" + v.X + ", " + v.Y + ", " + v.Z + ")";
        }

        static void near(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + show(expected) + ", was " + show(actual));
        }

        [Fact]
        public void SoundsFromAPropertyScriptKeepTheirSettingsGroupAndThrottle()
        {
            BCFileSystem.instance.setContentManager(content(new GameServiceContainer()));
            BCFileSystem.instance.addFinalizer(typeof(SoundEffect).FullName, BCSoundEffectFinalizer.instance);
            BCFileSystem.instance.loadDirectory(data + "sounds");
            BCPropertyScript script = new BCPropertyScript(data + "sounds/soundScript");
            BCSoundFactory.addVolumeGroup("sound-effect", new BCConstantVolumeGroup(0.5f));
            try
            {
                BCSound shot = BCSoundFactory.createSound("shot", script);
                Assert.Equal(0.8f * 0.5f, shot.getVolume());
                Assert.Equal(0.5f, shot.getPitch());
                Assert.Equal(-0.25f, shot.getPan());

                // Plays wait 0.5 s between them and two instances of the 2 s sound overlap at most.
                bool[] played = new bool[5];
                for (int i = 0; i < played.Length; i++)
                {
                    played[i] = shot.play(frame(0.3));
                }
                Assert.Equal(new[] { true, false, true, false, false }, played);

                BCSound hum = BCSoundFactory.createSound("hum", script);
                Assert.True(hum.isLooping());
                Assert.True(hum.play(frame(0.01)) && hum.play(frame(0.01)));
            }
            finally
            {
                BCSoundFactory.addVolumeGroup("sound-effect", new BCConstantVolumeGroup(1f));
            }

            SoundEffect sound = BCFileSystem.instance.Load<SoundEffect>(data + "sounds/shot");
            BCFileSystem.instance.unload(data + "sounds/");
            Assert.True(sound.IsDisposed);
        }

        [Fact]
        public void FileSystemDirectoriesAnswerByTypeAndNameAndMissingFilesThrow()
        {
            BCFileSystem.instance.setContentManager(content(new GameServiceContainer()));
            BCFileSystem.instance.loadDirectory(data + "files");
            Assert.True(BCFileSystem.instance.Exists<Texture2D>(data + "files/panel"));
            Assert.False(BCFileSystem.instance.Exists<SoundEffect>(data + "files/panel"));
            Assert.False(BCFileSystem.instance.Exists<Texture2D>(data + "files/click"));
            Assert.Equal(64, BCFileSystem.instance.Load<Texture2D>(data + "files/panel").Width);
            Assert.Equal("Files", BCFileSystem.instance.Load<Dictionary<string, string>>(data + "files/settings")["title"]);

            // A name the directory does not list is read from its file.
            Assert.Equal(TimeSpan.FromSeconds(1.5), BCFileSystem.instance.Load<SoundEffect>(data + "files/click").Duration);
            Assert.Throws<ContentLoadException>(() => BCFileSystem.instance.Load<Texture2D>(data + "files/missing"));
        }

        [Fact]
        public void CompositeScriptAnswersFromTheFirstLayerHoldingTheKey()
        {
            ContentManager manager = content(new GameServiceContainer());
            BCCompositeScript script = new BCCompositeScript(new BCPropertyScript(manager, data + "topLayer"), new BCPropertyScript(manager, data + "baseLayer"));
            Assert.Equal(3f, script.getFloat("speed"));
            Assert.Equal("top", script.getString("name"));
            Assert.Equal(new Vector3(2, 4, 8), script.getVector3("size"));
            Assert.False(script.hasKey("colour"));
            Assert.True(float.IsNaN(script.getFloat("colour")));
        }

        [Fact]
        public void LoggerShowsEntriesCountersAndNestedProfiledTasks()
        {
            GraphicsDevice graphics = device(false);
            BCLogger log = BCLogger.instance;
            log.init(graphics, null, content(new GameServiceContainer()).Load<SpriteFont>(data + "font"));
            log.warning.printlnf("disk almost full");
            log.error.printlnd("missed frame");

            log.toggleCounter("test-update");
            Thread.Sleep(20);
            log.toggleCounter("test-update");
            log.printCounters();

            BCProfiler profiler = BCProfiler.instance;
            profiler.startTask(true, "test-frame");
            profiler.startTask(true, "update");
            profiler.startTask(true, "physics");
            Thread.Sleep(20);
            profiler.stopTask(true, "physics");
            profiler.stopTask(true, "update");
            profiler.startTask(true, "draw");
            Assert.Throws<Exception>(() => profiler.stopTask(true, "test-frame"));
            profiler.finishTaskCycle("test-frame");
            profiler.log("test-frame", false);

            string text = present(graphics);
            Assert.Contains("Error: missed frame", text);
            Assert.Contains("Warning: disk almost full", text);
            Match counter = Regex.Match(text, @"Message: test-update: 0\{(\d+),(\d+)\}");
            Assert.True(counter.Success && int.Parse(counter.Groups[1].Value) >= 20 && counter.Groups[1].Value == counter.Groups[2].Value, text);
            Assert.Matches(@"Debug: test-frame -> Av: \d+\.\d\d Min: .*\n.*Debug: \|_update -> Av: \d+\.\d\d .*\n.*Debug: [| ] \|_physics -> Av: \d+\.\d\d .*\n.*Debug: \|_draw -> Av: ", text);

            // Entries printed once a frame are gone the next frame; fixed ones stay.
            text = present(graphics);
            Assert.Contains("Warning: disk almost full", text);
            Assert.DoesNotContain("missed frame", text);
        }

        [Fact]
        public void DerivedGlobalMatricesFollowWorldViewAndProjection()
        {
            BCGlobalInfo shared = BCGlobalInfo.instance;
            BCGlobalInfo.instance = (BCGlobalInfo)Activator.CreateInstance(typeof(BCGlobalInfo), true);
            try
            {
                BCGlobalInfo info = BCGlobalInfo.instance;
                for (int i = BCGlobalInfo.WORLD_VIEW_PROJECTION_INDEX; i <= BCGlobalInfo.NORMAL_TRANSFORMATION_INDEX; i++)
                {
                    Assert.Equal(Matrix.Identity, info.getMatrix(i));
                }
                Matrix world = Matrix.CreateScale(2, 1, 1) * Matrix.CreateRotationY(0.5f);
                Matrix view = Matrix.CreateLookAt(new Vector3(0, 0, 10), Vector3.Zero, Vector3.Up);
                Matrix projection = Matrix.CreatePerspectiveFieldOfView(1, 1.5f, 1, 100);
                info.setMatrix(BCGlobalInfo.WORLD_INDEX, world);
                info.setMatrix(BCGlobalInfo.VIEW_INDEX, view);
                info.setMatrix(BCGlobalInfo.PROJECTION_INDEX, projection);
                Assert.Equal(world * view * projection, info.getMatrix(BCGlobalInfo.WORLD_VIEW_PROJECTION_INDEX));
                Assert.Equal(view * projection, info.getMatrix(BCGlobalInfo.VIEW_PROJECTION_INDEX));
                Assert.Equal(Matrix.Invert(view), info.getMatrix(BCGlobalInfo.VIEW_INVERSE_INDEX));
                Assert.Equal(Matrix.Transpose(Matrix.Invert(world)), info.getMatrix(BCGlobalInfo.NORMAL_TRANSFORMATION_INDEX));
            }
            finally
            {
                BCGlobalInfo.instance = shared;
            }
        }

        [Fact]
        public void WeightSortedListsGiveAscendingWeightsWithTiesInInsertionOrder()
        {
            BCSortedIndexedList<string> list = new BCSortedIndexedList<string>(2, 30);
            string[] names = { "c", "a1", "b1", "a2", "d", "first", "b2", "a3" };
            float[] weights = { 25, 5, 15, 5, 40, -3, 15, 5 };
            for (int i = 0; i < names.Length; i++)
            {
                list.add(names[i], weights[i]);
            }
            List<string> order = new List<string>();
            while (list.advance())
            {
                order.Add(list.get());
            }
            Assert.Equal(new[] { "first", "a1", "a2", "a3", "b1", "b2", "c", "d" }, order);

            list.reset();
            Assert.Equal(0, list.getSize());
            Assert.False(list.advance());
        }

        [Fact]
        public void RegularOctreeQueriesLinksPrunesAndCountsItsNodes()
        {
            // An 8-unit cube at depth 2: 8 branches of 4 units, 64 leaves of 2.
            BCOctree<string> octree = new BCOctree<string>(null, (initiatorData, owner) => "leaf " + owner.center, null, Vector3.Zero, 8, 8, 8, 2, -1, true);
            Assert.Equal(64, octree.getLeafs().Count);

            List<BCOctree<string>> found = new List<BCOctree<string>>();
            BCBoundingVolume box = new BCCubeBounding(new Vector3(-0.5f, 0.5f, 0.5f), new Vector3(0.5f, 1.5f, 1.5f), null);
            octree.getCoincident(ref found, ref box, 2);
            Assert.Equal(new[] { "leaf " + new Vector3(-1, 1, 1), "leaf " + new Vector3(1, 1, 1) }, found.ConvertAll(leaf => leaf.getData()));

            Log log = new Log();
            octree.calculateNeighbors(log);
            // Slot 21 is (+x, 0, 0).
            Assert.Equal(new Vector3(3, 1, 1), found[1].neighbors[21].center);
            Assert.Null(found[1].neighbors[21].neighbors[21]);

            // Only leaves touching the box survive; depth 1 and up are kept whole.
            BCBasicNode boxNode = new BCBasicNode();
            boxNode.transform = Matrix.CreateTranslation(1, 1, 1);
            octree.invalidateOutsideOf(1, new[] { new BCOrientedCubeBounding(boxNode, new Vector3(0.5f)) }, log);
            Assert.Equal(new Vector3(1, 1, 1), Assert.Single(octree.getLeafs()).center);
            log.lines.Clear();
            octree.resetCountLF();
            octree.countLF();
            octree.logCountLF(log);
            Assert.Contains("count 2: 1", log.lines);
            Assert.Contains("count 1: 8", log.lines);
            Assert.Contains("count 0: 1", log.lines);

            BCOctreesIntersection meeting = content(new GameServiceContainer()).Load<BCOctreesIntersection>(data + "intersection");
            Assert.Equal("roomA", meeting.sourceName);
            Assert.Equal(0, meeting.sourceIntersections[0].a);
            Assert.Equal(new[] { 3, 5 }, meeting.sourceIntersections[0].b);
            Assert.Equal("roomB", meeting.destinationName);
            Assert.Equal(new[] { 0 }, meeting.destinationIntersections[0].b);
            Assert.Equal(ContainmentType.Contains, meeting.transitionBoundings[0].Contains(new Vector3(4.4f, 0.9f, 1.9f)));
            Assert.Equal(ContainmentType.Disjoint, meeting.transitionBoundings[0].Contains(new Vector3(4.6f, 0, 0)));
        }

        [Fact]
        public void ProceduralRotatorWrapsAFullTurn()
        {
            // Radius 2 round Y at 1 rad per 100 ms.
            BCProceduralRotator rotator = new BCProceduralRotator(2, 0, 1, 0, 100);
            near(new Vector3(2 * (float)Math.Sin(3.2), 0, 2 * (float)Math.Cos(3.2)), Vector3.Transform(Vector3.Zero, rotator.getRotationMatrix(frame(0.32))));
            near(new Vector3(0.233f, 0, 1.986f), Vector3.Transform(Vector3.Zero, rotator.getRotationMatrix(frame(0.32))));
        }

        [Fact]
        public void CursorRayAndDebugDrawingUseTheCamera()
        {
            GraphicsDevice graphics = device(true);
            BCCursor cursor = new BCCursor(graphics, new Texture2D(graphics, 16, 16));
            Matrix view = Matrix.CreateLookAt(new Vector3(0, 0, 10), Vector3.Zero, Vector3.Up);
            Matrix projection = Matrix.CreatePerspectiveFieldOfView((float)Math.PI / 2, 16f / 9, 1, 100);
            cursor.update(640, 360);
            Ray ray = cursor.calculateCursorRay(projection, view);
            near(new Vector3(0, 0, 9), ray.Position);
            near(new Vector3(0, 0, -1), ray.Direction);
            // The top right corner looks 10 * tan 45 up and 16 / 9 as far right at the origin's depth.
            cursor.update(1280, 0);
            ray = cursor.calculateCursorRay(projection, view);
            near(new Vector3(160f / 9, 10, 0), ray.Position - ray.Direction * (ray.Position.Z / ray.Direction.Z));

            BCDrawUtil.drawRay(ray, Color.Red, graphics, 5, Matrix.CreateTranslation(1, 2, 3));
            Assert.Equal(Matrix.CreateTranslation(1, 2, 3), BCGlobalInfo.instance.getMatrix(BCGlobalInfo.WORLD_INDEX));

            // A rock of radius 2 at (10, 0, 0) and a wall along z = -4 span 20 x 6: the top view fits the width.
            BCObstacle rock = new BCObstacle();
            rock.transform = Matrix.CreateTranslation(10, 0, 0);
            rock.radius = 2;
            BCSkirmishSpacesDrawer drawer = new BCSkirmishSpacesDrawer();
            drawer.addSkirmishSpace(new BCSkirmishSpace("field", new[] { rock },
                new[] { new BCPair<Vector3, Vector3>(new Vector3(0, 0, -4), new Vector3(20, 0, -4)) }, new[] { new Vector3(0, 0, 1) }), null);
            BCGlobalInfo.instance.setMatrix(BCGlobalInfo.VIEW_INDEX, view);
            BCGlobalInfo.instance.setMatrix(BCGlobalInfo.PROJECTION_INDEX, projection);
            drawer.draw(graphics, frame(1 / 60.0), 0, 1);
            Assert.Equal(Matrix.CreateOrthographic(20, 11.25f, -1000, 1000), drawer.orthographic);
            Vector3 middle = Vector3.Transform(new Vector3(10, 0, -1), drawer.lookDown);
            Assert.Equal(0, middle.X, 3);
            Assert.Equal(0, middle.Y, 3);
            Assert.Equal(view, BCGlobalInfo.instance.getMatrix(BCGlobalInfo.VIEW_INDEX));
            Assert.Equal(projection, BCGlobalInfo.instance.getMatrix(BCGlobalInfo.PROJECTION_INDEX));
        }

        [Fact]
        public void OverdrawViewCountsInTheStencilAndRestoresTheCamera()
        {
            GraphicsDevice graphics = device(true);
            BCSceneComplexity overdraw = new BCSceneComplexity(graphics);
            overdraw.prepareSceneComplexity(graphics);
            Assert.Equal(ColorWriteChannels.None, graphics.RenderState.ColorWriteChannels);
            Assert.Equal(StencilOperation.IncrementSaturation, graphics.RenderState.StencilPass);

            Matrix view = Matrix.CreateLookAt(new Vector3(0, 0, 10), Vector3.Zero, Vector3.Up);
            BCGlobalInfo.instance.setMatrix(BCGlobalInfo.VIEW_INDEX, view);
            overdraw.postProcessSceneComplexity(4, graphics, frame(1 / 60.0));
            // The last pass draws stencil value 3, then colour, depth and the camera come back.
            Assert.Equal(3, graphics.RenderState.ReferenceStencil);
            Assert.Equal(ColorWriteChannels.All, graphics.RenderState.ColorWriteChannels);
            Assert.False(graphics.RenderState.StencilEnable);
            Assert.Equal(view, BCGlobalInfo.instance.getMatrix(BCGlobalInfo.VIEW_INDEX));
        }
    }
}
