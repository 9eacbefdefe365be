/*
 * Plain data holder for a resolver string, its parameters and the indices of matrixes it uses;
 * EMPTY is one shared instance with empty arrays and an empty string.
 */
namespace SyveVel.Effects.Composer
{
    public class BCResolver
    {
        public static BCResolver EMPTY = new BCResolver();

        public BCParam[] parameters;
        public string resolver;
        public int[] usedMatrixes;

        private BCResolver()
        {
            parameters = new BCParam[0];
            resolver = "";
            usedMatrixes = new int[0];
        }

        /// <summary>
        /// The arrays are kept by reference, not copied.
        /// </summary>
        public BCResolver(BCParam[] parameters, string resolver, int[] usedMatrixes)
        {
            this.parameters = parameters;
            this.resolver = resolver;
            this.usedMatrixes = usedMatrixes;
        }
    }
}
