/*
 * Shows a pulsing "Loading" label on a black screen while a LoadTask runs on a separate thread,
 * then moves the state machine to the requested next state. setLoadTask has to be called before
 * the state is entered. enterState starts the thread, load clears loadTask once the task returns,
 * and atFrameEnd switches state only when loadTask is null and the minimum display time has run
 * out. The loadTask field is the only signal passed from the worker thread back to the game loop.
 */
using System.Threading;
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Container;
using SyveVel.Util.Menu.Container.LayoutManager;
using SyveVel.Util.Menu.Texture;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Starter.Load
{
    public class LoadState : State
    {
        LoadTask loadTask;
        string nextState;
        GraphicsDevice device;
        BCComponent loading;
        float loadWait;

        float alpha;
        float delta = 1;

        public LoadState(Game1 game)
            : base(game)
        {
        }

        public void setLoadTask(LoadTask loadTask, string nextState)
        {
            // A new request is ignored while a task is still pending, so the first caller's next
            // state stands until that task finishes.
            if (this.loadTask == null)
            {
                this.loadTask = loadTask;
                this.nextState = nextState;
                // Keeps the screen up for at least 0.6 seconds even when loading is instant. The
                // countdown happens in draw, not in update.
                this.loadWait = 0.6f;
            }
        }

        public override void init(GraphicsDevice device)
        {
            this.device = device;

            BCTextureTextComponent textLoading = new BCTextureTextComponent(device, game.menuFont, game.resourceManager, Color.White, Color.White,
                                                                        "Loading", 1, 1);
            BCContainer loading = new BCContainer(new BCFlowLayoutManager());
            loading.addComponent(textLoading);
            loading.select();
            loading.setUseTransition(false);
            loading.layoutComponents(device.Viewport, new Vector4(0, 0, 1, 1));
            this.loading = loading;

            BCTextureTextUtil.performJobs();
        }

        public override void onActivated()
        {
        }

        public override void enterState()
        {
            new Thread(this.load).Start();
        }

        public void load()
        {
            this.loadTask.load();
            // Clearing the field tells atFrameEnd that loading is done and lets setLoadTask accept
            // a new task.
            loadTask = null;
        }

        public override void exitState()
        {
            BCTextureTextUtil.performJobs();
        }

        public override void update(GameTime gameTime)
        {
            // Alpha moves one unit per second and bounces between 0 and 1, so a full fade out and
            // back in takes two seconds. For example, 0.9 plus a 0.2 s frame gives 1.1, which is
            // clamped to 1 and reverses the direction.
            alpha += delta*(float) gameTime.ElapsedGameTime.TotalSeconds;
            if (alpha > 1)
            {
                alpha = 1;
                delta = -1;
            }
            if (alpha < 0)
            {
                alpha = 0;
                delta = 1;
            }
            loading.setMaxAlpha(alpha);
        }

        public override void draw(GameTime gameTime)
        {
            device.Clear(Color.Black);

            loading.update(gameTime);
            loading.registerForDraw(new Vector4(0, 0, 1, 1));

            loadWait -= (float) gameTime.ElapsedGameTime.TotalSeconds;

            BCTextureComponentDrawer.instance.draw(gameTime);
        }

        public override void atFrameEnd()
        {
            if (loadWait < 0 && loadTask == null)
            {
                this.game.stateMachine.setState(nextState);
            }

            base.atFrameEnd();
        }
    }
}
