/*
 * Carries the date range and property id that Google tracking saves and data fetches work from.
 */
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities;

namespace GALREVAN.TrackingMng.Business.Models;

public class GoogleTrackingRequestModel
{
    public DateTime FromDate { get; set; }
    public DateTime ToDate { get; set; }
    public string PropertyId { get; set; }
}
