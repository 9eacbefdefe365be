// Stand-in for XNA Framework 3.1: the graphics enumerations (only the members the project uses, plus the defaults).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum Blend { Zero, One, SourceAlpha, InverseSourceAlpha }
    public enum BlendFunction { Add, ReverseSubtract }
    public enum CompareFunction { Always, Equal, Greater, LessEqual }
    public enum CullMode { None, CullClockwiseFace, CullCounterClockwiseFace }
    public enum FillMode { Solid, WireFrame }
    public enum StencilOperation { Keep, Replace, IncrementSaturation }
    [Flags] public enum ClearOptions { Target = 1, DepthBuffer = 2 }
    [Flags] public enum ColorWriteChannels { None = 0, All = 15 }
    public enum PrimitiveType { PointList = 1, LineList = 2, TriangleList = 4 }
    [Flags] public enum BufferUsage { None = 0, WriteOnly = 8 }
    public enum CompilerOptions { None = 0 }
    public enum SpriteBlendMode { None, AlphaBlend }
    public enum SpriteSortMode { Deferred, Immediate, BackToFront }
    public enum SaveStateMode { None, SaveState }
    [Flags] public enum SpriteEffects { None = 0 }
    public enum VertexElementFormat { Vector2 = 1, Vector3 = 2, Vector4 = 3, Color = 4, Short4 = 7 }
    public enum VertexElementMethod { Default = 0 }
    public enum VertexElementUsage { Position, BlendWeight, BlendIndices, Normal, TextureCoordinate = 5, Tangent, Binormal, Color = 10 }
    public enum DepthFormat { Unknown = -1, Depth15Stencil1, Depth16, Depth24, Depth24Stencil4, Depth24Stencil8, Depth24Stencil8Single, Depth32 }
    public enum SurfaceFormat
    {
        Unknown = -1, Color = 1, Bgr32, Bgra1010102, Rgba32, Rgb32, Rgba1010102, Rg32, Rgba64, Bgr565, Bgra5551, Bgr555, Bgra4444,
        Bgr444, Bgra2338, Alpha8, Bgr233, Bgr24, NormalizedByte2, NormalizedByte4, NormalizedShort2, NormalizedShort4,
        Single, Vector2, Vector4, HalfSingle, HalfVector2, HalfVector4, Dxt1, Dxt2, Dxt3, Dxt4, Dxt5, Luminance8, Luminance16,
        LuminanceAlpha8, LuminanceAlpha16, Palette8, PaletteAlpha16, NormalizedLuminance16, NormalizedLuminance32,
        NormalizedAlpha1010102, NormalizedByte2Computed, VideoYuYv, VideoUyVy, VideoGrGb, VideoRgBg, Multi2Bgra32,
        Depth24Stencil8, Depth24Stencil8Single, Depth24Stencil4, Depth24, Depth32, Depth16, Depth15Stencil1
    }
}
