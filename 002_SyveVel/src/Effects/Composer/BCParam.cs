/*
 * Represents a shader parameter by name, semantic, type and optional resolver, and keeps a fixed
 * table of known parameters. getParam turns a signature string into a new parameter. A few names
 * get a fixed semantic, and a signature carrying a recipe builds a fresh parameter. Any other name
 * is cloned from the table. The three clone helpers differ only in how they rewrite the semantic.
 */
using SyveVel.Util.GlobalInfo;
using System;
using System.Linq;

namespace SyveVel.Effects.Composer
{
    public class BCParam
    {
        private static BCParam POS_O = new BCParam("pos_o", "POSITION", "float4",BCResolver.EMPTY);
        private static BCParam TAN_O = new BCParam("tan_o", "TANGENT", "float4", BCResolver.EMPTY);
        private static BCParam BIN_O = new BCParam("bin_o", "BINORMAL", "float4", BCResolver.EMPTY);
        private static BCParam NOR_O = new BCParam("nor_o", "NORMAL", "float4", BCResolver.EMPTY);
        private static BCParam TEX_O = new BCParam("tex_o", "TEXCOORD_0", "float2", BCResolver.EMPTY);
        public static BCParam SP_TEX_O = new BCParam("sp_tex_o", "SPRITETEXCOORD", "float2", BCResolver.EMPTY);
        private static BCParam TEX_A = new BCParam("tex_a", "TEXCOORD", "float2", BCResolver.EMPTY);
        private static BCParam WEIGHTS = new BCParam("weights", "BLENDWEIGHT", "float4", BCResolver.EMPTY);
        private static BCParam BONE_INDICES = new BCParam("boneIndices", "BLENDINDICES", "half4", BCResolver.EMPTY);
        private static BCParam P_SIZE = new BCParam("pSize_o", "PSIZE", "float", BCResolver.EMPTY);
        public static BCParam INSTANCE = new BCParam("instance", "TEXCOORD_1", "float2", BCResolver.EMPTY);
        /// <summary>
        /// Static fields are initialized in textual order, so resolver-based entries must stay
        /// below the entries they clone (INSTANCE here, POS_O further down); moved above them they
        /// would call a method on null and throw during type initialization.
        /// </summary>
        public static BCParam INSTANCE_PIXEL = new BCParam("instance_px", "TEXCOORD_1", "float2", new BCResolver(new BCParam[]{INSTANCE.cloneForResolver()}," = float2(instance.x + 0.25, 0)",new int[]{}));
        private static BCParam TEMPORAL = new BCParam("temp","","",BCResolver.EMPTY);
        private static BCParam POS_W = new BCParam("pos_w","TEXCOORD","float4",new BCResolver(new BCParam[]{POS_O.cloneIndexed()}," = mul({0}, "+BCGlobalInfo.instance.names[0]+")",new int[]{0}));
        private static BCParam NOR_W = new BCParam("nor_w","TEXCOORD","float4",new BCResolver(new BCParam[]{NOR_O.cloneIndexed()}," = mul({0}, " + BCGlobalInfo.instance.names[0]+")",new int[]{0}));
        public static BCParam POS_WVP = new BCParam("pos_wvp", "POSITION0", "float4", new BCResolver(new BCParam[]{POS_O.cloneIndexed()}," = mul({0}, "+BCGlobalInfo.instance.names[3]+")",new int[]{3}));
        public static BCParam COLOR_OUT = new BCParam("color_out", "COLOR0", "float4",BCResolver.EMPTY);

        /// <summary>
        /// Lookup table for getUse, searched in this order by name; the first match wins.
        /// </summary>
        private static BCParam[] PARAMS = new BCParam[]{POS_O,BIN_O,TAN_O,NOR_O,TEX_O,SP_TEX_O,TEX_A,WEIGHTS,BONE_INDICES,P_SIZE,INSTANCE,INSTANCE_PIXEL,TEMPORAL,POS_W,NOR_W,POS_WVP,COLOR_OUT};

