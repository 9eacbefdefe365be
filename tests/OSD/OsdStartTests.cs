using System;
using Game;
using Game.Game;
using Insulin;
using SyveVel.Common.Threading.Pool;
using SyveVel.Util.GlobalInfo;
using Xunit;

namespace Tests.OSD
{
    /// <summary>
    /// The engine and SyveVel's thread pool are process-wide, so this runs apart from other tests.
    /// </summary>
    [CollectionDefinition("OSD engine", DisableParallelization = true)]
    public class OsdEngineCollection { }

    [Collection("OSD engine")]
    public class OsdStartTests
    {
        [Fact]
        public void GameInitializerMakesTheSceneStateCurrentAndItsFramesAdvance()
        {
            // A pool another test left cannot be terminated here (BCThreadPool.kill calls
            // Thread.Abort, which .NET does not support), so the engine is left to start its own.
            BCThreadPool.instance = null;
            INEngine engine = new INEngine(new GameInitializer(), "Content/gameAssets/whiteBackground");
            for (int frame = 1; frame <= 3; frame++)
            {
                engine.Tick();
                Assert.Null(BCGlobalInfo.instance.getGlobalApplicationException());
                SceneState state = (SceneState)engine.getState(SceneState.ID);
                // Only the current state is drawn, and each drawn frame stamps its time into one of
                // the scene's two data sets.
                TimeSpan last = state.scene.dataSet1.gameTime.TotalGameTime > state.scene.dataSet2.gameTime.TotalGameTime
                    ? state.scene.dataSet1.gameTime.TotalGameTime : state.scene.dataSet2.gameTime.TotalGameTime;
                Assert.Equal(TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60 * frame), last);
            }
        }
    }
}
