/*
 * Turns an ordered array of functions into one effect source made of instruction lines. build
 * walks the functions in order, adding each include line, merging parameters into three member
 * lists and collecting matrix ids, with no repeats in any of these. It then has the adapter
 * declare each matrix and emits the structs, the two shaders and the technique. Member order in
 * each struct follows first appearance.
 */
using System.Collections.Generic;

namespace SyveVel.Effects.Composer.Engine
{
    /// <summary>
    /// Composes the source of an effect from its functions: the includes, the global matrices
    /// their resolvers use (declared through the adapter), the vertex-to-pixel and pixel output
    /// structures, and one vertex and one pixel shader that call each function in order.
    /// </summary>
    public static class BCEffectBuilder
    {
        public static BCEffectSource build(BCFunction[] functions, BCParamAdapter adapter)
        {
            BCEffectSource result = new BCEffectSource();
            // This is the result's own list, so every AddLast below writes straight into the
            // returned source.
            LinkedList<BCInstruction> insts = result.source.instructions;
            List<int> matrixes = new List<int>();
            // VS_INPUT is built only from this local list and is not kept on the result, unlike
            // v2p and p2s.
            List<BCParam> vsIn = new List<BCParam>();

            foreach (BCFunction function in functions)
            {
                if (function.include != null)
                {
                    insts.AddLast(new BCInstruction(function.include));
                }
                addAll(vsIn, function.vsComponent.inParams, matrixes);
                addAll(result.v2p.members, function.vsComponent.outParams, matrixes);
                addAll(result.v2p.members, function.vsComponent.inoutParams, matrixes);
                // Pixel in-params go into no struct. The pixel shader reads them as input.name
                // from VS_OUTPUT, so they must also appear among the vertex outputs.
                addAll(result.p2s.members, function.psComponent.outParams, matrixes);
                addAll(result.p2s.members, function.psComponent.inoutParams, matrixes);
            }
            foreach (int matrix in matrixes)
            {
                // These declarations are appended before the structs and shaders that follow them.
                adapter.addParam(insts, matrix);
            }

            addStructure(insts, "VS_INPUT", vsIn);
            addStructure(insts, "VS_OUTPUT", result.v2p.members);
            addStructure(insts, "PS_OUTPUT", result.p2s.members);
            addShader(insts, "VS_OUTPUT vs(VS_INPUT input)", "VS_OUTPUT", functions, true);
            addShader(insts, "PS_OUTPUT ps(VS_OUTPUT input)", "PS_OUTPUT", functions, false);
            insts.AddLast(new BCInstruction("technique Default { pass P0 { VertexShader = compile vs_3_0 vs(); PixelShader = compile ps_3_0 ps(); } }"));
            return result;
        }

        private static void addAll(List<BCParam> members, List<BCParam> toAdd, List<int> matrixes)
        {
            foreach (BCParam param in toAdd)
            {
                // A parameter that Contains already finds is skipped, but its matrixes below are
                // still collected.
                if (!members.Contains(param))
                {
                    members.Add(param);
                }
                foreach (int matrix in param.resolver.usedMatrixes)
                {
                    if (!matrixes.Contains(matrix))
                    {
                        matrixes.Add(matrix);
                    }
                }
            }
        }

        private static void addStructure(LinkedList<BCInstruction> insts, string name, List<BCParam> members)
        {
            insts.AddLast(new BCInstruction("struct " + name + " {"));
            foreach (BCParam param in members)
            {
                // Emits a line such as "float4 color : COLOR0;".
                insts.AddLast(new BCInstruction("\t" + param.type + " " + param.name + " : " + param.use + ";"));
            }
            insts.AddLast(new BCInstruction("};"));
        }

        private static void addShader(LinkedList<BCInstruction> insts, string signature, string output, BCFunction[] functions, bool vertex)
        {
            insts.AddLast(new BCInstruction(signature + " {"));
            // Casting 0 to the struct zeroes every member, so outputs no function writes are still
            // defined.
            insts.AddLast(new BCInstruction("\t" + output + " output = (" + output + ")0;"));
            foreach (BCFunction function in functions)
            {
                BCFunctionComponent component = vertex ? function.vsComponent : function.psComponent;
                // A function without a part for this shader gets no call here.
                if (component.name == null)
                {
                    continue;
                }
                List<string> arguments = new List<string>();
                // Arguments follow the order in, inout, out, so each shader function's signature
                // must list its parameters in that order. For example, in pos and out color give
                // "f(input.pos, output.color);".
                foreach (BCParam param in component.inParams)
                {
                    arguments.Add("input." + param.name);
                }
                foreach (BCParam param in component.inoutParams)
                {
                    arguments.Add("output." + param.name);
                }
                foreach (BCParam param in component.outParams)
                {
                    arguments.Add("output." + param.name);
                }
                insts.AddLast(new BCInstruction("\t" + component.name + "(" + string.Join(", ", arguments) + ");"));
            }
            insts.AddLast(new BCInstruction("\treturn output;"));
            insts.AddLast(new BCInstruction("}"));
        }
    }
}
