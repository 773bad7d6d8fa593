using System;
using Microsoft.Extensions.DependencyInjection;

namespace Atom.Office.AddIn.Utils;

/// <summary>
/// A simple service collection that uses lazy pattern to initialization
/// </summary>
public sealed class SimpleDependencyInjection
{
    /// <summary>
    /// Lazy&lt;T&gt; defaults to thread-safe publication, so concurrent first calls to Instance
    /// still create only one container.
    /// </summary>
    private static readonly Lazy<SimpleDependencyInjection> _lazy = new (() => new SimpleDependencyInjection());
    private ServiceCollection _serviceCollection;
    private ServiceProvider _serviceProvider;
    private SimpleDependencyInjection()
    {
        _serviceCollection = new ServiceCollection();
    }

    /// <summary>
    /// Only one instance is created for SimpleDependencyInjection
    /// </summary>
    public static SimpleDependencyInjection Instance => _lazy.Value;

    /// <summary>
    /// Get Service Collection
    /// </summary>
    public ServiceCollection ServiceCollection => _serviceCollection;

    /// <summary>
    /// Get Service Provider
    /// </summary>
    public ServiceProvider ServiceProvider => _serviceProvider;

    /// <summary>
    /// Get whether the service provider has been built
    /// </summary>
    public bool IsBuilt => _serviceProvider != null;

    public void Build()
    {
        if (IsBuilt)
            return;

        // Registrations added after this call are not seen by the provider until Reset clears
        // everything and Build runs again.
        _serviceProvider = _serviceCollection.BuildServiceProvider();
    }

    public void Reset()
    {
        // Disposing the provider also disposes the singleton and scoped services it created; the
        // collection is cleared afterwards, so registrations must be added again before the next
        // Build.
        _serviceProvider?.Dispose();
        _serviceProvider = null;
        _serviceCollection?.Clear();
    }
}
