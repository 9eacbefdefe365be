// Stand-in for XNA Framework 3.1: effects (skeleton; filled in by the graphics part).
namespace Microsoft.Xna.Framework.Graphics
{
    public class Effect : System.IDisposable
    {
        public GraphicsDevice GraphicsDevice { get; private set; }
        public void Dispose() { }
    }

    public class EffectParameter
    {
        public string Name { get; internal set; }
    }
}
