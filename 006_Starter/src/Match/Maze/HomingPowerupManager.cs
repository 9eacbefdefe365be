/*
 * Keeps the live homing powerups for the maze and defers every change to that set until
 * atFrameEnd. addHomingPowerup queues new powerups. update runs each live one and queues those
 * that report false for removal. atFrameEnd first drops the removed ones and then appends the
 * queued ones, so the live list does not change while update or drawing walk it.
 */
using SyveVel.Environment.Camera;
using SyveVel.Environment.Light;
using SyveVel.Environment.Mesh;
using SyveVel.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Starter.Match.Items;
using Starter.Match.Items.Homing;
using Starter.Match.Players;
using Starter.Match.Util;
using System;
using System.Collections.Generic;

namespace Starter.Match.Maze
{
    public class HomingPowerupManager
    {
        private BCPooledLinkedList<HomingPowerup> activePowerups = new BCPooledLinkedList<HomingPowerup>();
        private BCPooledLinkedList<HomingPowerup> powerupsToAdd = new BCPooledLinkedList<HomingPowerup>();
        /// <summary>
        /// Holds list nodes rather than powerups, so removal needs no search of activePowerups.
        /// </summary>
        private BCPooledLinkedList<LinkedListNode<HomingPowerup>> powerupsToRemove = new BCPooledLinkedList<LinkedListNode<HomingPowerup>>();

        public HomingPowerupManager()
        {
        }

        public void addHomingPowerup(HomingPowerup powerup)
        {
            powerupsToAdd.AddLast(powerup);
        }

        public void update(GameTime gameTime) 
        {
            for (LinkedListNode<HomingPowerup> powerup = activePowerups.First(); powerup != null; )
            {
                LinkedListNode<HomingPowerup> next = powerup.Next;

                if (!powerup.Value.update(gameTime))
                {
                    addUnrepeated(powerup);
                }

                powerup = next;
            }
        }

        /// <summary>
        /// A linear scan, so a node reported finished by several update calls before atFrameEnd is
        /// still queued once.
        /// </summary>
        private void addUnrepeated(LinkedListNode<HomingPowerup> toRemove)
        {
            for (LinkedListNode<LinkedListNode<HomingPowerup>> node = powerupsToRemove.First(); node != null; node = node.Next)
            {
                if (node.Value == toRemove)
                {
                    return;
                }
            }
            powerupsToRemove.AddLast(toRemove);
        }

        public void registerPowerupsForDraw(Matrix mazeTransform, BCCamera camera)
        {
            for (LinkedListNode<HomingPowerup> powerup = activePowerups.First(); powerup != null; powerup = powerup.Next)
            {
                powerup.Value.registerForDraw(mazeTransform, camera);
            }
        }

        public void atFrameEnd() 
        {
            // Removals run before additions, and a newly added powerup is first updated on the
            // update call after this one.
            while (powerupsToRemove.Count() > 0)
            {
                LinkedListNode<LinkedListNode<HomingPowerup>> node = powerupsToRemove.First();
                activePowerups.Remove(node.Value);
                powerupsToRemove.Remove(node);
            }

            while (powerupsToAdd.Count() > 0)
            {
                LinkedListNode<HomingPowerup> node = powerupsToAdd.First();
                activePowerups.AddLast(node.Value);
                powerupsToAdd.Remove(node);
            }
        }
    }
}
