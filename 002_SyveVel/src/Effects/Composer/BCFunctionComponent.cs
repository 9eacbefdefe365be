/*
 * Describes one function as a name plus its input, output and input-output parameter lists.
 */
using System;
using System.Collections.Generic;

namespace SyveVel.Effects.Composer
{
    public class BCFunctionComponent
    {
        public List<BCParam> inoutParams = new List<BCParam>();
        public List<BCParam> inParams = new List<BCParam>();
        public List<BCParam> outParams = new List<BCParam>();
        public String name;
    }
}
