/*
 * Runs the game as an XNA Game subclass that holds the graphics device, the content loaders and a
 * list of states, and passes each update, draw and end-of-draw to the current state. A state
 * change fades the screen out under a black overlay, switches state in EndDraw once the fade ends,
 * then fades back in. An exception caught in Update, Draw or EndDraw is stored as the global
 * application exception. While it is set, the loops skip the state, and EndDraw clears the screen
 * and logs the message and stack trace. Time can be frozen, input is cached per update, and
 * gamepad input is suppressed briefly after state changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using SyveVel.Debug;
using SyveVel.Util.Menu;
using SyveVel.Environment.Camera;
using SyveVel.Util.Menu.Texture;
using Insulin.Scene.Object;
using Insulin.State;
using SyveVel.Common.Bounding.Ellipse;
using SyveVel.Util.GlobalInfo.Content;
using SyveVel.Util.FileSystem;
using SyveVel.Util.RenderStates;
using SyveVel.Common.Threading.Pool;
using Insulin.Scene.Object.Collision;
using SyveVel.Util.GlobalInfo;
using SyveVel.Common.Threading;

namespace Insulin
{
    public class INEngine : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Set in the constructor, so it refers to the most recently created engine; other code
        /// reaches the content loader through it.
        /// </summary>
        public static INEngine instance;

        public GraphicsDeviceManager graphics;
        public GraphicsDevice device;
        public SyncContent content;
        public BCFileSystem contentManager;
        public ContentManager xnaContentManager;

        private List<INState> states = new List<INState>();

        public GamerServicesComponent services;

        public float SCREEN_WIDTH;
        public float SCREEN_HEIGHT;
        public float ASPECT_RATIO;

        private INInitializer initializer;
        private INState currentState;

        /// <summary>
        /// The counters start at 1 while the cached input stamps start at 0, so the first input
        /// request of each player reads the device.
        /// </summary>
        public long currentUpdate = 1;
        public GameTime lastUpdateTime = new GameTime();
        public long currentDraw = 1;
        public bool atEnd = false;
        public long[] lastKeyboardUpdates = new long[4];
        public KeyboardState[] lastKeyboardStates = new KeyboardState[4];
        public long[] lastGamePadUpdates = new long[4];
        public GamePadState[] lastGamePadStates = new GamePadState[4];

        public Vector2 safeZoneMin = new Vector2(-0.9f, -0.85f);
        public Vector2 safeZoneMax = new Vector2(0.9f, 0.85f);

        /// <summary>
        /// For this many seconds of real time after a state change or time stop, getGamePadState
        /// returns a default state instead of the pad's.
        /// </summary>
        private const float NO_BUTTONS_STATE_DURATION = 0.25f;
        private float noButtonsStateTimeLeft = 0;
        private GamePadState noButtonsState = new GamePadState();
        private BCComponent shade;
        /// <summary>
        /// Negative means no fade is running; a fade starts by setting the time left to its full
        /// duration.
        /// </summary>
        private float shadeOutTimeLeft = -1;
        private float shadeInTimeLeft = -1;
        private const float SHADE_IN_TIME = 0.5f;
        private const float SHADE_OUT_TIME = 0.5f;
        /// <summary>
        /// Set in Draw when the fade-out ends; EndDraw then switches to nextState and starts the
        /// fade-in.
        /// </summary>
        private bool switchState = false;
        private int nextState;
        private String whiteScreen;
        private bool timeStopped = false;
        private GameTime staticTime;

        private BCWireFrameRenderStrategy wire = new BCWireFrameRenderStrategy();
        private BCDrawOverGeometryRenderStrategy over = new BCDrawOverGeometryRenderStrategy(1);

        public INEngine(INInitializer initializer, String whiteScreen)
        {
            instance = this;
            this.initializer = initializer;

            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;

            contentManager = BCFileSystem.instance;
            xnaContentManager = new ContentManager(Services);
            contentManager.setContentManager(xnaContentManager);
            content = new SyncContent(contentManager);

            services = new GamerServicesComponent(this);
            Components.Add(services);
            this.whiteScreen = whiteScreen;

            graphics.SynchronizeWithVerticalRetrace = false;
        }

        public bool isTimeStopped()
        {
            return timeStopped;
        }

        public void stopTime()
        {
            if (!timeStopped)
            {
                timeStopped = true;
                // The frozen GameTime keeps the last total real and game times with zero elapsed
                // times, so states updated while stopped see no time pass; the gamepad blackout
                // also restarts.
                staticTime = new GameTime(lastUpdateTime.TotalRealTime, new TimeSpan(0, 0, 0, 0, 0), lastUpdateTime.TotalGameTime, new TimeSpan(0, 0, 0, 0, 0));
                noButtonsStateTimeLeft = NO_BUTTONS_STATE_DURATION;
            }
        }

        public void releaseTime()
        {
            timeStopped = false;
        }

        protected override void Initialize()
        {
            IsFixedTimeStep = false;

            device = graphics.GraphicsDevice;

            SCREEN_WIDTH = device.DisplayMode.Width;
            SCREEN_HEIGHT = device.DisplayMode.Height;
            graphics.PreferredBackBufferWidth = device.DisplayMode.Width;
            graphics.PreferredBackBufferHeight = device.DisplayMode.Height;
            graphics.ApplyChanges();
            device.Reset();

            // The aspect ratio is a fixed 16:9 or 4:3 chosen from the adapter's widescreen flag,
            // not computed from the width and height.
            if (GraphicsAdapter.DefaultAdapter.IsWideScreen)
            {
                ASPECT_RATIO = 1.7777f;
            }
            else
            {
                ASPECT_RATIO = 1.3333f;
            }
            
            services.Initialize();
            BCLogger.instance.init(device, xnaContentManager);
            BCLogger.instance.message.color = Color.White;
            BCInitializationManager.initialize(xnaContentManager);
            BCThreadPool.init(4);
            // Called directly so the device field is refreshed; currentState is still null here,
            // so no state is notified.
            OnActivated(null,null);

            BCTextureComponentDrawer.init(device);

            // Full-screen fade overlay: the whiteScreen texture drawn with black colours.
            shade = new BCTextureStaticComponent(xnaContentManager.Load<Texture2D>(whiteScreen), 1f, 1f, Color.Black, Color.Black);
            shade.select();
            shade.setUseTransition(false);

            initializer.initialize(this);
        }

        protected override void OnExiting(object sender, EventArgs args)
        {
            BCThreadPool.terminate();
            base.OnExiting(sender, args);
        }

        public void addState(INState state)
        {
            states.Add(state);
        }

        public void changeState(int newStateId)
        {
            // First change: there is no fade-out, the switch is immediate, and the screen fades in
            // from black.
            if (currentState == null)
            {
                shadeInTimeLeft = SHADE_IN_TIME;
                changeStateImpl(newStateId);
            }
            else if (shadeOutTimeLeft < 0 && !switchState)
            {
                // Later requests are ignored while a fade-out or a pending switch is in progress;
                // otherwise only the target is stored and the fade-out begins, with the switch
                // done in EndDraw.
                shadeOutTimeLeft = SHADE_OUT_TIME;
                nextState = newStateId;
            }
        }

        public void changeStateImpl(int newStateId)
        {
            BCGlobalInfo.instance.validateEffectsException();
            // Every state with a matching id is entered; with duplicate ids each match exits the
            // previous one and the last becomes current, and an unknown id changes nothing.
            for(int i = 0; i < states.Count; i++)
            {
                INState state = states[i];
                if(state.getId() == newStateId)
                {
                    if (currentState != null)
                    {
                        currentState.exitState();
                    }
                    state.enterState();
                    state.onActivated(null, null);
                    currentState = state;
                    noButtonsStateTimeLeft = NO_BUTTONS_STATE_DURATION;
                }
            }
        }

        public INState getState(int stateId)
        {
            for (int i = 0; i < states.Count; i++)
            {
                INState state = states[i];
                if (state.getId() == stateId)
                {
                    return state;
                }
            }
            return null;
        }

        protected override void OnActivated(object sender, EventArgs args)
        {
            if (graphics.GraphicsDevice != null)
            {
                device = graphics.GraphicsDevice;
            }
            if (currentState != null)
            {
                currentState.onActivated(sender, args);
            }
            base.OnActivated(sender, args);
        }

        protected override void Update(GameTime gameTime)
        {
            // Real elapsed time is read before any substitution, so the gamepad blackout counts
            // down even while game time is frozen.
            float realElapsedSeconds = (float)gameTime.ElapsedRealTime.TotalSeconds;
            try
            {
                if (BCGlobalInfo.instance.getGlobalApplicationException() == null)
                {
                    if (timeStopped)
                    {
                        gameTime = staticTime;
                        lastUpdateTime = gameTime;
                    }

                    noButtonsStateTimeLeft -= realElapsedSeconds;

                    // currentState must be set before the first Update; a null state throws here,
                    // and the exception is recorded as the global exception.
                    currentState.update(gameTime);
                    currentUpdate++;
                    lastUpdateTime = gameTime;
                }
            }
            catch (Exception e)
            {
                // The exception is stored instead of rethrown, so the game keeps running, later
                // updates and draws are skipped, and EndDraw shows the error.
                BCGlobalInfo.instance.setGlobalApplicationException(e);
                BCAutoResetEvent.releaseAllUnsafe();
            }

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            try
            {
                if (BCGlobalInfo.instance.getGlobalApplicationException() == null)
                {
                    if (timeStopped)
                    {
                        gameTime = staticTime;
                        lastUpdateTime = gameTime;
                    }

                    INSongPlayer.instance.update(gameTime);

                    if (currentState != null)
                    {
                        currentState.draw(gameTime);
                    }

                    // Fade-in: alpha falls from 1 to 0 as time runs out, e.g. 0.25 s left of 0.5
                    // gives 0.5. Each step is capped at 1/30 s, so one long frame cannot skip most
                    // of the fade, and a 0.5 s fade lasts at least 15 draws.
                    if (shadeInTimeLeft >= 0)
                    {
                        shade.setMaxAlpha(shadeInTimeLeft / SHADE_IN_TIME);
                        shade.registerForDraw(new Vector4(0, 0, 1, 1));
                        BCTextureComponentDrawer.instance.draw(gameTime);
                        shadeInTimeLeft -= Math.Min(1 / 30f, (float)gameTime.ElapsedGameTime.TotalSeconds);
                    }

                    else if (shadeOutTimeLeft >= 0)
                    {
                        // The fade-out runs only when no fade-in is active, so a change requested
                        // during a fade-in waits for it to finish; alpha rises from 0 to 1, and
                        // when time runs out the switch is flagged for EndDraw.
                        shade.setMaxAlpha(1 - shadeOutTimeLeft / SHADE_OUT_TIME);
                        shade.registerForDraw(new Vector4(0, 0, 1, 1));
                        BCTextureComponentDrawer.instance.draw(gameTime);
                        shadeOutTimeLeft -= Math.Min(1 / 30f, (float)gameTime.ElapsedGameTime.TotalSeconds);
                        if (shadeOutTimeLeft < 0)
                        {
                            switchState = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                BCGlobalInfo.instance.setGlobalApplicationException(e);
                BCAutoResetEvent.releaseAllUnsafe();
            }

            base.Draw(gameTime);
        }

        protected override void EndDraw()
        {
            // updateVersion is bumped before the exception check, so it advances every frame even
            // after a failure.
            BCGlobalInfo.instance.updateVersion++;
            atEnd = true;
            try
            {
                if (BCGlobalInfo.instance.getGlobalApplicationException() == null)
                {
  
                    BCEllipseBounding.triangleCount = 0;
                    if (currentState != null)
                    {
                        currentState.endDraw();
                    }
     
                    currentDraw++;

                    // The switch happens here, after the frame is drawn under a fully black
                    // overlay; the fade-in starts on the next Draw.
                    if (switchState)
                    {
                        switchState = false;
                        shadeInTimeLeft = SHADE_IN_TIME;
                        changeStateImpl(nextState);
                    }
                }
            }
            catch (Exception e)
            {
                BCGlobalInfo.instance.setGlobalApplicationException(e);
                BCAutoResetEvent.releaseAllUnsafe();
            }

            // This also runs when the exception was raised in this same call, so the first failing
            // frame already shows the white screen and the log.
            if (BCGlobalInfo.instance.getGlobalApplicationException() != null)
            {
                device.Clear(Color.White);
                BCLogger.instance.debug.printlnd(BCGlobalInfo.instance.getGlobalApplicationException().Message);
                String[] exMessages = BCGlobalInfo.instance.getGlobalApplicationException().StackTrace.Split('\n');
                foreach (String exTrace in exMessages)
                {
                    BCLogger.instance.debug.printlnd(exTrace);
                }
                BCLogger.instance.flush();
            }

            base.EndDraw();
            atEnd = false;
        }

        public KeyboardState getKeyboardState(int player)
        {
            // player is 1-based, so 1 to 4 map to slots 0 to 3; any other value throws
            // IndexOutOfRangeException at the array access.
            player -= 1;
            // The keyboard is read at most once per update; later calls in the same update return
            // the cached state.
            if (lastKeyboardUpdates[player] < currentUpdate)
            {
                lastKeyboardUpdates[player] = currentUpdate;
                lastKeyboardStates[player] = Keyboard.GetState(getPlayerIndex(player));
            }
            return lastKeyboardStates[player];
        }

        public GamePadState getGamePadState(int player)
        {
            // During the blackout every player gets the default state, and the cache is left
            // untouched.
            if (noButtonsStateTimeLeft > 0)
            {
                return noButtonsState;
            }
            player -= 1;
            if (lastGamePadUpdates[player] < currentUpdate)
            {
                lastGamePadUpdates[player] = currentUpdate;
                lastGamePadStates[player] = GamePad.GetState(getPlayerIndex(player));
            }
            return lastGamePadStates[player];
        }

        private PlayerIndex getPlayerIndex(int player)
        {
            switch (player)
            {
                case 0: return PlayerIndex.One;
                case 1: return PlayerIndex.Two;
                case 2: return PlayerIndex.Three;
                case 3: return PlayerIndex.Four;
            }
            throw new Exception("there can only be 4 players");
        }
    }
}
