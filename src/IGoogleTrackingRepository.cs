/*
 * Declares storage operations for Google tracking rows, each scoped by an application id: filtered
 * listing, paged listing, lookup by id, batch save tied to an actor id, and fetching tracking data
 * for a date range and property.
 */
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities;
using GALREVAN.TrackingMng.Business.Models;
using GALREVAN.TrackingMng.Entities;

namespace GALREVAN.TrackingMng.Business;

public interface IGoogleTrackingRepository
{
    Task<IEnumerable<GoogleTrackingEntity>> ListAllAsync(Guid applicationId, GoogleTrackingQueryModel queryModel);
    Task<Pagination<GoogleTrackingEntity>> GetAllAsync(Guid applicationId, GoogleTrackingQueryModel queryModel);

    Task<GoogleTrackingEntity> FindAsync(Guid applicationId, Guid id);
    Task<IEnumerable<GoogleTrackingEntity>> SaveAsync(Guid applicationId, IEnumerable<GoogleTrackingEntity> googleTrackings, Guid actorId);

    Task<IEnumerable<GoogleTrackingEntity>> GetDataTracking(Guid applicationId, GoogleTrackingRequestModel model);
}
