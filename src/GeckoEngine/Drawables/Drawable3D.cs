/*
 * Drawable with an extra Z coordinate; Position3D reads and writes X, Y and Z together.
 */
using System.Numerics;

namespace GeckoEngine.Drawables;

public class Drawable3D : Drawable
{
    public float Z;
    
    public Vector3 Position3D
    {
        get => new(X, Y, Z);
        set
        {
            X = value.X;
            Y = value.Y;
            Z = value.Z;
        }
    }
}
