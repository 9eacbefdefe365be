namespace Insulin.Scene.Conditions.EffectBuilding
{
    /// <summary>
    /// Physical groups for effects.
    /// </summary>
    public class INEffectGroups
    {
        /// <summary>
        /// Numbers are grouped in hundreds by stage. Each _SINGLE value is the normal value plus
        /// one, so a stage and its single variant sit next to each other.
        /// </summary>
        public const int UNKNOWN = -1;

        /// <summary>
        /// The deformations group.
        /// </summary>
        public const int DEFORMATION = 0;
        public const int DEFORMATION_SINGLE = 1;

        /// <summary>
        /// Preparation effects.
        /// </summary>
        public const int PREPATARION = 100;
        public const int PREPATARION_SINGLE = 101;
        public const int PREPATARION_1 = 102;
        public const int PREPATARION_SINGLE_1 = 103;
        public const int NORMAL_MAP_PREPARATION = 104;
        public const int NORMAL_MAP_PREPARATION_SINGLE = 105;
        
        /// <summary>
        /// Shadow groups.
        /// </summary>
        public const int INSTANCED_SHADOW_COORDS_GENERATION = 200;
        public const int INSTANCED_SHADOW_COORDS_GENERATION_SINGLE = 201;
        public const int SHADOW_COORDS_GENERATION = 202;
        public const int SHADOW_COORDS_GENERATION_SINGLE = 203;
        public const int SHADOW_MAP = 210;
        public const int SHADOW_MAP_SINGLE = 211;
        public const int SHADOW_LIGHT_PARAM = 220;
        public const int SHADOW_LIGHT_PARAM_SINGLE = 221;

        /// <summary>
        /// Lightning groups.
        /// </summary>
        public const int LIGHTNING = 300;
        public const int LIGHTNING_SINGLE = 301;

        /// <summary>
        /// Aux light param groups.
        /// </summary>
        public const int AUX_LIGHT_PARAM = 400;
        public const int AUX_LIGHT_PARAM_SINGLE = 401;

        /// <summary>
        /// Aux lightning groups.
        /// </summary>
        public const int AUX_LIGHTNING = 500;
        public const int AUX_LIGHTNING_SINGLE = 501;

        /// <summary>
        /// Texture groups.
        /// </summary>
        public const int TEXTURE = 600;
        public const int TEXTURE_SINGLE = 601;
        public const int ENV_MAP = 602;
        public const int ENV_MAP_SINGLE = 603;

        /// <summary>
        /// Post texture phase.
        /// </summary>
        public const int POST_TEXTURE = 700;
        public const int POST_TEXTURE_SNGLE = 701;

        /// <summary>
        /// Finalization groups.
        /// </summary>
        public const int FINALIZATION = 800;
        public const int FINALIZATION_SNGLE = 801;
   

        /// <summary>
        /// A list of the normals groups.
        /// </summary>
        public readonly static int[] NORMALS = new int[]{
            DEFORMATION, PREPATARION, PREPATARION_1, NORMAL_MAP_PREPARATION, INSTANCED_SHADOW_COORDS_GENERATION,
            SHADOW_COORDS_GENERATION, SHADOW_MAP, SHADOW_LIGHT_PARAM, LIGHTNING, AUX_LIGHT_PARAM, AUX_LIGHTNING,
            TEXTURE, ENV_MAP, POST_TEXTURE, FINALIZATION
        };

        /// <summary>
        /// A list of the single groups.
        /// </summary>
        public readonly static int[] SINGLES = new int[]{
            DEFORMATION_SINGLE, PREPATARION_SINGLE, PREPATARION_SINGLE_1, NORMAL_MAP_PREPARATION_SINGLE, INSTANCED_SHADOW_COORDS_GENERATION_SINGLE,
            SHADOW_COORDS_GENERATION_SINGLE, SHADOW_MAP_SINGLE, SHADOW_LIGHT_PARAM_SINGLE, LIGHTNING_SINGLE,
            AUX_LIGHT_PARAM_SINGLE, AUX_LIGHTNING_SINGLE,
            TEXTURE_SINGLE, ENV_MAP_SINGLE, POST_TEXTURE_SNGLE, FINALIZATION_SNGLE
        };
    }
}
