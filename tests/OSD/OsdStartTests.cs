using System;
using Game;
using Game.Game;
using Insulin;
using SyveVel.Common.Threading.Pool;
using SyveVel.Util.GlobalInfo;
using Xunit;

namespace Tests.OSD
{
    public class OsdStartTests
    {
        [Fact]
        public void GameInitializerMakesTheSceneStateCurrentAndItsFramesAdvance()
        {
            // Terminating a pool another test left would report its interrupted workers as the
            // global exception, so the engine is left to start its own.
            BCThreadPool.instance = null;
            ProgramFolder.use("OSD");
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
