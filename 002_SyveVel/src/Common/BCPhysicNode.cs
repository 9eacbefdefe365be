using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SyveVel.Util;

namespace SyveVel.Common
{
    /// <summary>
    /// Nó estático do espaço de objectos
    /// NÃO THREAD-SAFE
    /// 
    /// Requests para alterar derivadas são efectuadas de forma thread-safe:
    ///     método(valor) -> x = valor
    ///     método() -> x = variável
    /// 
    /// Cálculo da transformação do objecto num tempo futuro também é thread safe.
    /// O facto de um nó calcular em paralelo com o thread principal gera alguns problemas para cálculos físicos.
    /// Porque os calculos físicos dependem do valor actual da transformação. Para resolver esse problema,
    /// os nós físicos têm uma variável de estado que indica se é desejavel ou não que o nó fique parado.
    /// 
    /// Portanto:
    /// -> Forças hipotéticas não estão activas quando o nó está parado!
    /// </summary>
    public class BCPhysicNode : BCMovingNode, BCNode
    {
        /// <summary>
        /// Public and mutable; it scales drag only when the node is built or setDrag is called, so
        /// changing it later does not affect drag values already set.
        /// </summary>
        public static float GRAVITY = 9.8f;

        /// <summary>
        /// Cache para guardar forças contantes a aplicar por este nó.
        /// </summary>
        private BCPooledLinkedList<Vector3> constantForceRequests = new BCPooledLinkedList<Vector3>();

        /// <summary>
        /// Cache para guardar forças obsoletas 
        /// </summary>
        private BCPooledLinkedList<Vector3> constantForceRemoveRequests = new BCPooledLinkedList<Vector3>();

        /// <summary>
        /// Lista com as forças contantes a aplicar por este nó.
        /// </summary>
        private BCPooledLinkedList<Vector3> constantExternalForces = new BCPooledLinkedList<Vector3>();

        /// <summary>
        /// Cache para guardar forças dinâmicas
        /// </summary>
        private BCPooledLinkedList<Vector3> dynamicForceRequests = new BCPooledLinkedList<Vector3>(4);

        /// <summary>
        /// Cache para guardar o tempo de vida das forças dinâmicas
        /// </summary>
        private BCPooledLinkedList<float> dynamicExternalForcesTimeLeftRequests = new BCPooledLinkedList<float>(4);
        
        /// <summary>
        /// Lista com as forças dinâmicas a aplicar por este nó.
        /// </summary>
        private BCPooledLinkedList<Vector3> dynamicExternalForces = new BCPooledLinkedList<Vector3>(4);

        /// <summary>
        /// Lista com o tempo restante das forças dinâmicas a aplicar por este nó.
        /// </summary>
        private BCPooledLinkedList<float> dynamicExternalForcesTimeLeft = new BCPooledLinkedList<float>(4);

        private Vector3 acceleration;

        /// <summary>
        /// Velocidade actual do nó devido a acção do utilizador
        /// </summary>
        private Vector3 velocityUser;

        /// <summary>
        /// Velocidade actual do nó devido a acção da física
        /// </summary>
        private Vector3 velocityExternal;
        
        /// <summary>
        /// Velocidade forçada pelo utilizador
        /// </summary>
        private bool velocityUpdated;
        private Vector3 velocityRequest;

        /// <summary>
        /// Tempo necessário em que a velocidade do nó é muito baixa para ser considerado em repouso
        /// </summary>
        private float restNecessaryTime;

        /// <summary>
        /// Tempo restante para entrar em repouso
        /// </summary>
        private float inRest;
        /// <summary>
        /// Stored squared so the rest test compares squared lengths and needs no square root.
        /// </summary>
        private float restMinVelocitySQ;

        private Matrix currentTransform;

        /// <summary>
        /// Each Updated/Request pair buffers a setter; the value takes effect only when
        /// updatePhysicAttributes runs inside calculateFutureTransform.
        /// </summary>
        private bool maxVelocityUpdated;
        private float maxVelocityRequest;

        private bool massUpdated;
        private float massRequest;

        private bool dragUpdated;
        private float dragRequest;


        private bool userDesiredForceUpdated;
        private Vector3 userDesiredForceRequest;
        private bool userDesiredForceUVUpdated;
        private Vector3 userDesiredForceUVRequest;

        /// <summary>
        /// Velocidade limite do objecto
        /// </summary>
        private float maxVelocity;

        private float maxVelocitySquared;

