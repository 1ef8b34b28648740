/*
 * One stored count of page views for a tracked object of an application, with audit fields from
 * AuditEntity; ObjectId is text, while the total lookup takes a Guid.
 */
using GALREVAN.Framework.Entities;

namespace GALREVAN.TrackingMng.Entities;

public class ObjectTrackingEntity : AuditEntity
{
    public Guid Id { get; set; }
    public Guid ApplicationId { get; set; }
    public string ObjectId { get; set; }
    public string ObjectCode { get; set; }
    public string ObjectName { get; set; }
    public string ObjectType { get; set; }
    public int PageViews { get; set; }
}
