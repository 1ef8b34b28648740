/*
 * Declares the object tracking service contract, which matches the repository's listing, saving
 * and page-view methods without its lookup by id.
 */
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities;
using GALREVAN.TrackingMng.Business.Models;
using GALREVAN.TrackingMng.Entities;

namespace GALREVAN.TrackingMng.Business;

public interface IObjectTrackingService
{
    Task<IEnumerable<ObjectTrackingEntity>> ListAllAsync(Guid applicationId, ObjectTrackingQueryModel queryModel);
    Task<Pagination<ObjectTrackingEntity>> GetAllAsync(Guid applicationId, ObjectTrackingQueryModel queryModel);

    /// <summary>
    /// Both save overloads take the full requesting user, while the repository's matching saves
    /// take only a Guid actor id.
    /// </summary>
    Task<ObjectTrackingEntity> SaveAsync(Guid applicationId, ObjectTrackingEntity objectTracking, RequestUser actor);
    Task<IEnumerable<ObjectTrackingEntity>> SaveAsync(Guid applicationId, IEnumerable<ObjectTrackingEntity> objectTrackings, RequestUser actor);
    Task<ObjectTrackingResponseModel> GetPageViewsByObjectAsync(Guid applicationId, Guid objectId);
}
