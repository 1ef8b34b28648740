/*
 * Carries a single, non-nullable date for an object tracking request.
 */
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities;

namespace GALREVAN.TrackingMng.Business.Models;

public class ObjectTrackingRequestModel
{
    public DateTime DateTracking { get; set; }
}
