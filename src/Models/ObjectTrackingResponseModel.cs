/*
 * Pairs an object id, held as a string, with its nullable total page-view count.
 */
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities;

namespace GALREVAN.TrackingMng.Business.Models;

public class ObjectTrackingResponseModel
{
    public string ObjectId { get; set; }
    public int? TotalPageViews { get; set; }
}
