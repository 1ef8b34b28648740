/*
 * Extends the shared paging request with an optional creation date for Google tracking queries.
 */
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities;
using GALREVAN.TrackingMng.Entities;

namespace GALREVAN.TrackingMng.Business.Models;

public class GoogleTrackingQueryModel : PaginationRequest
{
    public DateTime? CreatedOnDate { get; set; }
}
