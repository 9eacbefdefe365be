using SyveVel.Script;
using SyveVel.Effects.Composer;
using SyveVel.Util;
using SyveVel.Util.GlobalInfo;
using System.Collections.Generic;

namespace Insulin.Scene.Conditions.EffectBuilding
{
    /// <summary>
    /// Class responsible for mixing effect builders, to use
    /// as few render passes as possible.
    /// </summary>
    /// <typeparam name="D"></typeparam>
    public class INConcreteEffectMixer<D>
    {
        /// <summary>
        /// Sets the global shader targets to model 3.0 as a side effect, for every effect built
        /// after this call.
        /// </summary>
        public static INConcreteEffect<D>[] mixConcreteEffects(BCPropertyScript script, INEffectBuilder<D>[] builders, 
            INDisplayCondition<D> condition)
        {
            BCGlobalInfo.instance.VS_VERSION = "vs_3_0";
            BCGlobalInfo.instance.PS_VERSION = "ps_3_0";

            List<INConcreteEffect<D>> concreteEffects = new List<INConcreteEffect<D>>();

            for (int i = 0; i < INEffectGroups.SINGLES.Length; i++)
            {
                int single = INEffectGroups.SINGLES[i];
                bool found = false;
                int size;
                // we tries to find a single effect, because most conditioned effects have normals or not.
                // if we don't find any single, we builds a normal effect.
                foreach (INEffectBuilder<D> builder in builders)
                {
                    // The first builder that adds effects for a single group wins; later builders
                    // are skipped for that group.
                    size = concreteEffects.Count;
                    builder.addConcreteEffects(script, single, concreteEffects, condition);
                    if (concreteEffects.Count > size)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    // NORMALS is indexed like SINGLES, so both arrays must have the same length.
                    int group = INEffectGroups.NORMALS[i];
                    foreach (INEffectBuilder<D> builder in builders)
                    {
                        builder.addConcreteEffects(script, group, concreteEffects, condition);
                    }
                }
            }

            return concreteEffects.ToArray();
        }
    }
}
