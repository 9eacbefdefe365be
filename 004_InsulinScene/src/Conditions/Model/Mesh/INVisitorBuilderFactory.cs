/*
 * Turns the '|'-separated effects list of a mesh script into mesh visitors and applies them to the
 * mesh. getBuilder maps "texture", "texture-scroll" and "channel-blend" to builders and returns
 * null for any other name, which applyVisitors skips. The caller's applied list records names
 * already applied, so a name's visitors run at most once across all calls that share the list.
 */
using System.Collections.Generic;
using System;

using Insulin.Scene.Conditions.Model.Mesh.VisitorBuilders;

using SyveVel.Script;
using SyveVel.Environment.Mesh;

namespace Insulin.Scene.Conditions.Model.Mesh
{
    public class INVisitorBuilderFactory
    {
        public static INVisitorBuilder getBuilder(String name, BCPropertyScript script)
        {
            if (name.Equals("texture"))
            {
                return new INTextureVisitorBuilder(script);
            }
            if (name.Equals("texture-scroll"))
            {
                return new INTextureScrollVisitorBuilder(script);
            }
            if (name.Equals("channel-blend"))
            {
                return new INChannelBlendVisitorBuilder(script);
            }
            return null;
        }

        public static void applyVisitors(BCMesh mesh, BCPropertyScript script, List<String> applied)
        {
            String effectsS = script.getString("effects");
            String[] effects = effectsS.Split('|');
            // Only the first entry is checked: "NONE" in first place stops everything, even if
            // more names follow.
            if (effects[0].Equals("NONE"))
            {
                return;
            }

            for (int i = 0; i < effects.Length; i++)
            {
                INVisitorBuilder builder = INVisitorBuilderFactory.getBuilder(effects[i], script);
                if (builder != null)
                {
                    bool alreadyApplied = false;
                    for (int j = 0; j < applied.Count; j++)
                    {
                        if (applied[j].Equals(effects[i]))
                        {
                            alreadyApplied = true;
                            break;
                        }
                    }

                    // The name is recorded before its visitors run, so "texture|texture" applies
                    // the texture visitors once.
                    if (!alreadyApplied)
                    {
                        applied.Add(effects[i]);
                        for (int j = 0; j < builder.getVisitors().Count; j++)
                        {
                            mesh.visit(builder.getVisitors()[j]);
                        }
                    }
                }
            }
        }
    }
}
