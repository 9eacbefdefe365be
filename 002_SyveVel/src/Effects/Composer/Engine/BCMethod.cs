/*
 * Holds an ordered, editable sequence of instruction lines for one method.
 */
using System.Collections.Generic;

namespace SyveVel.Effects.Composer.Engine
{
    public class BCMethod
    {
        public LinkedList<BCInstruction> instructions = new LinkedList<BCInstruction>();
    }
}
