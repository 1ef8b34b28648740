/*
 * Checks that RegisterTrackingMngComponents provides the settings, the context and both service
 * and repository pairs, and that it fails during registration when the configuration has no
 * TrackingDbSettings section.
 */
using GALREVAN.TrackingMng.Business;
using GALREVAN.TrackingMng.DB;
using GALREVAN.TrackingMng.DB.Configs;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace GALREVAN.TrackingMng.Tests;

public class RegistrationTests
{
    [Fact]
    public void Registration_ProvidesSettingsContextAndBothServicePairs()
    {
        using var host = new TrackingHost();

        // The connection string reaches TrackingDbSettings from TrackingHost's configuration,
        // which names tracking.db.
        Assert.EndsWith("tracking.db", host.Resolve<TrackingDbSettings>().ConnectionString);
        Assert.True(host.Resolve<TrackingMngDbContext>().Database.CanConnect());
        Assert.IsType<ObjectTrackingService>(host.Resolve<IObjectTrackingService>());
        Assert.IsType<ObjectTrackingRepository>(host.Resolve<IObjectTrackingRepository>());
        Assert.IsType<GoogleTrackingService>(host.Resolve<IGoogleTrackingService>());
        Assert.IsType<GoogleTrackingRepository>(host.Resolve<IGoogleTrackingRepository>());
    }

    [Fact]
    public void Registration_WithoutTrackingDbSettingsSection_Fails()
    {
        var configuration = new ConfigurationBuilder().Build();

        // An empty configuration throws while registering, before any provider is built.
        Assert.Throws<ArgumentNullException>(() => new ServiceCollection().RegisterTrackingMngComponents(configuration));
    }
}
