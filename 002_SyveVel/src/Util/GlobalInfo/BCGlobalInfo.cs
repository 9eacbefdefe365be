/*
 * Process-wide singleton holding the shared shader matrices and the settings used to build
 * effects. Seven matrices live in three parallel arrays indexed by the *_INDEX constants: a bit
 * flag, a resolver that holds or produces the matrix, and the effect parameter name it binds to.
 * World, view and projection use IdemMatrixResolver, while the other four use their own resolver
 * types. createGlobalFeeder matches an effect's parameter names against the name table, so a
 * feeder knows which matrices apply. The class also carries shader profile strings, config
 * objects, collected effect errors and the first application exception.
 */
using System;
using SyveVel.Effects;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SyveVel.Configuration;
using SyveVel.Script;
using SyveVel.Util.GlobalInfo.Resolvers;


namespace SyveVel.Util.GlobalInfo {
    public class BCGlobalInfo {
        public static BCGlobalInfo instance = new BCGlobalInfo();

        /// <summary>
        /// Each flag is 1L shifted left by its index (WORLD_INDEX 0 gives 1,
        /// NORMAL_TRANSFORMATION_INDEX 6 gives 64), so flags combine into one long.
        /// </summary>
        public const long WORLD = 1L, VIEW = 2L, PROJECTION = 4L,
           WORLD_VIEW_PROJECTION = 8L, VIEW_PROJECTION = 16L, VIEW_INVERSE = 32L,
           NORMAL_TRANSFORMATION = 64L;

        public const int WORLD_INDEX = 0, VIEW_INDEX = 1, PROJECTION_INDEX = 2,
            WORLD_VIEW_PROJECTION_INDEX = 3, VIEW_PROJECTION_INDEX = 4, VIEW_INVERSE_INDEX = 5,
            NORMAL_TRANSFORMATION_INDEX = 6;

        //flags, matrix & names MUST have same SIZE
        private long[] flags;
        private BCMatrixResolver[] matrixes;
        public long[] versions;
        public string[] names;

        public string VS_VERSION = "vs_2_0";
        public string PS_VERSION = "ps_2_0";
        public string compilationPlatform = "PC";
        public BCConfig config;
        public BCPropertyScript effectCompositionConfig;
        /// <summary>
        /// Collects missing effect declarations; any non-empty text makes validateEffectsException
        /// throw.
        /// </summary>
        public string effetContentException = "";
        public bool gatheringEffectDescriptors = false;
        public BCEffectStore effectStore;
        public long updateVersion = -1;
        private Exception globalApplicationException;

        private BCGlobalInfo() {
            flags = new long[7];
            matrixes = new BCMatrixResolver[7];
            versions = new long[3];
            names = new string[7];
            for(int i = 0; i < versions.Length; i++) {
                versions[i] = 0;
            }

            flags[WORLD_INDEX] = WORLD;
            matrixes[WORLD_INDEX] = new IdemMatrixResolver(WORLD_INDEX, Matrix.Identity);
            names[WORLD_INDEX] = "world";

            flags[VIEW_INDEX] = VIEW;
            matrixes[VIEW_INDEX] = new IdemMatrixResolver(VIEW_INDEX, Matrix.Identity);
            names[VIEW_INDEX] = "view";

            flags[PROJECTION_INDEX] = PROJECTION;
            matrixes[PROJECTION_INDEX] = new IdemMatrixResolver(PROJECTION_INDEX, Matrix.Identity);
            names[PROJECTION_INDEX] = "projection";

            flags[WORLD_VIEW_PROJECTION_INDEX] = WORLD_VIEW_PROJECTION;
            matrixes[WORLD_VIEW_PROJECTION_INDEX] = new WVPMatrixResolver(
                -1L, -1L, -1L
            );
            names[WORLD_VIEW_PROJECTION_INDEX] = "worldViewProjection";

            flags[VIEW_PROJECTION_INDEX] = VIEW_PROJECTION;
            matrixes[VIEW_PROJECTION_INDEX] = new VPMatrixResolver(-1L, -1L);
            names[VIEW_PROJECTION_INDEX] = "viewProjection";

            flags[VIEW_INVERSE_INDEX] = VIEW_INVERSE;
            matrixes[VIEW_INVERSE_INDEX] = new VIMatrixResolver(-1);
            names[VIEW_INVERSE_INDEX] = "viewInverse";

            flags[NORMAL_TRANSFORMATION_INDEX] = NORMAL_TRANSFORMATION;
            matrixes[NORMAL_TRANSFORMATION_INDEX] = new NTMatrixResolver(-1L);
            names[NORMAL_TRANSFORMATION_INDEX] = "normalTransformation";
        }

        /// <summary>
        /// Keeps only the first exception reported; later ones are dropped, since nothing here
        /// clears it.
        /// </summary>
        public void setGlobalApplicationException(Exception exception) {
            if(globalApplicationException == null) {
                globalApplicationException = exception;
            }
        }

        public Exception getGlobalApplicationException() {
            return globalApplicationException;
        }

        /// <summary>
        /// The collected declarations are appended to the message so they can be copied into the
        /// effect store file.
        /// </summary>
        public void validateEffectsException() {
            if((effetContentException != null) && effetContentException.Length != 0) {
                throw new Exception("\nPlease add the following declarations to the 'effectStore.bce' to let the content pipeline create and compile them:\n" + effetContentException);
            }
        }

        /// <summary>
        /// Forwards to the resolver at that index, which must be 0..6 or the array access throws.
        /// </summary>
        public void setMatrix(int index, Matrix matrix) {
            matrixes[index].setMatrix(matrix);
        }

        public Matrix getMatrix(int index) {
            return matrixes[index].getMatrix();
        }

        /// <summary>
        /// While descriptors are being gathered this returns an empty feeder without reading the
        /// effect. Otherwise each parameter name is compared exactly and case-sensitively with the
        /// table; for example, parameters "world" and "viewProjection" give indexes [0, 4] in
        /// parameter order, and unmatched parameters add nothing.
        /// </summary>
        public BCEffectFeeder createGlobalFeeder(BCEffect effect) {
            List<int> indexes = new List<int>();
            if(instance.gatheringEffectDescriptors) {
                return new BCGenericGlobalFeeder(indexes);
            }

            foreach(EffectParameter parameter in effect.getEffect().Parameters) {
                string parameterName = parameter.Name;
                for(int j = 0; j < names.Length; j++) {
                    if(parameterName.Equals(names[j])) {
                        indexes.Add(j);
                    }
                }
            }
            return new BCGenericGlobalFeeder(indexes);
        }
    }
}
