using System.Linq;
using Microsoft.Xna.Framework;

namespace SyveVel.AI.FSM
{
    /// <summary>
    /// Generic class allowing set different state machine such as different actors or references (
    /// e.g, the same class can serve ofr an npc or to the main character of the game or for a monster).
    /// </summary>
    /// <typeparam name="T">the entity the class is intedented to serve.</typeparam>
    public abstract class BCState<T>
    {
        /// <summary>
        /// when the state machine enter into this state call this function(just once per time)
        ///  </summary>
        /// <param name="entity"> the owner of the state machine.</param>
        public abstract void enter(T entity);

        /// <summary>
        /// when the state machine enter into this state call this function(recurrently at the rhythm of the game)
        ///  </summary>
        ///   <param name="entity"> the owner of the state machine.</param>
        /// <param name="time">the object to know the amount of time this update was called after the
        /// latest update call. the amount of time from the start of the execution.
        /// amount of time it was spend the previously frame, etc.</param>
        public abstract void execute(T entity, GameTime time);

        /// <summary>
        /// when the state machine exit this state call this function (just one time per time) 
        ///  </summary>
        ///   <param name="entity"> the owner of the state machine.</param>
        public abstract void exit(T entity);

        /// <summary>
        /// this function allow the entities in the game respond to the messgaes they receive from other
        /// entities or the main loop of the game. this function alert to the message object this can fit
        /// into any kind of object.
        /// </summary>
        /// <param name="entity"> receptor of the message.</param>
        /// <param name="timeOfDispatch">time remains until this message is received.</param>
        /// <param name="telegram">the object containing the message.</param>
        /// <returns></returns>
        public virtual bool onMessage(T entity, GameTime timeOfDispatch, BCTelegram telegram)
        {
            // By default the message is not handled.
            return false;
        }
    }
}
