/*
 * Spawns particles around recorded explosion points. Callers register up to 40 positions with
 * addExplosion. The particle system's init then places each new particle near a randomly chosen
 * one and sends it outward. reset empties the list only by zeroing the count, so old positions
 * stay in the array but are no longer picked.
 */
using System;
using SyveVel.Environment.Particles.Initializers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Environment.Particles;

namespace Starter.Match.Items.Homing {
    public class ExplosionParticleInitializer : BCFixedInitializer {
        private const float RADIUS = 2;
        private static Random randomGenerator = new Random();
        
        private const float SPEED = 2;

        /// <summary>
        /// Calls to addExplosion beyond this many are ignored until reset sets the count back to
        /// zero.
        /// </summary>
        private const int MAX_EXPLOSIONS = 40;
        private int explosionCount;
        private Vector3[] explosions = new Vector3[MAX_EXPLOSIONS];

        public ExplosionParticleInitializer() : base(Vector4.Zero, 2.5f, Color.White, 8, 16, 0.01f, 0.1f, Vector4.Zero, Vector4.Zero) {
        }
        
        public void addExplosion(Vector3 position) {
            // The bound check, store and increment run under a lock on this instance, so two
            // callers cannot write the same slot.
            lock(this) {
                if(explosionCount < MAX_EXPLOSIONS) {
                    explosions[explosionCount] = position;
                    explosionCount++;
                }
            }
        }

        public void reset() {
            explosionCount = 0;
        }
        
        public int count() {
            return explosionCount;
        }

        public override void init(ref BCParticle particle, float time) {
            base.init(ref particle, time);
            
            // Picks a recorded explosion uniformly, since Next(explosionCount) yields 0 to
            // count−1. With a count of 0 it returns 0, so slot 0 is read.
            Vector3 explosion = explosions[randomGenerator.Next(explosionCount)];
            Vector3 randomVector = Starter.Match.Util.TransformsUtil.getRandomVector();

            particle.position.X = explosion.X + randomVector.X * RADIUS;
            particle.position.Y = explosion.Y + randomVector.Y * RADIUS;
            particle.position.Z = explosion.Z + randomVector.Z * RADIUS;
            particle.position.W = 1;
            
            // Each axis gets its own random factor between SPEED and 2·SPEED. For example, an X
            // component of 0.5 with NextDouble 0.25 gives 0.5 × (2 + 0.5) = 1.25. W is 0 here
            // because velocity is a direction, while position W is 1.
            particle.velocity.X = randomVector.X * (SPEED + SPEED * (float)randomGenerator.NextDouble());
            particle.velocity.Y = randomVector.Y * (SPEED + SPEED * (float)randomGenerator.NextDouble());
            particle.velocity.Z = randomVector.Z * (SPEED + SPEED * (float)randomGenerator.NextDouble());
            particle.velocity.W = 0;
        }
    }
}
