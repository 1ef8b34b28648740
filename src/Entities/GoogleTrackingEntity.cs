/*
 * One stored count of page views for a URL of an application, with audit fields from AuditEntity.
 */
using GALREVAN.Framework.Entities;

namespace GALREVAN.TrackingMng.Entities;

public class GoogleTrackingEntity : AuditEntity
{
    public Guid Id { get; set; }
    public Guid ApplicationId { get; set; }
    public string Url { get; set; }
    public int ScreenPageViews { get; set; }
}
