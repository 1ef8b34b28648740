/*
 * Carries the tracking database's connection string, read from the TrackingDbSettings
 * configuration section.
 */
namespace GALREVAN.TrackingMng.DB.Configs;

public class TrackingDbSettings
{
    public string ConnectionString { get; set; }
}
