// Stand-in for the maker's framework (GALREVAN.Framework.Common), which is not served:
// paging request and result, sort normalising and name-based Guids, written from their callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GALREVAN.Framework.Common;

public class PaginationRequest
{
    public int? CurrentPage { get; set; }
    public int? PageSize { get; set; }
    public string Sort { get; set; }
    public string FullTextSearch { get; set; }
    public List<Guid> ListId { get; set; }
    public List<string> ListTextSearch { get; set; }
}

public class Pagination<T>
{
    public List<T> Items { get; set; }
    public int TotalCount { get; set; }
}

public static class QueryUtils
{
    /// <summary>
    /// Strips white space from a comma-separated list of property names, each with an optional
    /// leading '-' (descending) or '+'; null or blank gives an empty string.
    /// </summary>
    public static string FormatSortInput(string sort)
    {
        return string.IsNullOrWhiteSpace(sort) ? string.Empty : string.Concat(sort.Where(c => !char.IsWhiteSpace(c)));
    }
}

public static class GuidUtils
{
    public static Guid GenerateGuidFromString(string input)
    {
        return new Guid(MD5.HashData(Encoding.UTF8.GetBytes(input)));
    }
}
