/*
 * Switches between named game screens with a black fade and matching music changes. setState
 * enters the first state at once. Later requests start a fade-out that draw counts down. When it
 * ends, atFrameEnd exits the old state, enters the new one, starts a fade-in and decides what the
 * music player does. update and draw forward to the current state, and draw also paints the shade
 * and sets the music volume from the fade progress.
 */
using SyveVel.Common;
using SyveVel.Environment.Animation;
using SyveVel.Environment.Camera;
using SyveVel.Environment.Light;
using SyveVel.Util;
using SyveVel.Util.FileSystem;
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Texture;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Starter.Match;
using Starter.Match.Maze;
using System.Collections.Generic;

namespace Starter
{
    public class StateMachine
    {
        private const float SHADE_IN_TIME = 0.5f;
        private const float SHADE_OUT_TIME = 0.5f;

        private Dictionary<string, State> states = new Dictionary<string, State>();

        private State currentState;

        private State nextState = null;

        private float shadeOutTimeLeft = -1.0f;
        private float shadeInTimeLeft = -1.0f;
        private bool switchState = false;
        private BCComponent shade;

        private Game1 game;

        public StateMachine(Game1 game) 
        {
            this.game = game;
            shade = new BCTextureStaticComponent(
                BCFileSystem.instance.Load<Texture2D>("Content/gameAssets/white"),
                1, 1, Color.Black, Color.Black);
            shade.select();
            shade.setUseTransition(false);
            MediaPlayer.IsRepeating = true;
        }

        public void addState(string name, State state) 
        {
            // A repeated name keeps the state added first.
            if (!states.ContainsKey(name))
            {
                states.Add(name, state);
            }
        }

        public State getCurrentState()
        {
            return currentState;
        }

        public void setState(string stateName) 
        {
            State state = states.getValues(stateName);
            // setState must have run once so currentState is set before update, draw or atFrameEnd
            // are called.
            if (currentState == null)
            {
                currentState = state;
                currentState.enterState();
                shadeInTimeLeft = SHADE_IN_TIME;
            }
            else
            {
                // Asking again for the pending target does not restart its fade. Asking for a
                // different one restarts a full fade-out, and clearing switchState cancels a
                // switch already waiting for atFrameEnd. Requesting the current state while
                // nothing is pending fades out and re-enters it.
                if (this.nextState != state)
                {
                    nextState = state;
                    shadeOutTimeLeft = SHADE_OUT_TIME;
                    switchState = false;
                }
            }
        }

        private Song lastSong = null;
        public void atFrameEnd() 
        {
            currentState.atFrameEnd();
            if (switchState)
            {
                switchState = false;
                // Remembers the last non-null song, so passing through a state without music does
                // not erase it.
                if (currentState.getSong() != null)
                    lastSong = currentState.getSong();
                
                currentState.exitState();
                nextState.enterState();
                currentState = nextState;
                nextState = null;

                shadeInTimeLeft = SHADE_IN_TIME;

                // The same song resumes where it was paused. Any other song, or the same one when
                // it is not paused, restarts from the beginning. A state with no song pauses
                // playback.
                if (currentState.getSong() == lastSong && MediaPlayer.State == MediaState.Paused)
                {
                    MediaPlayer.Resume();
                }
                else if (currentState.getSong() != null)
                {
                    MediaPlayer.Stop();
                    MediaPlayer.Play(currentState.getSong());
                }
                else if (MediaPlayer.State == MediaState.Playing)
                {
                    MediaPlayer.Pause();
                }
            }
        }

        public State getState(string name)
        {
            return states.getValues(name);
        }

        public void onActivated()
        {
            foreach (State state in states.Values)
            {
                state.onActivated();
            }
        }

        public void update(GameTime gameTime) 
        {
            currentState.update(gameTime);
        }

        public void draw(GameTime gameTime) 
        {
            currentState.draw(gameTime);

            // Fade-in is checked first, so a fade-out requested during a fade-in waits until the
            // fade-in finishes.
            if (shadeInTimeLeft > 0)
            {
                // Both fades scale music volume with the shade. With 0.25 s left of a fade-in, the
                // shade alpha is 0.5 and the volume is half the music setting divided by 10.
                MediaPlayer.Volume = game.getMusicVolume() * (1 - shadeInTimeLeft / SHADE_IN_TIME) / 10;
                shade.setMaxAlpha(shadeInTimeLeft / SHADE_IN_TIME);
                shade.registerForDraw(new Vector4(0,0,1,1));
                ((BCComponentDrawer)BCTextureComponentDrawer.instance).draw(gameTime);
                // The timers count down in draw, so fades advance with draw calls rather than
                // update calls.
                shadeInTimeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else if (shadeOutTimeLeft > 0)
            {
                MediaPlayer.Volume = game.getMusicVolume() * (shadeOutTimeLeft / SHADE_OUT_TIME) / 10;
                shade.setMaxAlpha(1 - shadeOutTimeLeft / SHADE_OUT_TIME);
                shade.registerForDraw(new Vector4(0,0,1,1));
                ((BCComponentDrawer)BCTextureComponentDrawer.instance).draw(gameTime);
                shadeOutTimeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (shadeOutTimeLeft < 0)
                {
                    // Only flags the switch; the actual change waits for atFrameEnd.
                    switchState = true;
                }
            }
            else
            {
                MediaPlayer.Volume = game.getMusicVolume() / 10f;
            }
        }
    }
}
