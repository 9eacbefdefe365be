using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util.FileSystem;
using Starter.Menu;
using Starter.Load;
using Starter.Presentation;
using System.Resources;
using SyveVel.Util.GlobalInfo.Content;
using SyveVel.Util.GlobalInfo;
using Starter.Match;
using SyveVel.Debug;
using Starter.Match.Blob;
using Starter.Match.Items;
using Starter.Match.Items.Homing;
using Starter.Match.Items.Powerups;
using SyveVel.Script;
using SyveVel.Util.Menu.Texture;
using Starter.Pause;

namespace Starter
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Keys under which each game state is registered in the state machine and later looked up;
        /// every key is used for exactly one state.
        /// </summary>
        public const string LOADING = "LOADING";
        public const string PRESENTATION = "PRESENTATION";
        public const string MENU = "MENU";
        public const string GAME = "GAME";
        public const string PAUSE = "PAUSE";

        private GraphicsDeviceManager graphics;
        private GraphicsDevice device;
        private ContentManager contentManager;
        private GamerServicesComponent services;

        public BCPropertyScript callengesScript;
        public int maxChallenge;
        public int maxTrialChallenge;
        public int sizePerLevel;
        public StateMachine stateMachine;
        public SpriteFont menuFont;
        public System.Resources.ResourceManager resourceManager;

        /// <summary>
        /// Challenges are numbered from 1, so a new game starts at the first challenge until
        /// setCurrentChallenge changes it.
        /// </summary>
        private int challenge = 1;
        private int musicVolume = 4;
        private int effectsVolume = 9;
        private int difficulty = 2;
        /// <summary>
        /// Starts true so the first Update runs the state machine's activation pass even before the
        /// window ever regains focus.
        /// </summary>
        private Boolean activate = true;
        /// <summary>
        /// Once set, Update and Draw stop running game logic and EndDraw shows this exception every
        /// frame; nothing clears it.
        /// </summary>
        private Exception exception;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            // The 8-bit stencil is requested here, before the device exists, because the format
            // only takes effect when the device is created.
            graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;
            contentManager = new ContentManager(Services);
            services = new GamerServicesComponent(this);
            Components.Add(services);
        }

        /// <summary>
        /// Permite al juego inicializar todo lo que necesite antes de comenzar a
        /// correr. Aquí se puede query por servicios requeridos y cargar contenido no
        /// gráfico. Llamar base.Initialize enumera todos los componentes y los inicializa.
        /// </summary>
        protected override void Initialize()
        {
            this.device = graphics.GraphicsDevice;
            // The back buffer is sized to the desktop display mode, so all later layout, including
            // the font choice below, follows the monitor resolution.
            this.graphics.PreferredBackBufferWidth = device.DisplayMode.Width;
            this.graphics.PreferredBackBufferHeight = device.DisplayMode.Height;
            this.graphics.ApplyChanges();
            // The reset applies the new back buffer size before any content or state is created
            // against the device.
            device.Reset();

            // The logger is set up first so the crash screen in EndDraw can print even if a later
            // step fails.
            BCLogger.instance.init(device, contentManager);

            BCInitializationManager.initialize(contentManager);
            BCGlobalInfo.instance.VS_VERSION = "vs_3_0";
            BCGlobalInfo.instance.PS_VERSION = "ps_3_0";
            BCFileSystem.instance.loadDirectory("Content/gameAssets/animations");  // carga la estructura de 
                                                                                    // de alias de directorios. Deberia estar antes 
                                                                                    // de cargar la lista de fondos (background.lst)

            services.Initialize();
            // Marks the game as activated so the first Update calls stateMachine.onActivated.
            OnActivated(null, null);

            callengesScript = new BCPropertyScript("Content/gameAssets/challenges");
            maxChallenge = callengesScript.getInt("last-callenge");
            maxTrialChallenge = callengesScript.getInt("trial-last-challenge");
            sizePerLevel = callengesScript.getInt("size-per-level");

            // Screens under 600 pixels high get the small menu font; for example a 480-pixel
            // display uses SmallFont and a 1080-pixel one uses BigFont.
            if (this.graphics.PreferredBackBufferHeight < 600)
                menuFont = BCFileSystem.instance.Load<SpriteFont>("Content/gameAssets/Menu/SmallFont");
            else
                menuFont = BCFileSystem.instance.Load<SpriteFont>("Content/gameAssets/Menu/BigFont");
            resourceManager = new ResourceManager("Starter.Messages", typeof(Game1).Assembly);


            BCTextureComponentDrawer.init(device);
            stateMachine = new StateMachine(this);

            LoadState loadState = new LoadState(this);
            loadState.init(device);
            stateMachine.addState(LOADING, loadState);
            // The loading state runs InitialLoadTask and then switches to PRESENTATION, so that
            // key must be registered by the task before the load finishes.
            loadState.setLoadTask(new InitialLoadTask(this), PRESENTATION);

            stateMachine.setState(LOADING);

            //Para cargar un efecto de sonido y que la primera vez no se trabe el juego
            BCFileSystem.instance.Load<SoundEffect>("Content/gameAssets/Sounds/blob_move").CreateInstance();
        }

        /// <summary>
        /// Registers the presentation, menu, match and pause states, which the loading task needs
        /// before it can move on to PRESENTATION.
        /// </summary>
        public void initialLoad()
        {
            /*****************
            * INICIALIZACION
            ******************/
            BackgroundManager.init();
            // The shared managers are set up before the states below, whose init calls run after
            // them and can use them.
            AnimationsManager.init();
            PowerupRepository.init();
            CommonHomingAnimationHolder.init();
            HomingPowerupRepository.init(this, this.device);
            ItemsDrawer.init(device, this);
            BlobDrawer.init(device);
            CommonBackground.init(device);

            /*****************
            * ESTADOS DE JUEGO
            ******************/
            PresentationState presentation = new PresentationState(this);
            presentation.init(device);
            this.stateMachine.addState(PRESENTATION, presentation);

            // The menu is registered before the pause state because PauseMenu looks up the MENU
            // state and reads its menuUtil.
            MenuState menu = new MenuState(this);
            menu.init(device);
            this.stateMachine.addState(MENU, menu);

            LogicMatch game = new LogicMatch(this);
            game.init(device);
            this.stateMachine.addState(GAME, game);

            PauseState pause = new PauseState(this);
            pause.init(device);
            this.stateMachine.addState(PAUSE, pause);
        }

        public void setCurrentChallenge(int currentChallenge)
        {
            this.challenge = currentChallenge;
        }

        public int getCurrentChallenge()
        {
            return this.challenge;
        }

        public void setMusicVolume(int volume)
        {
            this.musicVolume = volume;
        }

        public void setEffectsVolume(int volume)
        {
            this.effectsVolume = volume;
        }

        public void setDifficulty(int difficulty)
        {
            this.difficulty = difficulty;
        }

        public int getMusicVolume()
        {
            return this.musicVolume;
        }

        public int getEffectsVolume()
        {
            return this.effectsVolume;
        }

        public int getDifficulty()
        {
            return this.difficulty;
        }

        /// <summary>
        /// This is called when the game regains focus after being minimized or after the pause tab in PC version.
        /// </summary>
        protected override void OnActivated(object sender, EventArgs args)
        {
            this.activate = true;
            base.OnActivated(sender, args);
        }

        /// <summary>
        /// Permite que el juego corra la lógica tal como actualizaciones al mundo,
        /// chequeo de colisiones, obtención de inputs, y reproducción de audio.
        /// </summary>
        /// <param name="gameTime">Proporciona una instantánea de tiempo de valores</param>
        protected override void Update(GameTime gameTime)
        {
            // After a crash only the base update runs, so the game stays responsive while the
            // error is on screen.
            if (null != exception)
            {
                base.Update(gameTime);
                return;
            }

            try
            {
                // When you minimize and restore the window (or lock the phone), the
                // GraphicsDevice gets reset to it's default state, and all your
                // effects will be using the default technique.
                // Our activation code here will let us restore them to their
                // proper passes
                if (activate)
                {
                    activate = false;
                    // Restores state-specific device settings that a device reset may have
                    // dropped, before the next update uses them.
                    this.stateMachine.onActivated();
                }

                /*************************
                 * UPDATE
                 * *******************/
                this.stateMachine.update(gameTime);

                base.Update(gameTime);
            }
            catch (Exception e)
            {
                // Any exception is stored instead of rethrown, so the next EndDraw shows it
                // instead of the process closing.
                this.exception = e;
            }
        }


        /// <summary>
        /// Llamado cuando el juego debe ser dibujado.
        /// </summary>
        /// <param name="gameTime">Proporciona una instantánea de tiempos</param>
        protected override void Draw(GameTime gameTime)
        {
            if (null != exception)
            {
                base.Draw(gameTime);
                return;
            }
            try
            {
                device.Clear(Color.Black);

                /*************************
                 * DRAW
                 * *******************/

                this.stateMachine.draw(gameTime);

                /*************************
                 * END
                 * *******************/
                base.Draw(gameTime);
            }
            catch (Exception e)
            {
                this.exception = e;
            }
        }

        /// <summary>
        /// Runs after every Draw; it is the single place where a stored crash is printed and
        /// flushed to the log.
        /// </summary>
        protected override void EndDraw()
        {
            if (null != exception)
            {
                device.Clear(Color.White);
                BCLogger.instance.debug.printlnd(exception.Message);
                // One stack frame per line so each one is printed as its own debug line.
                String[] strings = exception.StackTrace.Split('\n');
                foreach (String s in strings)
                    BCLogger.instance.debug.printlnd(s);

                BCLogger.instance.flush();
                base.EndDraw();
                return;
            }

            try
            {
                base.EndDraw();
                // The frame-end hook runs only after presenting succeeds, so a failed present
                // never reaches it.
                this.stateMachine.atFrameEnd();
            }
            catch (Exception e)
            {
                exception = e;
            }
        }
    }
}
