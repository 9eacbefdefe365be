/*
 * Turns a format name into the matching XNA SurfaceFormat value by checking the text against each
 * member name in turn. It returns on the first exact match and throws when nothing matches. The
 * accepted strings are exactly the enum member names, so adding a format means adding one more
 * check before the final throw.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Insulin.Scene.Util {
	public class INSurfaceFormatResolver {

		/// <summary>
		/// String.Equals(string) is ordinal and case-sensitive: "Color" matches, but "color" or "
		/// Color" with a leading space reach the throw. A null format throws NullReferenceException
		/// at the first check instead of the exception below.
		/// </summary>
		public static SurfaceFormat resolveFormat(String format) {
		    // Every comparison is exact, so the order of checks never changes the result, only how
		    // many are tried. "Alpha8" matches on the first test, "VideoYuYv" on the last.
		    if (format.Equals("Alpha8"))
		        return SurfaceFormat.Alpha8;
		    if (format.Equals("Bgr233"))
		        return SurfaceFormat.Bgr233;
		    if (format.Equals("Bgr24"))
		        return SurfaceFormat.Bgr24;
		    if (format.Equals("Bgr32"))
		        return SurfaceFormat.Bgr32;
		    if (format.Equals("Bgr444"))
		        return SurfaceFormat.Bgr444;
		    if (format.Equals("Bgr555"))
		        return SurfaceFormat.Bgr555;
		    if (format.Equals("Bgr565"))
		        return SurfaceFormat.Bgr565;
		    if (format.Equals("Bgra1010102"))
		        return SurfaceFormat.Bgra1010102;
		    if (format.Equals("Bgra2338"))
		        return SurfaceFormat.Bgra2338;
		    if (format.Equals("Bgra4444"))
		        return SurfaceFormat.Bgra4444;
		    if (format.Equals("Bgra5551"))
		        return SurfaceFormat.Bgra5551;
		    // "Color" is a single check like the rest, with no aliases or shorthand names.
		    if (format.Equals("Color"))
		        return SurfaceFormat.Color;
		    // Names sharing a prefix, such as "Depth24" and "Depth24Stencil8", never clash because
		    // each check compares the whole string.
		    if (format.Equals("Depth15Stencil1"))
		        return SurfaceFormat.Depth15Stencil1;
		    if (format.Equals("Depth16"))
		        return SurfaceFormat.Depth16;
		    if (format.Equals("Depth24"))
		        return SurfaceFormat.Depth24;
		    if (format.Equals("Depth24Stencil4"))
		        return SurfaceFormat.Depth24Stencil4;
		    if (format.Equals("Depth24Stencil8"))
		        return SurfaceFormat.Depth24Stencil8;
		    if (format.Equals("Depth24Stencil8Single"))
		        return SurfaceFormat.Depth24Stencil8Single;
		    if (format.Equals("Depth32"))
		        return SurfaceFormat.Depth32;
		    // The five Dxt names are separate entries, so "Dxt" alone matches none of them and
		    // throws.
		    if (format.Equals("Dxt1"))
		        return SurfaceFormat.Dxt1;
		    if (format.Equals("Dxt2"))
		        return SurfaceFormat.Dxt2;
		    if (format.Equals("Dxt3"))
		        return SurfaceFormat.Dxt3;
		    if (format.Equals("Dxt4"))
		        return SurfaceFormat.Dxt4;
		    if (format.Equals("Dxt5"))
		        return SurfaceFormat.Dxt5;
		    // For example, "HalfVector2" fails the 24 checks above and returns on this one.
		    if (format.Equals("HalfSingle"))
		        return SurfaceFormat.HalfSingle;
		    if (format.Equals("HalfVector2"))
		        return SurfaceFormat.HalfVector2;
		    if (format.Equals("HalfVector4"))
		        return SurfaceFormat.HalfVector4;
		    if (format.Equals("Luminance16"))
		        return SurfaceFormat.Luminance16;
		    if (format.Equals("Luminance8"))
		        return SurfaceFormat.Luminance8;
		    if (format.Equals("LuminanceAlpha16"))
		        return SurfaceFormat.LuminanceAlpha16;
		    if (format.Equals("LuminanceAlpha8"))
		        return SurfaceFormat.LuminanceAlpha8;
		    if (format.Equals("Multi2Bgra32"))
		        return SurfaceFormat.Multi2Bgra32;
		    if (format.Equals("NormalizedAlpha1010102"))
		        return SurfaceFormat.NormalizedAlpha1010102;
		    if (format.Equals("NormalizedByte2"))
		        return SurfaceFormat.NormalizedByte2;
		    if (format.Equals("NormalizedByte2Computed"))
		        return SurfaceFormat.NormalizedByte2Computed;
		    if (format.Equals("NormalizedByte4"))
		        return SurfaceFormat.NormalizedByte4;
		    if (format.Equals("NormalizedLuminance16"))
		        return SurfaceFormat.NormalizedLuminance16;
		    if (format.Equals("NormalizedLuminance32"))
		        return SurfaceFormat.NormalizedLuminance32;
		    if (format.Equals("NormalizedShort2"))
		        return SurfaceFormat.NormalizedShort2;
		    if (format.Equals("NormalizedShort4"))
		        return SurfaceFormat.NormalizedShort4;
		    // Like every name here, this compiles only if the referenced XNA assembly defines this
		    // SurfaceFormat member.
		    if (format.Equals("Palette8"))
		        return SurfaceFormat.Palette8;
		    if (format.Equals("PaletteAlpha16"))
		        return SurfaceFormat.PaletteAlpha16;
		    if (format.Equals("Rg32"))
		        return SurfaceFormat.Rg32;
		    if (format.Equals("Rgb32"))
		        return SurfaceFormat.Rgb32;
		    if (format.Equals("Rgba1010102"))
		        return SurfaceFormat.Rgba1010102;
		    if (format.Equals("Rgba32"))
		        return SurfaceFormat.Rgba32;
		    if (format.Equals("Rgba64"))
		        return SurfaceFormat.Rgba64;
		    if (format.Equals("Single"))
		        return SurfaceFormat.Single;
		    // "Unknown" is an accepted input and returns SurfaceFormat.Unknown rather than
		    // throwing; only names outside this list throw.
		    if (format.Equals("Unknown"))
		        return SurfaceFormat.Unknown;
		    if (format.Equals("Vector2"))
		        return SurfaceFormat.Vector2;
		    if (format.Equals("Vector4"))
		        return SurfaceFormat.Vector4;
		    if (format.Equals("VideoGrGb"))
		        return SurfaceFormat.VideoGrGb;
		    if (format.Equals("VideoRgBg"))
		        return SurfaceFormat.VideoRgBg;
		    if (format.Equals("VideoUyVy"))
		        return SurfaceFormat.VideoUyVy;
		    if (format.Equals("VideoYuYv"))
		        return SurfaceFormat.VideoYuYv;

		    // Reached only when no check matched; the message echoes the rejected text to help
		    // trace bad script values.
		    throw new Exception("unknown surface format: " + format);
		}
	}
}
