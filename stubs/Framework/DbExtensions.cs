// Stand-in for the maker's framework (GALREVAN.Framework.DB.Extensions), which is not served:
// sorting and paging of an EF Core query, run in the database.
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.Common;

namespace GALREVAN.Framework.DB.Extensions;

public static class QueryableExtensions
{
    /// <summary>
    /// Orders by the comma-separated property names in sort ('-' descending) when it is not empty,
    /// then counts and takes the page asked for.
    /// </summary>
    public static async Task<Pagination<T>> GetPagedAsync<T>(this IQueryable<T> query, int currentPage, int pageSize, string sort)
    {
        if (!string.IsNullOrEmpty(sort))
        {
            IOrderedQueryable<T> ordered = null;
            foreach (var key in sort.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                var descending = key.StartsWith('-');
                var name = key.TrimStart('-', '+');
                ordered = (ordered, descending) switch
                {
                    (null, false) => query.OrderBy(x => EF.Property<object>(x, name)),
                    (null, true) => query.OrderByDescending(x => EF.Property<object>(x, name)),
                    (_, false) => ordered.ThenBy(x => EF.Property<object>(x, name)),
                    (_, true) => ordered.ThenByDescending(x => EF.Property<object>(x, name)),
                };
            }
            query = ordered ?? query;
        }

        return new Pagination<T>
        {
            TotalCount = await query.CountAsync(),
            Items = await query.Skip((currentPage - 1) * pageSize).Take(pageSize).ToListAsync()
        };
    }
}
