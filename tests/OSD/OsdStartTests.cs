using System;
using System.Threading;
using Game;
using Game.Game;
using Insulin;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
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

            // With time stopped the pad is read again once the 0.25 s blocking window has passed.
            engine.stopTime();
            GamePad.SetState(PlayerIndex.One, new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.A));
            Thread.Sleep(300);
            engine.Tick();
            bool pressed = engine.getGamePadState(1).IsButtonDown(Buttons.A);
            GamePad.SetState(PlayerIndex.One, new GamePadState());
            engine.releaseTime();
            Assert.True(pressed);
        }
    }
}
