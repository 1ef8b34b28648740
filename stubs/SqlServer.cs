// Stand-in for the SQL Server provider's UseSqlServer: no SQL Server runs here, so the connection
// string names a SQLite file ("Data Source=...") and the served SQLite provider does the work.
namespace Microsoft.EntityFrameworkCore;

public static class SqlServerDbContextOptionsExtensions
{
    public static DbContextOptionsBuilder UseSqlServer(this DbContextOptionsBuilder optionsBuilder, string connectionString)
    {
        return optionsBuilder.UseSqlite(connectionString);
    }
}
