/*
 * Holds material colors, a specular range and effect settings. The default constructor gives
 * diffuse and specular one base color, ambient exactly half its RGB at the same alpha, and black
 * emission.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Environment.Mesh
{
    public class BCMaterialBase
    {
        public Color diff;
        public Color amb;
        public Color emit;
        public Color spec;
        public string effectDescriptor;
        public string[] feedersParameters;
        /// <summary>
        /// 0.9 unless the full constructor sets it.
        /// </summary>
        public float specRange = 0.9f;

        public BCMaterialBase()
        {
            Color baseColor = new Color(new Vector4(0.2f, 0.3f, 0.6f, 0.5f));
            Color ambientColor = new Color(new Vector4(0.1f, 0.15f, 0.3f, 0.5f));
            diff = baseColor;
            spec = baseColor;
            amb = ambientColor;
            emit = Color.Black;
        }

        public BCMaterialBase(Color diff, Color amb, Color emit, Color spec, float specRange)
        {
            this.diff = diff;
            this.amb = amb;
            this.emit = emit;
            this.spec = spec;
            this.specRange = specRange;
        }
    }
}
