// Stand-in for the Google Analytics Data client (Google.Analytics.Data.V1Beta), which is not served here.
// It holds only what the tracking module calls. No analytics service is reached: RunReportAsync computes
// the report from recorded page views in ga-pageviews.json, in the credentials file's folder, a JSON array
// of {"property", "date" (yyyy-MM-dd), "pagePath", "screenPageViews"}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Google.Analytics.Data.V1Beta;

public class BetaAnalyticsDataClientBuilder
{
    public string CredentialsPath { get; set; }

    public Task<BetaAnalyticsDataClient> BuildAsync()
    {
        if (!File.Exists(CredentialsPath))
        {
            throw new FileNotFoundException("Credentials file not found.", CredentialsPath);
        }
        return Task.FromResult(new BetaAnalyticsDataClient(Path.GetDirectoryName(Path.GetFullPath(CredentialsPath))));
    }
}

public class BetaAnalyticsDataClient
{
    private readonly string _folder;

    internal BetaAnalyticsDataClient(string folder)
    {
        _folder = folder;
    }

    /// <summary>
    /// One row per pagePath of the request's property, with its screenPageViews summed over the days
    /// that lie in a requested range, both ends included.
    /// </summary>
    public virtual async Task<RunReportResponse> RunReportAsync(RunReportRequest request)
    {
        await using var stream = File.OpenRead(Path.Combine(_folder, "ga-pageviews.json"));
        var records = await JsonSerializer.DeserializeAsync<List<PageViewRecord>>(stream, new JsonSerializerOptions(JsonSerializerDefaults.Web));
        var response = new RunReportResponse();
        foreach (var page in records
            .Where(r => $"properties/{r.Property}" == request.Property
                && request.DateRanges.Any(d => string.CompareOrdinal(r.Date, d.StartDate) >= 0 && string.CompareOrdinal(r.Date, d.EndDate) <= 0))
            .GroupBy(r => r.PagePath))
        {
            var row = new Row();
            row.DimensionValues.Add(new DimensionValue { Value = page.Key });
            row.MetricValues.Add(new MetricValue { Value = page.Sum(r => r.ScreenPageViews).ToString() });
            response.Rows.Add(row);
        }
        return response;
    }

    private record PageViewRecord(string Property, string Date, string PagePath, long ScreenPageViews);
}

public class RunReportRequest
{
    public string Property { get; set; }
    public List<Dimension> Dimensions { get; } = new();
    public List<Metric> Metrics { get; } = new();
    public List<DateRange> DateRanges { get; } = new();
}

public class Dimension
{
    public string Name { get; set; }
}

public class Metric
{
    public string Name { get; set; }
}

public class DateRange
{
    public string StartDate { get; set; }
    public string EndDate { get; set; }
}

public class RunReportResponse
{
    public List<Row> Rows { get; } = new();
}

public class Row
{
    public List<DimensionValue> DimensionValues { get; } = new();
    public List<MetricValue> MetricValues { get; } = new();
}

public class DimensionValue
{
    public string Value { get; set; }
}

public class MetricValue
{
    public string Value { get; set; }
}
