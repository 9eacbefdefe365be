// Stand-in for XNA Framework 3.1: effects. There is no shader compiler: any code is accepted, parameters are handed
// out for any name asked and keep their values, techniques are handed out for any name and have one pass.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public class EffectPool { }

    public class Effect : GraphicsResource
    {
        /// <summary>
        /// Effect code, options and pool are ignored here, so any bytes make an effect; XNA builds
        /// the effect from compiled code and fails on bytes that are not one.
        /// </summary>
        public Effect(GraphicsDevice graphicsDevice, byte[] effectCode, CompilerOptions options, EffectPool pool)
        {
            GraphicsDevice = graphicsDevice;
            Techniques = new EffectTechniqueCollection(this);
            // XNA starts with the effect's first technique; here it is one named Default, made on
            // the spot.
            CurrentTechnique = Techniques["Default"];
        }

        public EffectParameterCollection Parameters { get; } = new EffectParameterCollection();
        public EffectTechniqueCollection Techniques { get; private set; }
        public EffectTechnique CurrentTechnique { get; set; }
        /// <summary>
        /// These do nothing here; in XNA they apply the effect's state and changed parameters to
        /// the device.
        /// </summary>
        public void Begin() { }
        public void End() { }
        public void CommitChanges() { }
    }

    public sealed class EffectParameterCollection : IEnumerable<EffectParameter>
    {
        private readonly List<EffectParameter> list = new List<EffectParameter>();
        private readonly Dictionary<string, EffectParameter> byName = new Dictionary<string, EffectParameter>();

        public EffectParameter this[string name]
        {
            get
            {
                lock (byName)
                {
                    // An unknown name makes a new parameter here, where XNA gives null.
                    if (!byName.TryGetValue(name, out EffectParameter parameter))
                    {
                        parameter = new EffectParameter { Name = name };
                        byName.Add(name, parameter);
                        list.Add(parameter);
                    }
                    return parameter;
                }
            }
        }
        public IEnumerator<EffectParameter> GetEnumerator() { lock (byName) return new List<EffectParameter>(list).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class EffectParameter
    {
        internal object value;
        public string Name { get; internal set; }

        public void SetValue(bool value) { this.value = value; }
        public void SetValue(int value) { this.value = value; }
        public void SetValue(float value) { this.value = value; }
        public void SetValue(Vector2 value) { this.value = value; }
        public void SetValue(Vector3 value) { this.value = value; }
        public void SetValue(Vector4 value) { this.value = value; }
        public void SetValue(Matrix value) { this.value = value; }
        public void SetValue(Texture value) { this.value = value; }
        public void SetValue(float[] value) { this.value = value.Clone(); }
        public void SetValue(Vector2[] value) { this.value = value.Clone(); }
        public void SetValue(Vector3[] value) { this.value = value.Clone(); }
        public void SetValue(Vector4[] value) { this.value = value.Clone(); }
        public void SetValue(Matrix[] value) { this.value = value.Clone(); }
        /// <summary>
        /// A parameter never set holds null here, so value getters throw, whereas XNA parameters
        /// always have a value.
        /// </summary>
        public Vector3 GetValueVector3() { return (Vector3)value; }
        public Vector4 GetValueVector4() { return (Vector4)value; }
        public Vector4[] GetValueVector4Array(int count) { Vector4[] result = new Vector4[count]; System.Array.Copy((Vector4[])value, result, count); return result; }
        public float GetValueSingle() { return (float)value; }
        public int GetValueInt32() { return (int)value; }
        public Matrix GetValueMatrix() { return (Matrix)value; }
        public Matrix[] GetValueMatrixArray(int count) { Matrix[] result = new Matrix[count]; System.Array.Copy((Matrix[])value, result, count); return result; }
        public Texture2D GetValueTexture2D() { return (Texture2D)value; }
        public Vector2 GetValueVector2() { return (Vector2)value; }
        public float[] GetValueSingleArray(int count) { float[] result = new float[count]; System.Array.Copy((float[])value, result, count); return result; }
    }

    public sealed class EffectTechniqueCollection
    {
        private readonly List<EffectTechnique> list = new List<EffectTechnique>();
        private readonly Effect effect;
        internal EffectTechniqueCollection(Effect effect) { this.effect = effect; }

        public EffectTechnique this[string name]
        {
            get
            {
                lock (list)
                {
                    EffectTechnique technique = list.Find(t => t.Name == name);
                    if (technique == null) list.Add(technique = new EffectTechnique(name, effect));
                    return technique;
                }
            }
        }
    }

    public sealed class EffectTechnique
    {
        internal EffectTechnique(string name, Effect effect) { Name = name; Passes = new EffectPassCollection(effect); }
        public string Name { get; private set; }
        public EffectPassCollection Passes { get; private set; }
    }

    public sealed class EffectPassCollection : IEnumerable<EffectPass>
    {
        private readonly EffectPass[] passes;
        internal EffectPassCollection(Effect effect) { passes = new[] { new EffectPass(effect) }; }
        public EffectPass this[int index] { get { return passes[index]; } }
        public int Count { get { return passes.Length; } }
        public IEnumerator<EffectPass> GetEnumerator() { return ((IEnumerable<EffectPass>)passes).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return passes.GetEnumerator(); }
    }

    // While a pass is begun, its effect's textures are what the device's Draw*Primitives calls draw.
    public sealed class EffectPass
    {
        private readonly Effect effect;
        internal EffectPass(Effect effect) { this.effect = effect; }
        public void Begin() { effect.GraphicsDevice.passEffect = effect; }
        public void End() { effect.GraphicsDevice.passEffect = null; }
    }
}
