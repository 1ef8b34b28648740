/*
 * Entity Framework Core context with one set per tracking entity; its options, provider included,
 * come from dependency injection.
 */
using Microsoft.EntityFrameworkCore;
using GALREVAN.TrackingMng.Entities;

namespace GALREVAN.TrackingMng.DB;

public class TrackingMngDbContext : DbContext
{
    public TrackingMngDbContext(DbContextOptions<TrackingMngDbContext> options) : base(options)
    {
    }

    public DbSet<GoogleTrackingEntity> GoogleTrackings { get; set; }
    public DbSet<ObjectTrackingEntity> ObjectTrackings { get; set; }
}
