/*
 * Builds the tracking services over a SQLite file of its own with the given URLs, creates the
 * schema, and hands out services from fresh scopes. Dispose removes the file again. Each test
 * class instance gets its own host, so tests share no rows.
 */
using GALREVAN.TrackingMng.Business;
using GALREVAN.TrackingMng.DB;
using GALREVAN.UrlMng.Business;
using GALREVAN.UrlMng.Entities;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace GALREVAN.TrackingMng.Tests;

/// <summary>
/// The services as a host builds them, over a SQLite file in a temp folder; each Resolve is a new
/// scope, as a new request is.
/// </summary>
public sealed class TrackingHost : IDisposable
{
    public static readonly Guid AppA = Guid.Parse("aaaaaaaa-0000-0000-0000-000000000001");
    public static readonly Guid AppB = Guid.Parse("bbbbbbbb-0000-0000-0000-000000000002");

    private readonly ServiceProvider _services;
    private readonly List<IServiceScope> _scopes = new();

    /// <summary>
    /// The property initializer runs before the constructor body, so the folder exists when the
    /// connection string is built.
    /// </summary>
    public string Folder { get; } = Directory.CreateTempSubdirectory("tracking-").FullName;

    public TrackingHost(params UrlEntity[] urls)
    {
        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string>
            {
                ["TrackingDbSettings:ConnectionString"] = $"Data Source={Path.Combine(Folder, "tracking.db")}"
            })
            .Build();
        var services = new ServiceCollection().RegisterTrackingMngComponents(configuration);
        services.AddSingleton<IUrlMngService>(new UrlMngService(urls));
        _services = services.BuildServiceProvider();
        // Creates the schema once per host, so each test starts on empty tables.
        Resolve<TrackingMngDbContext>().Database.EnsureCreated();
    }

    public T Resolve<T>() where T : notnull
    {
        var scope = _services.CreateScope();
        // The scopes are kept so that Dispose can release them and the contexts they own.
        _scopes.Add(scope);
        return scope.ServiceProvider.GetRequiredService<T>();
    }

    public void Dispose()
    {
        _scopes.ForEach(s => s.Dispose());
        _services.Dispose();
        // Scopes and provider are disposed first; SQLite's pooled connections can still hold the
        // file open, so the pools are cleared before the folder is deleted.
        SqliteConnection.ClearAllPools();
        Directory.Delete(Folder, true);
    }
}
