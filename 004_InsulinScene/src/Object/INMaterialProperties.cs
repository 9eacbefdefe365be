using System;
using SyveVel.Script;
using SyveVel.Common;
using Microsoft.Xna.Framework;
using SyveVel.Environment.Texture;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Audio;

namespace Insulin.Scene.Object
{
    /// <summary>
    /// Surface material read from a property script: drag, whether splash particles are defined,
    /// and optional hit and walk sounds.
    /// </summary>
    public class INMaterialProperties
    {
        /// <summary>
        /// Name in scene environment of this material properties
        /// </summary>
        public string name;

        /// <summary>
        /// Per unit of mass drag caused by the material
        /// </summary>
        public float drag;

        /// <summary>
        /// Wheter this material has splash information on its script or not
        /// </summary>
        public bool hasSplashInfo;

        /// <summary>
        /// Script of this material
        /// </summary>
        public BCPropertyScript script;

        /// <summary>
        /// Sound to play the first time you hit an object using this material
        /// </summary>
        public BCSound hitSound;
        
        /// <summary>
        /// Sound to play when you're walking over an object using this material
        /// </summary>
        public BCSound walkSound;

        /// <summary>
        /// The script is kept so later readers can fetch splash details that are not copied into
        /// fields here.
        /// </summary>
        public INMaterialProperties(BCPropertyScript script)
        {
            this.name = script.getString("material-name");
            this.drag = script.getFloat("collision-part-drag");
            this.hasSplashInfo = script.hasKey("particles-texture");
            this.script = script;
            // Sounds are built only when the script declares a sound type; otherwise hitSound and
            // walkSound stay null and callers must check.
            if (script.hasKey("sound-type"))
            {
                this.hitSound = BCSoundFactory.createSound("hit-sound", script);
                this.walkSound = BCSoundFactory.createSound("walk-sound", script);
            }
        }
    }
}
