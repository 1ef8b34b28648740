/*
 * Tests the Google Analytics import and the Google tracking queries on a TrackingHost that knows
 * three URLs. The import tests write the credentials and page-view files into the host folder and
 * import for application A. They check which pages and view counts are stored, and that a second
 * import with the same start day updates the existing row instead of adding one. The query tests
 * seed rows through the repository, then check the filters, the paging order and the lookups by id
 * and by URL, each kept to one application.
 */
using GALREVAN.Framework.Business;
using GALREVAN.TrackingMng.Business;
using GALREVAN.TrackingMng.Business.Models;
using GALREVAN.TrackingMng.Entities;
using GALREVAN.UrlMng.Entities;

namespace GALREVAN.TrackingMng.Tests;

/// <summary>
/// The working directory is process-wide, so tests that change it must not run in parallel with any
/// other collection.
/// </summary>
[CollectionDefinition(nameof(WorkingDirectory), DisableParallelization = true)]
public class WorkingDirectory;

/// <summary>
/// The analytics import reads ga-credentials.json and ga-pageviews.json from the working directory,
/// which these tests point at the host's temp folder.
/// </summary>
[Collection(nameof(WorkingDirectory))]
public class GoogleTrackingTests : IDisposable
{
    private static readonly RequestUser Actor = new() { UserId = Guid.NewGuid() };

    /// <summary>
    /// The field initializer captures this before the constructor body moves into the host folder,
    /// so Dispose can restore it.
    /// </summary>
    private readonly string _workingDirectory = Directory.GetCurrentDirectory();
    /// <summary>
    /// /a is the only OkResult page of application A; /b answers NotFoundResult and /c belongs to
    /// application B, so neither is expected in an import for A.
    /// </summary>
    private readonly TrackingHost _host = new(
        new UrlEntity { ApplicationId = TrackingHost.AppA, Uri = "/a", ResponseType = "OkResult" },
        new UrlEntity { ApplicationId = TrackingHost.AppA, Uri = "/b", ResponseType = "NotFoundResult" },
        new UrlEntity { ApplicationId = TrackingHost.AppB, Uri = "/c", ResponseType = "OkResult" });

    public GoogleTrackingTests() => Directory.SetCurrentDirectory(_host.Folder);

    public void Dispose()
    {
        Directory.SetCurrentDirectory(_workingDirectory);
        _host.Dispose();
    }

    /// <summary>
    /// Writes into the current directory, which is the host folder. The credentials file only has
    /// to exist. viewsOfAOnDec3 lets a test change the third day's /a count between imports.
    /// </summary>
    private void RecordPageViews(int viewsOfAOnDec3)
    {
        File.WriteAllText("ga-credentials.json", "{}");
        File.WriteAllText("ga-pageviews.json", $$"""
            [
              {"property": "123", "date": "2026-12-01", "pagePath": "/a", "screenPageViews": 5},
              {"property": "123", "date": "2026-12-02", "pagePath": "/a", "screenPageViews": 3},
              {"property": "123", "date": "2026-12-03", "pagePath": "/a", "screenPageViews": {{viewsOfAOnDec3}}},
              {"property": "123", "date": "2026-12-01", "pagePath": "/b", "screenPageViews": 9},
              {"property": "123", "date": "2026-12-01", "pagePath": "/c", "screenPageViews": 4},
              {"property": "999", "date": "2026-12-01", "pagePath": "/a", "screenPageViews": 70}
            ]
            """);
    }

    /// <summary>
    /// The start time is 10:00, yet day 1 rows are counted and the stored creation is expected at
    /// midnight, so the range is taken in whole days.
    /// </summary>
    private Task<IEnumerable<GoogleTrackingEntity>> ImportAsync(DateTime toDate) =>
        _host.Resolve<IGoogleTrackingService>().SaveAsync(TrackingHost.AppA,
            new GoogleTrackingRequestModel { PropertyId = "123", FromDate = new DateTime(2026, 12, 1, 10, 0, 0), ToDate = toDate }, Actor);

    [Fact]
    public async Task SaveAsync_ImportsOnlyOkResultPagesOfThePropertyAndRange()
    {
        RecordPageViews(50);

        // The range ends on day 2, so /a sums 5 + 3 = 8; day 3, /b, /c and property 999 are all
        // left out.
        var saved = await ImportAsync(new DateTime(2026, 12, 2, 18, 0, 0));

        var row = Assert.Single(await _host.Resolve<IGoogleTrackingService>().ListAllAsync(TrackingHost.AppA, new()));
        Assert.Equal(("/a", 8, new DateTime(2026, 12, 1)), (row.Url, row.ScreenPageViews, row.CreatedOnDate));
        Assert.Equal(row.Id, Assert.Single(saved).Id);
    }

    [Fact]
    public async Task SaveAsync_ImportingTheSameDayAgain_UpdatesTheRow()
    {
        RecordPageViews(50);
        var first = Assert.Single(await ImportAsync(new DateTime(2026, 12, 2)));
        // Rewriting the files changes only day 3 of /a, to 60.
        RecordPageViews(60);

        // This import has the same start day, so it is expected to update the first row, keeping
        // its Id, to 5 + 3 + 60 = 68.
        await ImportAsync(new DateTime(2026, 12, 3));

        var row = Assert.Single(await _host.Resolve<IGoogleTrackingService>().ListAllAsync(TrackingHost.AppA, new()));
        Assert.Equal((first.Id, 68), (row.Id, row.ScreenPageViews));
    }

