// Stand-in for XNA Framework 3.1: the null graphics device (skeleton; filled in by the graphics part).
namespace Microsoft.Xna.Framework.Graphics
{
    public class PresentationParameters
    {
        public int BackBufferWidth = 1280;
        public int BackBufferHeight = 720;
    }

    public class GraphicsDevice : System.IDisposable
    {
        // The graphics device manager (game part) makes the device with this constructor.
        internal GraphicsDevice(PresentationParameters presentationParameters) { PresentationParameters = presentationParameters; }
        public PresentationParameters PresentationParameters { get; private set; }
        // Ends a frame: Game.EndDraw calls it.
        public void Present() { }
        public void Dispose() { }
    }
}
