/*
 * Wires the tracking module into dependency injection: it binds database settings from
 * configuration, registers them as a singleton, pools SQL Server contexts built from their
 * connection string, and maps the object and Google tracking interfaces to scoped implementations.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.Framework.Business;
using GALREVAN.TrackingMng.DB;
using GALREVAN.TrackingMng.DB.Configs;

namespace GALREVAN.TrackingMng.Business;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection RegisterTrackingMngComponents(this IServiceCollection services, IConfiguration configuration)
    {
        // Binds the section named after TrackingDbSettings; if that section is absent, Get returns
        // null and reading ConnectionString fails once a context is first built.
        var dbSettings = configuration.GetSection(nameof(TrackingDbSettings)).Get<TrackingDbSettings>();
        services.AddSingleton(dbSettings);
        services.AddDbContextPool<TrackingMngDbContext>(x => x.UseSqlServer(dbSettings.ConnectionString), poolSize: 1024);

        // Repository
        services.AddScoped<IObjectTrackingRepository, ObjectTrackingRepository>();
        // Service
        services.AddScoped<IObjectTrackingService, ObjectTrackingService>();
        services.AddScoped<IGoogleTrackingRepository, GoogleTrackingRepository>();
        services.AddScoped<IGoogleTrackingService, GoogleTrackingService>();

        return services;
    }
}
