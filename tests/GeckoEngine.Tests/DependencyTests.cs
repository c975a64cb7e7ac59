/*
 * Exercises the dependency containers: lookup from a drawable up its tree to the game, subtree
 * scopes, exact versus assignable type lookups, and the rules on adding and removing.
 */
using GeckoEngine.Dependencies;
using GeckoEngine.Drawables;
using GeckoEngine.Drawables.Shapes;
using GeckoEngine.Extensions;
using GeckoEngine.Graphics.Textures;
using Xunit;

namespace GeckoEngine.Tests;

/// <summary>
/// Tests in the Game collection share one xUnit collection, so they are not run in parallel with
/// each other.
/// </summary>
[Collection("Game")]
public class DependencyTests
{
    private class Service;

    /// <summary>
    /// Registered alone, it tells the exact-type calls (Get, Contains, Remove) apart from the Impl
    /// ones, which also accept a subtype.
    /// </summary>
    private class DerivedService : Service;

    private class ScopeDrawable : CompositeDrawable
    {
        /// <summary>
        /// Gives this drawable a container of its own, unlike a plain Box, whose container refuses
        /// changes.
        /// </summary>
        public ScopeDrawable() => CreateDependencyContainer();
    }

    [Fact]
    public void AGameServiceIsFoundFromADrawableUnderRootThroughAProxyThatRefusesChanges()
    {
        using TestGame game = new();
        game.RunOneFrame();
        CompositeDrawable parent = new();
        Box box = new();
        parent.Add(box);
        game.Root.Add(parent);

        Assert.Same(game.Dependencies.Get<TextureLoader>(), box.Dependencies.MustGet<TextureLoader>());
        Assert.Throws<InvalidOperationException>(() => box.Dependencies.Add(new Service()));
        Assert.Throws<InvalidOperationException>(() => box.Dependencies.Remove<TextureLoader>());
        Assert.Throws<InvalidOperationException>(() => box.Dependencies.RemoveImpl<TextureLoader>());
        // For a drawable outside any tree, reading Dependencies itself throws.
        Assert.Throws<InvalidOperationException>(() => new Box().Dependencies);

        // A drawable with its own container takes services for its subtree and still reaches the
        // game's.
        ScopeDrawable scope = new();
        Service service = new();
        scope.Dependencies.Add(service);
        Box inner = new();
        scope.Add(inner);
        game.Root.Add(scope);
        Assert.Same(service, inner.Dependencies.Get<Service>());
        Assert.Same(game.Dependencies.Get<TextureLoader>(), inner.Dependencies.Get<TextureLoader>());
    }

    [Fact]
    public void LookupsAreByExactOrAssignableTypeUpTheChain()
    {
        SimpleDependencyNode parent = new();
        SimpleDependencyNode child = new(parent);
        DerivedService derived = new();
        parent.Dependencies.Add(derived);

        // Only DerivedService is registered, so the exact lookup for Service finds nothing: Get
        // returns null while MustGet throws.
        Assert.Null(child.Dependencies.Get<Service>());
        Assert.False(child.Dependencies.Contains<Service>());
        Assert.Same(derived, child.Dependencies.Get<DerivedService>());
        Assert.Same(derived, child.Dependencies.MustGetImpl<Service>());
        Assert.True(child.Dependencies.ContainsImpl<Service>());
        Assert.Throws<MissingDependencyException>(() => child.Dependencies.MustGet<Service>());
        Assert.Throws<MissingDependencyException>(() => child.Dependencies.MustContain<Service>());
        child.Dependencies.MustContainImpl<Service>();
    }

    [Fact]
    public void DuplicatesAreRefusedByExactTypeAndRemovingWhatIsAbsentThrows()
    {
        SimpleDependencyNode parent = new();
        SimpleDependencyNode node = new(parent);
        parent.Dependencies.Add(new Service());
        node.Dependencies.Add(new Service());
        node.Dependencies.Add(new DerivedService());

        // A second instance of the same exact type at one node is refused, though the parent
        // already holding a Service did not stop the first.
        Assert.Throws<ArgumentException>(() => node.Dependencies.Add(new Service()));
        Assert.Throws<ArgumentException>(() => node.Dependencies.Add(5));
        node.Dependencies.Remove<Service>();
        Assert.Throws<MissingDependencyException>(() => node.Dependencies.Remove<Service>());
        // With the exact Service gone, RemoveImpl takes the DerivedService.
        node.Dependencies.RemoveImpl<Service>();
        Assert.Throws<MissingDependencyException>(() => node.Dependencies.RemoveImpl<Service>());
        // The parent's Service is the one still found, after both of the node's own were removed.
        Assert.NotNull(node.Dependencies.Get<Service>());
    }
}
