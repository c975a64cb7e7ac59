/*
 * Checks how a child's draw matrix combines its own placement with its parent's, how reparenting
 * works, and how a MovingCompositeDrawable bounces within its parent's width.
 */
using GeckoEngine.Drawables;
using GeckoEngine.Drawables.Shapes;
using GeckoEngine.Graphics;
using System.Numerics;
using Xunit;

namespace GeckoEngine.Tests;

public class DrawableTests
{
    [Fact]
    public void ChildTransformComposesAnchorOriginAndTheRotatedScaledParent()
    {
        CompositeDrawable parent = new() { X = 100, Y = 50, Width = 40, Height = 20, Rotation = 90, Scale = new(2) };
        Box child = new() { X = 1, Y = 2, Width = 10, Height = 6, Anchor = Anchor.BottomRight, Origin = Anchor.Centre };
        parent.Add(child);

        Matrix3x2 matrix = child.DrawInfo.Matrix;

        // The child's origin sits at the parent's bottom right plus (1, 2), i.e. (41, 22) in the
        // parent; doubled and turned a quarter clockwise that is (-44, 82) from the parent's place.
        AssertNear(new(56, 132), Vector2.Transform(new(5, 3), matrix));
        // Ten units further along the child's x axis, doubled and turned a quarter, land 20
        // further down: (56, 152).
        AssertNear(new(56, 152), Vector2.Transform(new(15, 3), matrix));

        parent.Remove(child);
        // Without a parent the centre origin (5, 3) sits at (1, 2), so the child's (0, 0) maps to
        // (-4, -1).
        AssertNear(new(-4, -1), Vector2.Transform(Vector2.Zero, child.DrawInfo.Matrix));

        // Added elsewhere, a child leaves its previous parent.
        parent.Add(child);
        CompositeDrawable other = new();
        other.Add(child);
        Assert.Empty(parent.Children);
        Assert.Same(other, child.Parent);
    }

    [Fact]
    public void MovingCompositeTurnsBackPastItsParentsWidth()
    {
        CompositeDrawable parent = new() { Width = 10 };
        MovingCompositeDrawable moving = new() { X = 8 };
        parent.Add(moving);

        List<float> xs = [];
        for (int i = 0; i < 4; i++)
        {
            parent.Update();
            xs.Add(moving.X);
        }

        // Each update moves 5: from 8 to 13, past the width of 10, then back down through 8 and 3
        // to -2.
        Assert.Equal([13f, 8f, 3f, -2f], xs);
        parent.Update();
        // Below 0 it turns again and heads forward.
        Assert.Equal(3f, moving.X);
    }

    private static void AssertNear(Vector2 expected, Vector2 actual)
        => Assert.True(Vector2.Distance(expected, actual) < 1e-3, $"expected {expected}, got {actual}");
}
