/*
 * Adapter that adds a parameter to an instruction list, given a global-info index.
 */
using System.Collections.Generic;

namespace SyveVel.Effects.Composer.Engine
{
    public interface BCParamAdapter
    {
        void addParam(LinkedList<BCInstruction> insts, int globalinfoIndex);
    }
}
