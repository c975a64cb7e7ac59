/*
 * Carries the accumulated 2D transform used for drawing; the parameterless constructor starts from
 * identity.
 */
using System.Numerics;

namespace GeckoEngine.Graphics;

public struct DrawInfo
{
    public Matrix3x2 Matrix;
    
    public DrawInfo()
    {
        Matrix = Matrix3x2.Identity;
    }
    
    public DrawInfo(Matrix3x2 matrix)
    {
        Matrix = matrix;
    }
    
    public void ApplyTransforms(Vector2 position, Vector2 origin, float rotation, Vector2 scale)
    {
        // Row-vector order: shift by the negative origin, scale, rotate (rotation is given in
        // degrees), move to position, then apply the parent's matrix last.
        Matrix = Matrix3x2.CreateTranslation(-origin) * Matrix3x2.CreateScale(scale) * Matrix3x2.CreateRotation(float.DegreesToRadians(rotation)) * Matrix3x2.CreateTranslation(position) * Matrix;
    }
}
