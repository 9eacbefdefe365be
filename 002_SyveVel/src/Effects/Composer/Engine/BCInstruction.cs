/*
 * Wraps one line of shader source in a mutable holder that header-rewriting code edits in place;
 * ToString returns the line unchanged.
 */
using System;

namespace SyveVel.Effects.Composer.Engine
{
    public class BCInstruction
    {
        public String instruction;

        public BCInstruction(String instruction)
        {
            this.instruction = instruction;
        }

        public override string ToString()
        {
            return instruction;
        }
    }
}
