/*
 * Exercises MefLocator registration and lookup. A type registered after construction becomes
 * visible to IsRegistered and GetExport, and the locator answers a request for ILocator with
 * itself. A child locator built over a parent resolves the parent's exports, and null passed to
 * any of the four Register methods throws ArgumentNullException. Each test disposes its locator
 * through using.
 */
using System.ComponentModel.Composition;
using pelriVio.Core.DependencyInjection;
using pelriVio.Core.DependencyInjection.Mef;
using Xunit;

namespace pelriVio.Tests.Core;

/// <summary>
/// IGreeter and its exported Greeter are the one contract and part these tests register and look
/// up.
/// </summary>
public interface IGreeter { string Greet(); }

[Export(typeof(IGreeter))]
public sealed class Greeter : IGreeter { public string Greet() => "hello"; }

public class MefLocatorTests
{
    [Fact]
    public void RegisteredTypeIsFoundAndTheLocatorExportsItself()
    {
        using var locator = new MefLocator();
        // Before anything is registered, the lookup answers false and a null default instead of
        // throwing.
        Assert.False(locator.IsRegistered<IGreeter>());
        Assert.Null(locator.GetExportedValueOrDefault<IGreeter>());

        locator.RegisterType(typeof(Greeter));

        Assert.True(locator.IsRegistered<IGreeter>());
        Assert.Equal("hello", locator.GetExport<IGreeter>().Value.Greet());
        Assert.Same(locator, locator.GetExportedValue<ILocator>());
    }

    [Fact]
    public void ChildLocatorFallsBackToItsAncestor()
    {
        using var parent = new MefLocator();
        parent.RegisterTypes(typeof(Greeter));
        using var child = new MefLocator(parent);

        Assert.Single(child.GetExportedValues<IGreeter>());
    }

    [Fact]
    public void RegistrationRejectsNullArguments()
    {
        using var locator = new MefLocator();
        Assert.Throws<ArgumentNullException>(() => locator.RegisterAssembly(null));
        Assert.Throws<ArgumentNullException>(() => locator.RegisterAssemblies(null));
        Assert.Throws<ArgumentNullException>(() => locator.RegisterType(null));
        Assert.Throws<ArgumentNullException>(() => locator.RegisterTypes(null));
    }

    [Fact]
    public void TwoExportsAreNotASingleRegistration()
    {
        using var locator = new MefLocator();
        locator.RegisterType(typeof(Greeter));
        locator.RegisterAssembly(typeof(Greeter).Assembly);

        // The type is picked up once on its own and again with its assembly, so IGreeter has two
        // exports, and IsRegistered then answers false.
        Assert.False(locator.IsRegistered<IGreeter>());
    }
}
