/*
 * Drives one participant in a match. It owns a blob in the shared maze, a camera orbiting the maze
 * centre, and the maze's current orientation. Each update asks the commander, or a temporary
 * replacement, for steering deltas. It then rotates the maze frame, derives the blob's movement
 * direction, places the camera, updates the blob, and handles powerup use and pausing. OnActivated
 * only stores the viewport and flags a rebuild; the next update creates the camera and sky box, so
 * draw depends on update having run after activation.
 */
using System;
using SyveVel.Environment.Camera;
using SyveVel.Environment.Terrain;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Util.GlobalInfo;
using SyveVel.Util.RenderStates;
using Starter.Match.Items.Powerups;
using Starter.Match.Maze;
using Starter.Match.Blob;
using Starter.Match.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SyveVel.Common;
using SyveVel.Util;
using SyveVel.Util.FileSystem;

namespace Starter.Match.Players
{
    public class Player : DestinationResolver
    {
        /// <summary>
        /// Upper clamp for backOffset. It is also added to the camera's far plane, so the maze
        /// stays inside the view frustum even when the camera is fully backed off.
        /// </summary>
        public const float MAX_BACK_OFFSET = 50;
        /// <summary>
        /// Seconds of replacement control per unit of power. For example, setCommanderReplacement
        /// with power 2 gives 6 seconds.
        /// </summary>
        private const float COMMANDER_REPLACEMENT_TIME = 3;

        private int start;
        private int end;
        private Viewport viewport;
        private BCFirstPersonHumanCamera camera;
        private BCSuroundingBox surrounding;
        private TextureCube environment;
        
        /// <summary>
        /// Orbit angle of the camera in radians around the vertical axis. It accumulates without
        /// wrapping because only its sine and cosine are used.
        /// </summary>
        private float lookRadius;
        /// <summary>
        /// Extra camera distance beyond the maze's minimum camera distance, kept within
        /// 0..MAX_BACK_OFFSET by update.
        /// </summary>
        private float backOffset;
        
        /// <summary>
        /// Rebuilt every update from mazeFront, mazeUp and the maze bounding centre; draw and the
        /// commander read the value from the last update.
        /// </summary>
        private Matrix mazeTransform;
        /// <summary>
        /// mazeFront and mazeUp start along the world axes and are re-orthogonalised after every
        /// rotation, so together with their cross product they stay a perpendicular unit frame.
        /// </summary>
        private Vector3 mazeFront = Vector3.UnitX;
        private Vector3 mazeUp = Vector3.UnitY;

        private LogicMatch match;
        private LogicMaze maze;
        /// <summary>
        /// World down expressed in the maze's local frame; passed to the blob so it always falls
        /// toward screen-space down as the maze turns.
        /// </summary>
        private Vector3 movement;
        private float eyeDistance = 1.5f;

        private Color color;
        private string winMessage;
        private LogicBlob myBlob;
        
        private Commander commander;

        private Vector2 powerupStart;
        private Vector2 powerupSize;
        private Vector2 powerupBorderSize;
        private BCTransparencyRenderStrategy transparency = new BCTransparencyRenderStrategy(false);      
        private BCTextureDrawer powerupDrawer;
        private Texture2D[] powerupBorders;

        /// <summary>
        /// True after construction and after each OnActivated, so the camera is rebuilt with the
        /// current viewport's aspect ratio and far plane.
        /// </summary>
        private bool recreateCamera = true;

        /// <summary>
        /// Counts down in update; once it drops below zero the replacement commander is discarded
        /// and the regular commander steers again.
        /// </summary>
        private float commanderReplacementTimeLeft;
        private Commander commanderReplacement;

