/*
 * Converts colours between MonoGame Color, System.Drawing.Color and 0-to-1 float vectors, and
 * makes lighter, darker or blended MonoGame colours by scaling byte channels. Every method is a
 * static function with no shared state.
 */
using System;
using System.Drawing;
using System.Numerics;
using Microsoft.Xna.Framework;
using Color = Microsoft.Xna.Framework.Color;
using Vector3 = System.Numerics.Vector3;
using Vector4 = System.Numerics.Vector4;

namespace GeckoEngine.Helpers;

public static class ColourHelper
{
    public static System.Drawing.Color Convert(Microsoft.Xna.Framework.Color c) => 
        System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B);
    
    public static Microsoft.Xna.Framework.Color Convert(System.Drawing.Color c) =>
        new(c.R, c.G, c.B, c.A);
    
    public static Vector4 ToVec4(this System.Drawing.Color c) =>
        new (c.R / (float) byte.MaxValue, c.G / (float) byte.MaxValue, c.B / (float) byte.MaxValue, c.A / (float) byte.MaxValue);

    /// <summary>
    /// W is read as alpha. Each component is multiplied by 255 and truncated, so 0.5 gives 127, and
    /// a component far outside 0..1 makes FromArgb throw.
    /// </summary>
    public static System.Drawing.Color ToColour(this Vector4 vec) =>
        System.Drawing.Color.FromArgb((int) (vec.W * byte.MaxValue), (int) (vec.X * byte.MaxValue), (int) (vec.Y * byte.MaxValue), (int) (vec.Z * byte.MaxValue));
    
    public static Vector3 ToVec3(this System.Drawing.Color c) =>
        new (c.R / (float) byte.MaxValue, c.G / (float) byte.MaxValue, c.B / (float) byte.MaxValue);

    /// <summary>
    /// Vector3 carries no alpha, so the result is fully opaque.
    /// </summary>
    public static System.Drawing.Color ToColour(this Vector3 vec) =>
        System.Drawing.Color.FromArgb((int) (vec.X * byte.MaxValue), (int) (vec.Y * byte.MaxValue), (int) (vec.Z * byte.MaxValue));

    public static Color Lighten(Color color, float amount)
    {
        // Channels are scaled by 1 + amount and capped at 255, so R 100 with amount 0.5 becomes
        // 150 and R 200 becomes 255. Alpha is kept.
        float modAmount = 1.0f + amount;
        
        return new Color(
            (byte) Math.Min(byte.MaxValue, color.R * modAmount),
            (byte) Math.Min(byte.MaxValue, color.G * modAmount),
            (byte) Math.Min(byte.MaxValue, color.B * modAmount),
            color.A
            );
    }
    
    public static Color LightenStrong(Color color, float amount)
    {
        // The amount is halved, then each channel is scaled and pushed toward white. Amount 0.4
        // becomes 0.2, so R 100 becomes 100 * 1.1 + 51 = 161.
        amount *= 0.5f;
        
        return new Color(
            (byte) Math.Min(byte.MaxValue, color.R * (1f + 0.5f * amount) + byte.MaxValue * amount),
            (byte) Math.Min(byte.MaxValue, color.G * (1f + 0.5f * amount) + byte.MaxValue * amount),
            (byte) Math.Min(byte.MaxValue, color.B * (1f + 0.5f * amount) + byte.MaxValue * amount),
            color.A
        );
    }

    public static Color Darken(Color color, float amount)
    {
        // Scaling by 1 - amount turns R 200 with amount 0.25 into 150.
        float modAmount = 1.0f - amount;
        
        return new Color(
            (byte) Math.Min(byte.MaxValue, color.R * modAmount),
            (byte) Math.Min(byte.MaxValue, color.G * modAmount),
            (byte) Math.Min(byte.MaxValue, color.B * modAmount),
            color.A
        );
    }

    /// <summary>
    /// The byte casts truncate, so blending 0 toward 255 at weight 0.5 gives 127, not 128.
    /// </summary>
    public static Color ColourLerp(Color first, Color second, float weight) => new(
        (byte) MathHelper.Lerp(first.R, second.R, weight),
        (byte) MathHelper.Lerp(first.G, second.G, weight),
        (byte) MathHelper.Lerp(first.B, second.B, weight),
        (byte) MathHelper.Lerp(first.A, second.A, weight)
    );
    
    public static System.Drawing.Color ColourLerp(System.Drawing.Color first, System.Drawing.Color second, float weight)
        => System.Drawing.Color.FromArgb((byte) MathHelper.Lerp(first.A, second.A, weight), (byte) MathHelper.Lerp(first.R, second.R, weight), (byte) MathHelper.Lerp(first.G, second.G, weight), (byte) MathHelper.Lerp(first.B, second.B, weight));
}
