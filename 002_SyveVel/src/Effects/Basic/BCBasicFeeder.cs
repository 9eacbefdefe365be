/*
 * Holds named values and, when fed an effect, writes each one into the matching parameter of the
 * underlying XNA Effect; if a technique name was given, it then makes that technique current.
 * Values are collected through the public setValue, which keeps one entry per name, and are
 * applied in insertion order on every feed call.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SyveVel.Effects.Composer;

namespace SyveVel.Effects.Basic
{
    public class BCBasicFeeder : BCEffectFeeder
    {
        private String technique;

        /// <summary>
        /// Name/value pairs in insertion order; setValue keeps each name at most once.
        /// </summary>
        private List<SVPair> parameters = new List<SVPair>();
        private List<SVPair> mainParameters = new List<SVPair>();

        public BCBasicFeeder(String technique)
        {
            this.technique = technique;
        }
        public BCBasicFeeder(){
        }
        public override void feed(BCEffect effect, BCParameterHolder caller)
        {
            for (int i = 0; i < mainParameters.Count; i++)
            {
                setValue(effect.getEffect(), mainParameters[i].name, mainParameters[i].value);
            }
            for (int i = 0; i < parameters.Count; i++)
            {
                setValue(effect.getEffect(), parameters[i].name, parameters[i].value);
            }
            // Without a technique name the effect keeps whichever technique is already current;
            // with one, the switch happens after all values are written.
            if (technique != null)
            {
                effect.getEffect().CurrentTechnique = effect.getEffect().Techniques[technique];
            }
        }

        /// <summary>
        /// Dispatches on the exact runtime type, so only Vector4, float[], float, Texture2D and
        /// TextureCube are written. Any other type, including a subclass of a listed texture type,
        /// is skipped without error, and a null value throws NullReferenceException.
        /// </summary>
        private void setValue(Effect effect, String key, Object value)
        {
            if (value.GetType().Equals(typeof(Vector4)))
            {
                effect.Parameters[key].SetValue((Vector4)value);
                return;
            }
            if (value.GetType().Equals(typeof(float[])))
            {
                effect.Parameters[key].SetValue((float[])value);
                return;
            }
            if (value.GetType().Equals(typeof(float)))
            {
                effect.Parameters[key].SetValue((float)value);
                return;
            }
            if (value.GetType().Equals(typeof(Texture2D)))
            {
                effect.Parameters[key].SetValue((Texture2D)value);
                return;
            }
            if (value.GetType().Equals(typeof(TextureCube)))
            {
                effect.Parameters[key].SetValue((TextureCube)value);
            }
        }

        /// <summary>
        /// Replaces the value of an existing entry with the same name, otherwise appends a new
        /// entry, so setting "color" twice leaves one entry holding the second value. Nothing
        /// reaches the effect until the next feed.
        /// </summary>
        public void setValue(String name, object value)
        {
            for (int i = 0; i < parameters.Count; i++)
            {
                if (parameters[i].name.Equals(name))
                {
                    parameters[i].setValue(value);
                    return;
                }
            }
            SVPair p = new SVPair();
            p.name = name;
            p.value = value;
            parameters.Add(p);
        }

        /// <summary>
        /// This feeder offers no named functions, so every lookup yields null.
        /// </summary>
        public override BCFunction getFunction(String name)
        {
            return null;
        }

        private class SVPair
        {
            public string name;
            public object value;

            public void setValue(object value)
            {
                this.value = value;
            }
        }
    }
}