        public Player(int start, int end, Color color, string winMessage, TextureCube environment, LogicMatch match, LogicMaze maze, Commander commander, GraphicsDevice device)
        {
            this.start = start;
            this.end = end;
            this.environment = environment;
            this.match = match;
            this.maze = maze;
            this.commander = commander;
            this.color = color;
            this.winMessage = winMessage;

            // The blob receives the start and end node ids and the player colour, and is
            // registered with the maze so the maze tracks it.
            myBlob = new LogicBlob(maze, match, this, start, end, color.ToVector4());
            maze.addBlob(myBlob);

            powerupDrawer = new BCTextureDrawer(device, BCSampler.DEFAULT);

            // Six border textures indexed by powerup strength; draw indexes this array with
            // getPowerupStrength, so strength must stay within 0..5.
            powerupBorders = new Texture2D[6];
            for (int i = 0; i <= 5; i++)
            {
                powerupBorders[i] = BCFileSystem.instance.Load<Texture2D>("Content/gameAssets/Items/Icons/border_" + i);
            }
        }

        /// <summary>
        /// Lays out the powerup icon so it keeps a square shape on screen. The horizontal size is
        /// divided by the aspect ratio on wide viewports, and the vertical size is multiplied by it
        /// on tall ones. For ratio 16/9 (1.778): icon size is 0.0844 by 0.15, start is (0.775,
        /// -0.6), and the border is 0.0956 by 0.17. For ratio 0.75: icon size is 0.15 by 0.1125 and
        /// start is (0.6, -0.7).
        /// </summary>
        public void OnActivated(Viewport viewport)
        {
            this.viewport = viewport;
            recreateCamera = true;

            float ratio = viewport.AspectRatio;

            float borderSize = 0.15f;
            float references = 0.4f;
            float offset = 0.02f;

            if (ratio > 1)
            {
                powerupSize.Y = borderSize;
                powerupSize.X = powerupSize.Y / ratio;

                powerupStart.X = 1 - references / ratio;
                powerupStart.Y = -1 + references;

                powerupBorderSize.Y = powerupSize.Y + offset;
                powerupBorderSize.X = powerupBorderSize.Y / ratio;
            }
            else
            {
                powerupSize.X = borderSize;
                powerupSize.Y = powerupSize.X * ratio;

                powerupStart.X = 1 - references;
                powerupStart.Y = -(1 - references * ratio);

                powerupBorderSize.X = powerupSize.X + offset;
                powerupBorderSize.Y = powerupBorderSize.X * ratio;
            }
        }

        public Commander getCommander()
        {
            return commander;
        }

        public string getWinMessage()
        {
            return winMessage;
        }

        public LogicBlob getBlob()
        {
            return myBlob;
        }

        public LogicMaze getMaze()
        {
            return maze;
        }

        public int getStart()
        {
            return start;
        }

        public int getEnd()
        {
            return end;
        }

