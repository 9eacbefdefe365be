using System;
using Game;
using Game.Game;
using Insulin;
using SyveVel.Util.GlobalInfo;
using Xunit;

namespace Tests.OSD
{
    public class OsdStartTests
    {
        [Fact]
        public void GameInitializerMakesTheSceneStateCurrentAndItsFramesAdvance()
        {
            INEngine engine = new INEngine(new GameInitializer(), "Content/gameAssets/whiteBackground");
            SceneState state = null;
            for (int frame = 1; frame <= 3; frame++)
            {
                engine.Tick();
                state = (SceneState)engine.getState(SceneState.ID);
                Assert.Null(BCGlobalInfo.instance.getGlobalApplicationException());
                // Only the current state is drawn, and each drawn frame stamps its time into one of
                // the scene's two data sets.
                TimeSpan last = state.scene.dataSet1.gameTime.TotalGameTime > state.scene.dataSet2.gameTime.TotalGameTime
                    ? state.scene.dataSet1.gameTime.TotalGameTime : state.scene.dataSet2.gameTime.TotalGameTime;
                Assert.Equal(TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60 * frame), last);
            }
        }
    }
}
