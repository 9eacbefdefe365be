/*
 * Drives an AI player by running a state that picks a destination node each frame, and by timing
 * when to use a held powerup against another blob. getMazeTransform updates the current state,
 * resets it to the search-for-solution state when the decision timer runs out or the state asks to
 * change, passes the state's result to setDestination, and leaves the maze transform to the base
 * commander. init must run first, since it creates the state and starts both timers.
 */
using System;
using SyveVel.Common;
using SyveVel.Environment.Camera;
using SyveVel.Util.Sort.Graph;
using Starter.Match.Maze;
using Microsoft.Xna.Framework;
using Starter.Match.Items.Powerups;
using Starter.Match.Blob;
using SyveVel.Util;

namespace Starter.Match.Players.AI
{
    public class AIDecisionCommander : AICommander
    {
        private static Random random = new Random();
        private const float ATTACK_TIME = 10.0f;

        private Player player;

        private AIState currentState;
        private AISearchForSolutionState searchSolutionState;

        /// <summary>
        /// Seconds between forced resets of the search state; changeDecisionTimeTimeLeft counts
        /// down to it.
        /// </summary>
        private float changeDecisionTime;
        private float changeDecisionTimeTimeLeft;

        /// <summary>
        /// Random delay in [0, ATTACK_TIME) seconds, which counts down only while the blob holds a
        /// powerup.
        /// </summary>
        private float attackTimeLeft;

        public AIDecisionCommander()
        {
        }

        public void init(Player player, int maxSight, int stepsBeforeThink, float searchTime, float changeDecisionTime)
        {
            this.player = player;
            base.init(player.getStart());

            this.changeDecisionTime = changeDecisionTime;
            this.changeDecisionTimeTimeLeft = changeDecisionTime;

            searchSolutionState = new AISearchForSolutionState(player, maxSight, stepsBeforeThink, searchTime);
            currentState = searchSolutionState;
            currentState.reset();

            attackTimeLeft = ATTACK_TIME * (float)random.NextDouble();
        }

        public override void getMazeTransform(GameTime gameTime, BCCamera camera,
            LogicMaze maze, LogicBlob myBlob, 
            Matrix lastMazeTransform,
            out float lookRadiusDelta, out float backOffsetDelta,
            out Vector3 rotationAxis, out float rotationAmmount, out float maxRotationAmmount)
        {
            int result;
            bool changeState;
            // result is read before any reset, so on the frame the timer expires the old state's
            // choice is still used as the destination.
            currentState.update(gameTime, out result, out changeState);

            changeDecisionTimeTimeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (changeDecisionTimeTimeLeft < 0.0f || changeState)
            {
                changeDecisionTimeTimeLeft = changeDecisionTime;
                currentState = searchSolutionState;
                currentState.reset();
            }

            setDestination(result);

            // decrement to okay time to attack
            if (player.getBlob().getPowerup() != null)
            {
                attackTimeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            base.getMazeTransform(gameTime, camera, maze, myBlob, lastMazeTransform, out lookRadiusDelta, out backOffsetDelta,
                out rotationAxis, out rotationAmmount, out maxRotationAmmount);
        }

        /// <summary>
        /// Once the delay has run out and a powerup is held, speed and solve powerups return 0
        /// without restarting the timer. Any other powerup restarts the timer and targets the other
        /// blob closest to its own destination, returned as its index in the maze's blob list with
        /// the AI's own blob counted. With no other blob the result stays 0; in all other cases the
        /// base decides.
        /// </summary>
        public override int getAttackedPlayer()
        {
            Powerup powerup = player.getBlob().getPowerup();
            if (attackTimeLeft < 0.0f && powerup != null)
            {
                if (powerup == PowerupRepository.instance.powerup_speed || powerup == PowerupRepository.instance.powerup_solve)
                {
                    return 0;
                }

               attackTimeLeft = ATTACK_TIME * (float)random.NextDouble();

               float minDistance = float.PositiveInfinity;
               int minId = 0, idCount = 0;
               BCPooledListIterator<LogicBlob> it = player.getMaze().popBlobsIterator();
               while (!it.hasEnded())
               {
                   // Squared distances are enough for the comparison; for example, blobs 3 and 5
                   // units from their goals compare as 9 and 25.
                   if (it.getValue() != player.getBlob() && Vector3.DistanceSquared(it.getValue().getPosition(), it.getValue().getDestination()) < minDistance)
                   {
                       minDistance = Vector3.DistanceSquared(it.getValue().getPosition(), it.getValue().getDestination());
                       minId = idCount;
                   }

                   idCount++;
                   it.next();
               }
               // The pooled iterator goes back to the maze's list before the target is returned.
               player.getMaze().pushBlobsIterator(it);

               return minId;
            }

            return base.getAttackedPlayer();
        }

        /// <summary>
        /// The state is notified before the base commander.
        /// </summary>
        public override void onDestinationReached()
        {
            currentState.onDestinationReached();
            base.onDestinationReached();
        }

        public override void onControledRelease()
        {
            currentState.onAutomaticRelease();
            base.onControledRelease();
        }
    }
}
