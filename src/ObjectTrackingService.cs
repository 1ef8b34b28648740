/*
 * Implements the object tracking service as a thin layer over the repository: reads and page-view
 * totals pass straight through with the same arguments, and both save overloads end in the
 * repository's batch save.
 */
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Common;
using GALREVAN.TrackingMng.Business.Models;
using GALREVAN.TrackingMng.Entities;

namespace GALREVAN.TrackingMng.Business;

public class ObjectTrackingService : IObjectTrackingService
{
    private readonly IObjectTrackingRepository _objectTrackingRepository;

    public ObjectTrackingService(IObjectTrackingRepository objectTrackingRepository)
    {
        _objectTrackingRepository = objectTrackingRepository;
    }

    public virtual async Task<IEnumerable<ObjectTrackingEntity>> ListAllAsync(Guid applicationId, ObjectTrackingQueryModel queryModel)
    {
        return await _objectTrackingRepository.ListAllAsync(applicationId, queryModel);
    }

    public virtual async Task<ObjectTrackingResponseModel> GetPageViewsByObjectAsync(Guid applicationId, Guid objectId)
    {
        return await _objectTrackingRepository.GetPageViewsByObjectAsync(applicationId, objectId);
    }

    public virtual async Task<Pagination<ObjectTrackingEntity>> GetAllAsync(Guid applicationId, ObjectTrackingQueryModel queryModel)
    {
        return await _objectTrackingRepository.GetAllAsync(applicationId, queryModel);
    }

    /// <summary>
    /// Wraps the one entity in a one-element array and reuses the batch overload, so both paths
    /// share one repository call; FirstOrDefault yields null if the repository returns no rows.
    /// </summary>
    public virtual async Task<ObjectTrackingEntity> SaveAsync(Guid applicationId, ObjectTrackingEntity objectTracking, RequestUser actor)
    {
        return (await SaveAsync(applicationId, new[] { objectTracking }, actor)).FirstOrDefault();
    }

    /// <summary>
    /// Only the user's id reaches the repository; actor must not be null, or reading UserId throws.
    /// </summary>
    public virtual async Task<IEnumerable<ObjectTrackingEntity>> SaveAsync(Guid applicationId, IEnumerable<ObjectTrackingEntity> objectTrackings, RequestUser actor)
    {
        return await _objectTrackingRepository.SaveAsync(applicationId, objectTrackings, actor.UserId);
    }
}