        /// <summary>
        /// Massa do objecto
        /// </summary>
        private float mass;

        /// <summary>
        /// Atrito do objecto
        /// </summary>
        private float drag;

        /// <summary>
        /// Aceleração desejada pelo utilizador
        /// </summary>
        private Vector3 userDesiredForce;
        private Vector3 userDesiredForceUV;

        private bool forceTransform;
        private Matrix forcedTransfrom;

        
        /// <summary>
        /// Velocity requests are used only to count time toward rest, and only when they are slower
        /// than the rest speed; the value is never copied into the node's velocity.
        /// </summary>
        public void setVelocity(Vector3 realVelocity)
        {
            this.velocityRequest = realVelocity;
            velocityUpdated = true;
        }

        public Vector3 getVelocity()
        {
            return velocityUser + velocityExternal;
        }

        /// <summary>
        /// Request thread-safe
        /// Adiciona uma força constante
        /// </summary>
        /// <param name="force"></param>
        public void addConstantForce(Vector3 force)
        {
            constantForceRequests.AddLast(force);
        }
        
        /// <summary>
        /// Request thread-safe
        /// Remove uma força
        /// </summary>
        /// <param name="force"></param>
        public void removeConstantForce(Vector3 force)
        {
            constantForceRemoveRequests.AddLast(force);
        }

        /// <summary>
        /// Applies queued additions and then queued removals, and returns true if either queue had
        /// entries so the caller can wake the node from rest.
        /// </summary>
        private bool updateConstantForces()
        {
            bool updated = false;
            while (constantForceRequests.Count() > 0)
            {
                updated = true;
                LinkedListNode<Vector3> newForce = constantForceRequests.First();
                constantExternalForces.AddLast(newForce.Value);
                constantForceRequests.Remove(newForce);
            }
            LinkedListNode<Vector3> removeNode = null;
            while (constantForceRemoveRequests.Count() > 0)
            {
                updated = true;
                LinkedListNode<Vector3> forceRequest = constantForceRemoveRequests.First();
                LinkedListNode<Vector3> force = constantExternalForces.First();
                // Removes only the first force equal to the request, so a force added twice needs
                // two removals; a request that matches nothing is simply dropped.
                while (force != null)
                {
                    if (force.Value.Equals(forceRequest.Value))
                    {
                        removeNode = force;
                    }
                    force = force.Next;
                    if (removeNode != null)
                    {
                        constantExternalForces.Remove(removeNode);
                        removeNode = null;
                        break;
                    }
                }
                constantForceRemoveRequests.Remove(forceRequest);
            }
            return updated;
        }

        /// <summary>
        /// Request thread-safe
        /// Adiciona uma força dinâmica
        /// </summary>
        /// <param name="force"></param>
        public void addDynamicForce(Vector3 force, float duration)
        {
            dynamicForceRequests.AddLast(force);
            dynamicExternalForcesTimeLeftRequests.AddLast(duration);
        }
        
        /// <summary>
        /// The force and duration queues are filled in pairs by addDynamicForce and drained in
        /// pairs here, so the two stay the same length.
        /// </summary>
        private bool updateDynamicForces(GameTime time)
        {
            bool updated = false;
            while (dynamicForceRequests.Count() > 0)
            {
                updated = true;
                LinkedListNode<Vector3> newForce = dynamicForceRequests.First();
                LinkedListNode<float> newForceDuration = dynamicExternalForcesTimeLeftRequests.First();
                dynamicExternalForces.AddLast(newForce.Value);
                dynamicExternalForcesTimeLeft.AddLast(newForceDuration.Value);
                dynamicForceRequests.Remove(newForce);
                dynamicExternalForcesTimeLeftRequests.Remove(newForceDuration);
            }
            return updated;
        }

        /// <summary>
        /// Request thread-safe
        /// Velocidade limite do objecto
        /// </summary>
        /// <param name="maxVelocity"></param>
        public void setMaxVelocity(float maxVelocity)
        {
            this.maxVelocityRequest = maxVelocity;
            this.maxVelocityUpdated = true;
        }

        /// <summary>
        /// Request thread-safe
        /// Massa do objecto
        /// </summary>
        /// <param name="mass"></param>
        public void setMass(float mass)
        {
            this.massRequest = mass;
            this.massUpdated = true;
        }

        public float getMass()
        {
            return mass;
        }

