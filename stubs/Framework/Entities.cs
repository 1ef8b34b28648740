// Stand-in for the maker's framework (GALREVAN.Framework.Entities), which is not served: the audit base of entities.
using System;

namespace GALREVAN.Framework.Entities;

public abstract class AuditEntity
{
    public Guid? CreatedByUserId { get; set; }
    public DateTime? CreatedOnDate { get; set; }
    public Guid? LastModifiedByUserId { get; set; }
    public DateTime? LastModifiedOnDate { get; set; }

    /// <summary>
    /// Stamps the last change with the actor and UTC now; CreatedOnDate takes the same time while it is empty.
    /// </summary>
    public virtual void UpdateTracking(Guid actorId)
    {
        var now = DateTime.UtcNow;
        LastModifiedByUserId = actorId;
        LastModifiedOnDate = now;
        CreatedOnDate ??= now;
    }
}