        public void update(GameTime gameTime, GraphicsDevice device)
        {
            // Read before the camera rebuild because it depends only on the viewport and is used
            // later to place the camera.
            float minCameraDistance = maze.getMinCameraDistance(viewport);
            
            if (recreateCamera)
            {
                recreateCamera = false;
                // The 1f factor forces floating-point division of the viewport size. The far plane
                // adds MAX_BACK_OFFSET to the maze's own far distance so the fully backed-off
                // camera still sees the whole maze.
                camera = new BCFirstPersonHumanCamera(Vector3.Forward, Vector3.Zero, MathHelper.PiOver4, 1f * viewport.Width / viewport.Height, 1, maze.getCamFarPlaneDistance(viewport) + MAX_BACK_OFFSET);
                surrounding = new BCSuroundingBox(device, camera, environment);
                // The maze is told about the viewport only when the camera is rebuilt, keeping
                // both in step.
                maze.onActivated(viewport);
            }

            // The timer is decremented before the null check. A replacement set with zero time
            // left is therefore cleared in the next update before it can steer.
            commanderReplacementTimeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (commanderReplacementTimeLeft < 0)
            {
                commanderReplacement = null;
            }

            float lookRadiusDelta, backOffsetDelta;
            Vector3 rotationAxis;
            float rotationAmmount, rotationLimitAmmount;

            // The replacement takes over only the steering outputs; attack and pause requests
            // below still come from the regular commander.
            if (commanderReplacement == null)
            {
                commander.getMazeTransform(gameTime, camera, maze, myBlob, mazeTransform, out lookRadiusDelta, out backOffsetDelta, out rotationAxis, out rotationAmmount, out rotationLimitAmmount);
            }
            else
            {
                commanderReplacement.getMazeTransform(gameTime, camera, maze, myBlob, mazeTransform, out lookRadiusDelta, out backOffsetDelta, out rotationAxis, out rotationAmmount, out rotationLimitAmmount);
            }

            // Rotation is first scaled by the slippery modulator, then raised by the speed-boost
            // fraction, and only an upper cap is applied. For example: 2 × 0.5 = 1, then 1 + 1 ×
            // 0.5 = 1.5, then capped to the limit if it exceeds it.
            rotationAmmount *= myBlob.gerSlipperyTurnModulator();
            rotationAmmount += rotationAmmount * myBlob.gerSpeedBoostModulator();
            if (rotationAmmount > rotationLimitAmmount) rotationAmmount = rotationLimitAmmount;

            lookRadius += lookRadiusDelta;
            backOffset += backOffsetDelta;
            if (backOffset < 0) backOffset = 0;
            if (backOffset > MAX_BACK_OFFSET) backOffset = MAX_BACK_OFFSET;

            // A near-zero axis skips the rotation entirely, since normalising a zero vector would
            // produce an invalid axis.
            if (Vector3.Distance(rotationAxis, Vector3.Zero) > 0.01f)
            {
                rotationAxis.Normalize();
                // The angle is the rate times the frame seconds, so rotationAmmount is treated as
                // radians per second.
                Matrix rotationMatrix = Matrix.CreateFromAxisAngle(rotationAxis, rotationAmmount * (float)gameTime.ElapsedGameTime.TotalSeconds);

                mazeFront = Vector3.TransformNormal(mazeFront, rotationMatrix);
                mazeFront.Normalize();

                mazeUp = Vector3.TransformNormal(mazeUp, rotationMatrix);
                mazeUp.Normalize();

                // Recomputing right from up and front, then up from front and right, removes the
                // floating-point drift that would otherwise slowly skew the frame away from
                // perpendicular.
                Vector3 mazeRight = Vector3.Cross(mazeUp, mazeFront);
                mazeRight.Normalize();
                mazeUp = Vector3.Cross(mazeFront, mazeRight);
                mazeUp.Normalize();
            }

            //object
            mazeTransform = BCMathUtil.createChangeOfFrame(maze.bounding.getTransformedBounding().Center, mazeFront, mazeUp);

            // The inverse transform maps world down into the maze's own coordinates; normalising
            // keeps the blob's movement a pure direction.
            movement = Vector3.TransformNormal(Vector3.Down, Matrix.Invert(mazeTransform));
            movement.Normalize();
           
            //camera
            Vector3 position = new Vector3((float)Math.Cos(lookRadius), 1, (float)Math.Sin(lookRadius));
            // The y component is fixed at 1 while x and z trace the unit circle, so the camera
            // always sits 45 degrees above the horizontal. For example, lookRadius 0 gives (0.707,
            // 0.707, 0).
            position.Normalize();

            // The camera sits on that direction at minCameraDistance plus backOffset from the maze
            // centre.
            camera.position = maze.bounding.getTransformedBounding().Center + position * (minCameraDistance + backOffset);

            // The camera looks straight back at the maze centre.
            camera.look = -position;

            // Because the camera elevation is fixed at 45 degrees, look is never parallel to world
            // up, so this cross product never degenerates.
            camera.right = Vector3.Cross(Vector3.UnitY, camera.look);
            camera.right.Normalize();

            camera.up = Vector3.Cross(camera.look, camera.right);
            camera.up.Normalize();

            camera.update(gameTime);
            // The blob is updated after mazeTransform and movement are rebuilt, so it moves along
            // this frame's orientation.
            myBlob.update(gameTime, movement);
            
            // A value of -1 means no attack was requested this frame.
            int playerIndex = commander.getAttackedPlayer();

            if (playerIndex != -1)
            {
                Powerup powerup = myBlob.getPowerup();

                Player attackedPlayer = match.getPlayer(playerIndex);
				
				if(powerup != null)
				{
					// Speed and solve powerups fire even when the target is missing or is this
					// player; any other powerup needs a different, existing player. In both
					// branches the powerup is cleared after execute, so it is used once.
					if(powerup == PowerupRepository.instance.powerup_speed || powerup == PowerupRepository.instance.powerup_solve)
					{
						powerup.execute(this, attackedPlayer, myBlob.getPowerupStrength());
						myBlob.setPowerup(null);
					}
					else if ((attackedPlayer != null) && (attackedPlayer != this))      
					{
						powerup.execute(this, attackedPlayer, myBlob.getPowerupStrength());
                        myBlob.setPowerup(null);
					}
				}

                //IMPORTANT do not put anything relating to attackedPlayer after executing the first powerup or the game might crash(attackedPlayer.getDestination() might return wrong data)
            }

            // Pause requests come from the regular commander, even while a replacement steers.
            if (commander.getPaused())
            {
                match.pause(this);
            }

			// Holding A raises and holding S lowers eyeDistance by 0.25 per second. The keyboard
			// is read directly, independent of the commander.
			KeyboardState state = Keyboard.GetState();
			if(state.IsKeyDown(Keys.A))
			{
				eyeDistance += 0.25f * (float) gameTime.ElapsedGameTime.TotalSeconds;
			}
			if(Keyboard.GetState().IsKeyDown(Keys.S))
			{
				eyeDistance -= 0.25f * (float) gameTime.ElapsedGameTime.TotalSeconds;
			}
        }