        /// <summary>
        /// Request thread-safe
        /// Atrito do objecto
        /// </summary>
        /// <param name="drag"></param>
        public void setDrag(float drag)
        {
            // Drag is stored already multiplied by GRAVITY, the same as in the constructor.
            this.dragRequest = drag * GRAVITY;
            this.dragUpdated = true;
        }

        /// <summary>
        /// Request thread-safe
        /// Aceleração desejada pelo utilizador
        /// </summary>
        /// <param name="userDesiredForce"></param>
        public void setUserDesiredForce(Vector3 userDesiredForce)
        {
            this.userDesiredForceRequest = userDesiredForce;
            this.userDesiredForceUpdated = true;
        }

        /// <summary>
        /// Request thread-safe
        /// Versor indicando direcção da força
        /// </summary>
        /// <param name="userDesiredForceUV"></param>
        public void setUserDesiredForceUV(Vector3 userDesiredForceUV)
        {
            this.userDesiredForceUVRequest = userDesiredForceUV;
            this.userDesiredForceUVUpdated = true;
        }

        private void updatePhysicAttributes()
        {
            if (maxVelocityUpdated)
            {
                this.maxVelocity = maxVelocityRequest;
                this.maxVelocitySquared = maxVelocityRequest * maxVelocityRequest;
                this.maxVelocityUpdated = false;
            }
            if (massUpdated)
            {
                this.mass = massRequest;
                this.massUpdated = false;
            }
            if (dragUpdated)
            {
                this.drag = dragRequest;
                this.dragUpdated = false;
            }
            if (userDesiredForceUpdated)
            {
                this.userDesiredForce = userDesiredForceRequest;
                this.userDesiredForceUpdated = false;
            }
            if (userDesiredForceUVUpdated)
            {
                this.userDesiredForceUV = userDesiredForceUVRequest;
                this.userDesiredForceUVUpdated = false;
            }
        }

        public float getMaxVelocity()
        {
            // Returns the value from the squared field, which is the same as maxVelocity up to
            // rounding.
            return (float)Math.Sqrt(maxVelocitySquared);
        }

        /// <summary>
        /// Once set, the override is never cleared in this class, so every later calculation
        /// returns this matrix and keeps the node awake.
        /// </summary>
        public void overrideTransform(Matrix forcedFutureTransfrom)
        {
            lock (this)
            {
                this.forceTransform = true;
                this.forcedTransfrom = forcedFutureTransfrom;
            }
        }

        /// <summary>
        /// Cria um nó de movimento físico
        /// </summary>
        /// <param name="position"></param>
        /// <param name="mass"></param>
        /// <param name="maxVelocity"></param>
        /// <param name="drag"></param>
        /// <param name="restNecessaryTime"></param>
        /// <param name="restMinVelocity"></param>
        public BCPhysicNode(Vector3 position, float mass, float maxVelocity, float drag, float restNecessaryTime, float restMinVelocity)
        {
            this.currentTransform = Matrix.CreateTranslation(position);
            this.mass = mass;
            this.maxVelocity = maxVelocity;
            this.maxVelocitySquared = maxVelocity * maxVelocity;
            this.drag = drag * GRAVITY;
            this.restNecessaryTime = restNecessaryTime;
            this.restMinVelocitySQ = restMinVelocity * restMinVelocity;
        }

        public void setTransform(Matrix transform)
        {
            this.currentTransform = transform;
        }

        public Matrix getTransform()
        {
            return currentTransform;
        }

