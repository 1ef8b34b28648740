/*
 * Declares the Google tracking service contract: two reads matching the repository's query
 * methods, and a save that takes a date-range request model and the requesting user instead of
 * ready-built entities.
 */
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Common;
using GALREVAN.TrackingMng.Business.Models;
using GALREVAN.TrackingMng.Entities;

namespace GALREVAN.TrackingMng.Business;

public interface IGoogleTrackingService
{
    Task<IEnumerable<GoogleTrackingEntity>> ListAllAsync(Guid applicationId, GoogleTrackingQueryModel queryModel);
    Task<Pagination<GoogleTrackingEntity>> GetAllAsync(Guid applicationId, GoogleTrackingQueryModel queryModel);
    Task<IEnumerable<GoogleTrackingEntity>> SaveAsync(Guid applicationId, GoogleTrackingRequestModel model, RequestUser actor);
}
