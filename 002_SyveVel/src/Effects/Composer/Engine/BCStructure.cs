using System.Collections.Generic;

namespace SyveVel.Effects.Composer.Engine
{
    /// <summary>
    /// Holds the parameters that make up one structure's members.
    /// </summary>
    public class BCStructure
    {
        public List<BCParam> members = new List<BCParam>();
    }
}