        /// <summary>
        /// Returns the next transform without storing it; currentTransform moves only through
        /// setTransform.
        /// </summary>
        public Matrix calculateFutureTransform(GameTime gameTime)
        {
            lock (this)
            {
                if (forceTransform)
                {
                    inRest = restNecessaryTime;
                    return forcedTransfrom;
                }

                // Rest time only counts down on frames where a slow velocity request was made;
                // forces, a user force or zero drag reset it to the full time.
                if (velocityUpdated && velocityRequest.LengthSquared() < restMinVelocitySQ)
                {
                    inRest -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    velocityUpdated = false;
                }
                if (updateConstantForces())
                {
                    inRest = restNecessaryTime;
                }
                if (updateDynamicForces(gameTime))
                {
                    inRest = restNecessaryTime;
                }
                if (userDesiredForce.LengthSquared() > 0)
                {
                    inRest = restNecessaryTime;
                }
                if (drag == 0)
                {
                    inRest = restNecessaryTime;
                }
                // Buffered attribute changes take effect here, after the wake checks, so the wake
                // checks use the previous frame's user force and drag.
                updatePhysicAttributes();
                // While resting, queued forces are still taken in, but no motion is integrated.
                if (inRest < 0)
                {
                    return currentTransform;
                }

                LinkedListNode<Vector3> nextForce = constantExternalForces.First();
                while (nextForce != null)
                {
                    // Constant forces act for the whole frame; with mass 2, a force of 4 adds 2
                    // per second to the velocity.
                    velocityExternal = BCPhysicsUtil.getVelocity(velocityExternal, nextForce.Value / mass, (float)gameTime.ElapsedGameTime.TotalSeconds);
                    acceleration += nextForce.Value;
                    nextForce = nextForce.Next;
                }
                LinkedListNode<Vector3> removeNode = null;
                LinkedListNode<float> removeDurationNode = null;
                nextForce = dynamicExternalForces.First();
                LinkedListNode<float> nextForceDuration = dynamicExternalForcesTimeLeft.First();
                while (nextForce != null)
                {
                    double usedTime = gameTime.ElapsedGameTime.TotalSeconds;
                    // A dynamic force acts only for the time it has left; with 0.01 s left in a
                    // 0.016 s frame, it acts for 0.01 s and then expires.
                    if (usedTime > nextForceDuration.Value)
                    {
                        usedTime = nextForceDuration.Value;
                        nextForceDuration.Value = 0;
                    }
                    else
                    {
                        nextForceDuration.Value -= (float)usedTime;
                    }
                    if (nextForceDuration.Value < BCMathUtil.EPSILON)
                    {
                        removeNode = nextForce;
                        removeDurationNode = nextForceDuration;
                    }
                    velocityExternal = BCPhysicsUtil.getVelocity(velocityExternal, nextForce.Value / mass, (float)usedTime);
                    nextForce = nextForce.Next;
                    nextForceDuration = nextForceDuration.Next;
                    // The node is removed after the iterator has moved on, so removing it does not
                    // break the traversal.
                    if (removeNode != null)
                    {
                        dynamicExternalForces.Remove(removeNode);
                        dynamicExternalForcesTimeLeft.Remove(removeDurationNode);
                        removeNode = null;
                    }
                }
                // Without user force, user velocity is handed to external velocity, so it coasts
                // and is slowed by drag.
                if (userDesiredForce == Vector3.Zero)
                {
                    velocityExternal += velocityUser;
                    velocityUser = Vector3.Zero;
                }
                if (userDesiredForce != Vector3.Zero)
                {
                    velocityUser = BCPhysicsUtil.getVelocity(velocityUser, userDesiredForce / mass, (float)gameTime.ElapsedGameTime.TotalSeconds);
                    float restMaxVel = velocityUser.Length();

                    if (restMaxVel > maxVelocity)
                    {
                        restMaxVel = maxVelocity;
                    }

                    // The user velocity keeps its speed, capped at maxVelocity, but points along
                    // the unit vector from setUserDesiredForceUV.
                    velocityUser = userDesiredForceUV * restMaxVel;
                }
                if (drag > 0)
                {
                    float speed = velocityExternal.Length();
                    // When external velocity is zero, this divides by zero and velv becomes NaN.
                    Vector3 velv = velocityExternal / speed;
                    // Drag scales with how far the motion points downward; horizontal or upward
                    // motion gets no drag.
                    float dragSpeedVelocity = drag * (float)System.Math.Max(Vector3.Dot(Vector3.Down, velv), 0);
                    Vector3 nextVelocityTemp = BCPhysicsUtil.getVelocity(velocityExternal, -velv * dragSpeedVelocity, (float)gameTime.ElapsedGameTime.TotalSeconds);
                    // If drag would reverse the direction in a single step, the velocity is set to
                    // zero instead of overshooting.
                    if (Vector3.Dot(velocityExternal, nextVelocityTemp) > 0)
                    {
                        velocityExternal = nextVelocityTemp;
                    }
                    else
                    {
                        velocityExternal = Vector3.Zero;
                    }
                }
                Vector3 nextPosition = BCPhysicsUtil.getPosition(BCMathUtil.extractPosition(currentTransform), velocityExternal + velocityUser, (float)gameTime.ElapsedGameTime.TotalSeconds);
                // Only the translation is kept, so any rotation or scale in currentTransform is
                // lost.
                return Matrix.CreateTranslation(nextPosition);
            }
        }
    }
}
