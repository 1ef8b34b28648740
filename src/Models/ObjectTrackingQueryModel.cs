/*
 * Extends the shared paging request with optional object tracking criteria: object id, code and
 * type as strings, one creation date, and a from/to creation-date range.
 */
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities;
using GALREVAN.TrackingMng.Entities;

namespace GALREVAN.TrackingMng.Business.Models;

public class ObjectTrackingQueryModel : PaginationRequest
{
    public DateTime? CreatedOnDate { get; set; }

    public string? ObjectId { get; set; }
    public string? ObjectCode { get; set; }
    public string? ObjectType { get; set; }
    public DateTime? CreatedOnDateFrom { get; set; }
    public DateTime? CreatedOnDateTo { get; set; }
}