        public void draw(GameTime gameTime, GraphicsDevice device)
        {
            // View and projection are stored in global matrix slots 1 and 2 before anything is
            // drawn, so the sky box and maze draw with this player's camera.
            BCGlobalInfo.instance.setMatrix(1, camera.getViewMatrix(-1));
            BCGlobalInfo.instance.setMatrix(2, camera.getProjectionMatrix(-1));

            // This player's viewport is set first so every following draw lands in its screen
            // area.
            device.Viewport = viewport;

            // The order is sky box, subclass hook, HUD, then maze.
            surrounding.draw(gameTime, 0);
            onDraw(gameTime, device, mazeTransform);

            // The HUD icons are drawn between push and pop of the transparency strategy so its
            // render state does not leak into the maze draw.
            transparency.push(device);

            powerupDrawer.setColorBase(Color.White);
            // The icon is drawn untinted, then the slightly larger border is drawn over it in the
            // player's colour, chosen by current powerup strength.
            powerupDrawer.drawTexture(myBlob.getPowerupIcon(), powerupStart, powerupSize);
            powerupDrawer.setColorBase(color);
            powerupDrawer.drawTexture(powerupBorders[myBlob.getPowerupStrength()], powerupStart, powerupBorderSize);
		  
            transparency.pop(device);
		
            maze.draw(device, gameTime, mazeTransform, camera);
        }

        /// <summary>
        /// The destination reported to other code is the blob's current end node.
        /// </summary>
        public int getDestination()
        {
            return myBlob.getCurrentEndNode();
        }

        /// <summary>
        /// Extension point for subclasses; it runs after the sky box and before the HUD and maze.
        /// </summary>
        protected virtual void onDraw(GameTime gameTime, GraphicsDevice device, Matrix mazeTransform)
        {
        }
        
        /// <summary>
        /// Sets a commander that steers instead of the regular one for power × 3 seconds, and
        /// returns that duration.
        /// </summary>
        public float setCommanderReplacement(Commander commander, int power)
        {
            commanderReplacement = commander;

            commanderReplacementTimeLeft = power * COMMANDER_REPLACEMENT_TIME;

            return commanderReplacementTimeLeft;
        }
    }
}
