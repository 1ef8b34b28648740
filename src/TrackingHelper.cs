/*
 * Builds tracking ids by passing a key string to GuidUtils made of the application id, the entity
 * type name, the URL or object id, and the creation day.
 */
using GALREVAN.Framework.Common;
using GALREVAN.TrackingMng.Entities;

namespace GALREVAN.TrackingMng.Business;

public static class TrackingHelper
{
    public static Guid BuildGoogleTrackingId(this GoogleTrackingEntity entity, Guid applicationId)
    {
        // A null creation date falls back to today in UTC; the format keeps only yyyy-MM-dd, so
        // 09:00 and 17:30 on one day give the same key.
        var createdOnDate = entity.CreatedOnDate ?? DateTime.UtcNow;
        return GuidUtils.GenerateGuidFromString($"{applicationId}-{nameof(GoogleTrackingEntity)}-{entity.Url}-{createdOnDate:yyyy-MM-dd}");
    }

    public static Guid BuildObjectTrackingId(this ObjectTrackingEntity entity, Guid applicationId)
    {
        var createdOnDate = entity.CreatedOnDate ?? DateTime.UtcNow;
        return GuidUtils.GenerateGuidFromString($"{applicationId}-{nameof(ObjectTrackingEntity)}-{entity.ObjectId}-{createdOnDate:yyyy-MM-dd}");
    }
}