        public String name;
        /// <summary>
        /// Semantic string such as POSITION or TEXCOORD_0, which the clone methods rewrite.
        /// </summary>
        public String use;
        public String type;
        public BCResolver resolver;


        private static BCParam getUse(String name)
        {
            foreach (BCParam param in PARAMS)
            {
                if (param.name.Equals(name))
                {
                    return param;
                }
            }
            // Unknown names map to the temporal entry with empty semantic and type rather than to
            // null.
            return TEMPORAL;
        }

        public static BCParam getParam(String signature)
        {
            String[] splits = signature.Split('$');
            BCParam chosen = getUse(splits[0]);

            // cloneIndexed appends "0", so COLOR_OUT's "COLOR0" would become "COLOR00"; resetting
            // use restores the exact semantic, and pos_wvp below is handled the same way.
            if (splits[0].Equals("color_out"))
            {
                BCParam TEST = COLOR_OUT.cloneIndexed();
                TEST.use = "COLOR0";
                return TEST;
            }
            if (splits[0].Equals("pos_wvp"))
            {
                BCParam TEST = POS_WVP.cloneIndexed();
                TEST.use = "POSITION0";
                return TEST;
            }

            // Only on the XBOX360 platform does sp_tex_o keep its plain SPRITETEXCOORD semantic;
            // elsewhere it goes through clone below and becomes SPRITETEXCOORD_UNDFND.
            if (BCGlobalInfo.instance.compilationPlatform.Equals("XBOX360") && splits[0].Equals("sp_tex_o"))
            {
                BCParam TEST = SP_TEX_O.cloneIndexed();
                TEST.use = "SPRITETEXCOORD";
                return TEST;
            }
            
            if (chosen != null)
            {
                if (splits.Length > 1)
                {
                    // The recipe after '$' loses its first and last characters and is then split
                    // on '|' into name suffix, type and optional semantic suffix; e.g.
                    // "tex_a$[uv|float2|3]" gives name tex_a_uv, type float2 and semantic
                    // TEXCOORD_3, or TEXCOORD_UNDFND without the third field. A recipe with fewer
                    // than two fields throws.
                    String[] recipe = splits[1].Substring(1, splits[1].Length - 2).Split('|');
                    String name = chosen.name + "_" + recipe[0];
                    String type = recipe[1];
                    String use = chosen.use;
                    if (recipe.Length > 2)
                    {
                        use = use + "_" + recipe[2];
                    }
                    else
                    {
                        use += "_UNDFND";
                    }

                    return new BCParam(name,use,type,BCResolver.EMPTY);
                }
                else
                {
                    return chosen.clone();
                }
            }
            return null;
        }

        private BCParam(String name, String use, String type, BCResolver resolver)
        {
            this.name = name;
            this.use = use;
            this.type = type;
            this.resolver = resolver;
        }

        public BCParam clone()
        {
            
            // A semantic that already has an index suffix, such as TEXCOORD_0, is kept; one
            // without, such as POSITION, gets "_UNDFND" appended.
            if (this.use.Contains("_") && !this.use.EndsWith("_UNDFND"))
            {
                return new BCParam(this.name, this.use, this.type, this.resolver);
            }
            else
            {
                return new BCParam(this.name, this.use + "_UNDFND", this.type, this.resolver);
            }
        }

        private BCParam cloneIndexed()
        {
            // Appends a literal "0", e.g. POSITION becomes POSITION0.
            return new BCParam(this.name, this.use + "0", this.type, this.resolver);
        }

        private BCParam cloneForResolver()
        {
            // Drops every underscore, e.g. TEXCOORD_1 becomes TEXCOORD1.
            return new BCParam(this.name,this.use.Replace("_",""),this.type,this.resolver);
        }

        public override bool Equals(Object param)
        {
            // Equality looks only at name, so parameters with the same name but different
            // semantics or types compare equal.
            return param != null && param is BCParam && name.Equals(((BCParam)param).name);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
