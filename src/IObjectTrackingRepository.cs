/*
 * Declares storage operations for object tracking rows, each scoped by an application id: filtered
 * and paged listing, lookup by id, single and batch saves tied to an actor id, and a per-object
 * page-view total.
 */
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities;
using GALREVAN.TrackingMng.Business.Models;
using GALREVAN.TrackingMng.Entities;

namespace GALREVAN.TrackingMng.Business;

public interface IObjectTrackingRepository
{
    Task<IEnumerable<ObjectTrackingEntity>> ListAllAsync(Guid applicationId, ObjectTrackingQueryModel queryModel);
    Task<Pagination<ObjectTrackingEntity>> GetAllAsync(Guid applicationId, ObjectTrackingQueryModel queryModel);

    Task<ObjectTrackingEntity> FindAsync(Guid applicationId, Guid id);
    Task<ObjectTrackingEntity> SaveAsync(Guid applicationId, ObjectTrackingEntity objectTracking, Guid actorId);
    Task<IEnumerable<ObjectTrackingEntity>> SaveAsync(Guid applicationId, IEnumerable<ObjectTrackingEntity> objectTrackings, Guid actorId);
    /// <summary>
    /// Returns a response model holding the object id and a nullable page-view total rather than
    /// entity rows.
    /// </summary>
    Task<ObjectTrackingResponseModel> GetPageViewsByObjectAsync(Guid applicationId, Guid objectId);
}