    [Fact]
    public async Task GetDataTrackingAndSaveAsync_WithoutCredentialsFile_ThrowItsCause()
    {
        // RecordPageViews is not called, so ga-credentials.json is absent; both the repository
        // fetch and the service import are expected to surface FileNotFoundException itself.
        await Assert.ThrowsAsync<FileNotFoundException>(() => _host.Resolve<IGoogleTrackingRepository>().GetDataTracking(TrackingHost.AppA,
            new GoogleTrackingRequestModel { PropertyId = "123", FromDate = new DateTime(2026, 12, 1), ToDate = new DateTime(2026, 12, 2) }));
        await Assert.ThrowsAsync<FileNotFoundException>(() => ImportAsync(new DateTime(2026, 12, 2)));
    }

    // Application A: /news/1 (1), /news/2 (2), /about (3), saved in that order; application B: /news/1 (10).
    private async Task<List<GoogleTrackingEntity>> SeedAsync()
    {
        // Each row is saved in its own call, so LastModifiedOnDate rises in the order /news/1,
        // /news/2, /about; the descending sort test relies on that order.
        var saved = new List<GoogleTrackingEntity>();
        foreach (var (url, views, day) in new[] { ("/news/1", 1, 1), ("/news/2", 2, 2), ("/about", 3, 1) })
        {
            saved.AddRange(await _host.Resolve<IGoogleTrackingRepository>().SaveAsync(TrackingHost.AppA,
                new[] { new GoogleTrackingEntity { Url = url, ScreenPageViews = views, CreatedOnDate = new DateTime(2026, 12, day) } }, Actor.UserId));
        }
        // Application B's /news/1 repeats A's URL, so the queries and FindByUrlAsync show that
        // they stay within one application.
        await _host.Resolve<IGoogleTrackingRepository>().SaveAsync(TrackingHost.AppB,
            new[] { new GoogleTrackingEntity { Url = "/news/1", ScreenPageViews = 10, CreatedOnDate = new DateTime(2026, 12, 1) } }, Actor.UserId);
        return saved;
    }

    [Fact]
    public async Task SaveAsync_WithoutId_TheSameDayAgainInOneScope_UpdatesTheRow()
    {
        // One repository, and so one scope, serves both saves; with no CreatedOnDate, both map to
        // the same day id and the second is expected to overwrite the first.
        var repository = _host.Resolve<IGoogleTrackingRepository>();
        await repository.SaveAsync(TrackingHost.AppA, new[] { new GoogleTrackingEntity { Url = "/about", ScreenPageViews = 3 } }, Actor.UserId);

        await repository.SaveAsync(TrackingHost.AppA, new[] { new GoogleTrackingEntity { Url = "/about", ScreenPageViews = 30 } }, Actor.UserId);

        Assert.Equal(30, Assert.Single(await _host.Resolve<IGoogleTrackingService>().ListAllAsync(TrackingHost.AppA, new())).ScreenPageViews);
    }

    /// <summary>
    /// ListId uses the helper's id built from URL, day and application, matching /about on day 1;
    /// ListTextSearch matches any term; FullTextSearch matches part of a URL; CreatedOnDate on day
    /// 2 picks /news/2.
    /// </summary>
    public static TheoryData<string, GoogleTrackingQueryModel, int[]> Filters => new()
    {
        { "none, within one application", new(), new[] { 1, 2, 3 } },
        { "ListId", new() { ListId = new() { TrackingHelper.BuildGoogleTrackingId(new() { Url = "/about", CreatedOnDate = new DateTime(2026, 12, 1) }, TrackingHost.AppA) } }, new[] { 3 } },
        { "ListTextSearch, any term", new() { ListTextSearch = new() { "/news/2", "about" } }, new[] { 2, 3 } },
        { "FullTextSearch", new() { FullTextSearch = "news" }, new[] { 1, 2 } },
        { "CreatedOnDate, exact", new() { CreatedOnDate = new DateTime(2026, 12, 2) }, new[] { 2 } },
    };

    [Theory]
    [MemberData(nameof(Filters))]
    public async Task ListAllAsync_AppliesEachFilter(string filter, GoogleTrackingQueryModel query, int[] expectedViews)
    {
        await SeedAsync();

        var rows = await _host.Resolve<IGoogleTrackingService>().ListAllAsync(TrackingHost.AppA, query);

        // Views are sorted before comparing because the order of ListAllAsync is not under test.
        Assert.True(expectedViews.SequenceEqual(rows.Select(r => r.ScreenPageViews).Order()), filter);
    }

    [Fact]
    public async Task GetAllAsync_DescendingLastModifiedSort_PagesTheLastModifiedFirst()
    {
        await SeedAsync();

        var page = await _host.Resolve<IGoogleTrackingService>().GetAllAsync(TrackingHost.AppA,
            new() { CurrentPage = 1, PageSize = 2, Sort = "-LastModifiedOnDate" });

        Assert.Equal(3, page.TotalCount);
        // Descending LastModifiedOnDate puts the last two saves first; TotalCount is 3 because B's
        // row is excluded.
        Assert.Equal(new[] { "/about", "/news/2" }, page.Items.Select(r => r.Url));
    }

    [Fact]
    public async Task FindAsyncAndFindByUrlAsync_FindStoredRowsOfTheApplication()
    {
        var saved = await SeedAsync();
        var repository = _host.Resolve<IGoogleTrackingRepository>();

        Assert.Equal("/news/2", (await repository.FindAsync(TrackingHost.AppA, saved[1].Id)).Url);
        // An id from application A is not found under B.
        Assert.Null(await repository.FindAsync(TrackingHost.AppB, saved[1].Id));
        // FindByUrlAsync is reached through the concrete repository, not through the interface.
        var byUrl = await ((GoogleTrackingRepository)repository).FindByUrlAsync(TrackingHost.AppA, "/news/1");
        Assert.Equal(1, Assert.Single(byUrl).ScreenPageViews);
    }
}
