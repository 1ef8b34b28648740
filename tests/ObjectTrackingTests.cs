/*
 * Tests saving and querying object page views through the object tracking service and repository,
 * on a TrackingHost without URLs. Saves are expected to key rows by object, UTC day and
 * application. A second save on the same day therefore updates a row, and a save with a stored Id
 * keeps the row's creation data. SeedAsync gives application A four rows over three days and
 * application B one row; the filter, paging and total tests look at A.
 */
using GALREVAN.Framework.Business;
using GALREVAN.TrackingMng.Business;
using GALREVAN.TrackingMng.Business.Models;
using GALREVAN.TrackingMng.Entities;

namespace GALREVAN.TrackingMng.Tests;

public class ObjectTrackingTests : IDisposable
{
    /// <summary>
    /// Object ids are Guid text because GetPageViewsByObjectAsync takes them back as Guids.
    /// </summary>
    private static readonly string O1 = Guid.Parse("00000000-0000-0000-0000-0000000000a1").ToString();
    private static readonly string O2 = Guid.Parse("00000000-0000-0000-0000-0000000000a2").ToString();
    private static readonly string O3 = Guid.Parse("00000000-0000-0000-0000-0000000000a3").ToString();
    private static readonly RequestUser Actor = new() { UserId = Guid.NewGuid() };

    private readonly TrackingHost _host = new();

    public void Dispose() => _host.Dispose();

    /// <summary>
    /// A null created leaves the day to the save; the batch test expects that day to be today in
    /// UTC.
    /// </summary>
    private static ObjectTrackingEntity Record(string objectId, string code, string name, string type, int views, DateTime? created = null) =>
        new() { ObjectId = objectId, ObjectCode = code, ObjectName = name, ObjectType = type, PageViews = views, CreatedOnDate = created };

    // Application A: views 5, 7, 4, 2; application B: 100.
    private async Task SeedAsync()
    {
        // The times near midnight, 23:30 on day 2 and 00:10 on day 3, let the day filters show
        // whole-day bounds and the exact filter show that it compares the full time.
        await _host.Resolve<IObjectTrackingService>().SaveAsync(TrackingHost.AppA, new[]
        {
            Record(O1, "C-RED", "Red shirt", "product", 5, new DateTime(2026, 12, 1, 8, 0, 0)),
            Record(O1, "C-RED", "Red shirt", "product", 7, new DateTime(2026, 12, 2, 23, 30, 0)),
            Record(O2, "C-BLUE", "Blue hat", "product", 4, new DateTime(2026, 12, 2, 9, 0, 0)),
            Record(O3, "C-GREEN", "Green page", "page", 2, new DateTime(2026, 12, 3, 0, 10, 0)),
        }, Actor);
        await _host.Resolve<IObjectTrackingService>().SaveAsync(TrackingHost.AppB,
            Record(O1, "C-RED", "Red shirt", "product", 100, new DateTime(2026, 12, 1, 8, 0, 0)), Actor);
    }

    [Fact]
    public async Task SaveAsync_BatchAndSingle_StoreRecordsUnderTheirDailyId()
    {
        // Neither batch record has a date, so both are expected under today's UTC ids; the single
        // O1 record dated yesterday gets a different id.
        var batch = await _host.Resolve<IObjectTrackingService>().SaveAsync(TrackingHost.AppA,
            new[] { Record(O1, "C1", "One", "product", 3), Record(O2, "C2", "Two", "product", 4) }, Actor);
        var single = await _host.Resolve<IObjectTrackingService>().SaveAsync(TrackingHost.AppA,
            Record(O1, "C1", "One", "product", 9, DateTime.UtcNow.Date.AddDays(-1)), Actor);

        // Only ObjectId and CreatedOnDate are set, which is enough for the helper to rebuild the
        // expected id.
        var today = new ObjectTrackingEntity { ObjectId = O1, CreatedOnDate = DateTime.UtcNow };
        Assert.Equal(TrackingHelper.BuildObjectTrackingId(today, TrackingHost.AppA), batch.First().Id);
        Assert.NotEqual(batch.First().Id, single.Id);
        var stored = await _host.Resolve<IObjectTrackingRepository>().FindAsync(TrackingHost.AppA, single.Id);
        Assert.Equal(9, stored.PageViews);
        Assert.Equal(Actor.UserId, stored.CreatedByUserId);
        // The same id is not found under application B.
        Assert.Null(await _host.Resolve<IObjectTrackingRepository>().FindAsync(TrackingHost.AppB, single.Id));
        // Three rows: O1 today, O2 today and O1 yesterday.
        Assert.Equal(3, (await _host.Resolve<IObjectTrackingService>().ListAllAsync(TrackingHost.AppA, new())).Count());
    }

    [Fact]
    public async Task SaveAsync_WithStoredId_UpdatesTheRowAndKeepsItsCreation()
    {
        var saved = await _host.Resolve<IObjectTrackingService>().SaveAsync(TrackingHost.AppA,
            Record(O1, "C1", "One", "product", 3, new DateTime(2026, 12, 1)), Actor);
        var editor = new RequestUser { UserId = Guid.NewGuid() };

        // The stored Id, no CreatedOnDate and a different actor: the row is expected to be
        // updated, not added.
        await _host.Resolve<IObjectTrackingService>().SaveAsync(TrackingHost.AppA,
            new ObjectTrackingEntity { Id = saved.Id, ObjectId = O1, ObjectCode = "C1", ObjectName = "Renamed", ObjectType = "product", PageViews = 11 }, editor);

        var rows = await _host.Resolve<IObjectTrackingService>().ListAllAsync(TrackingHost.AppA, new());
        var row = Assert.Single(rows);
        Assert.Equal(("Renamed", 11), (row.ObjectName, row.PageViews));
        // The creation day and creator stay; only LastModifiedByUserId takes the editor.
        Assert.Equal(new DateTime(2026, 12, 1), row.CreatedOnDate);
        Assert.Equal((Actor.UserId, editor.UserId), (row.CreatedByUserId, row.LastModifiedByUserId));
    }

    [Fact]
    public async Task SaveAsync_WithoutId_TheSameDayAgainInOneScope_UpdatesTheRow()
    {
        // Both saves go through one service instance and fall on the same day, so the second is
        // expected to replace 3 with 9.
        var service = _host.Resolve<IObjectTrackingService>();
        await service.SaveAsync(TrackingHost.AppA, Record(O1, "C1", "One", "product", 3), Actor);

        await service.SaveAsync(TrackingHost.AppA, Record(O1, "C1", "One", "product", 9), Actor);

        var rows = await _host.Resolve<IObjectTrackingService>().ListAllAsync(TrackingHost.AppA, new());
        Assert.Equal(9, Assert.Single(rows).PageViews);
    }

    /// <summary>
    /// ListId rebuilds O2's id from midnight of day 2 and still matches the 09:00 row;
    /// ListTextSearch matches a name or a code; CreatedOnDate matches to the minute and picks only
    /// 23:30; From 12:00 lies after To 01:00 yet both day 2 rows match, so both bounds are widened
    /// to whole days.
    /// </summary>
    public static TheoryData<string, ObjectTrackingQueryModel, int[]> Filters => new()
    {
        { "none, within one application", new(), new[] { 2, 4, 5, 7 } },
        { "ListId", new() { ListId = new() { TrackingHelper.BuildObjectTrackingId(Record(O2, "", "", "", 0, new DateTime(2026, 12, 2)), TrackingHost.AppA) } }, new[] { 4 } },
        { "ListTextSearch, any term", new() { ListTextSearch = new() { "Blue", "C-RED" } }, new[] { 4, 5, 7 } },
        { "FullTextSearch", new() { FullTextSearch = "Green" }, new[] { 2 } },
        { "CreatedOnDate, exact", new() { CreatedOnDate = new DateTime(2026, 12, 2, 23, 30, 0) }, new[] { 7 } },
        { "CreatedOnDateFrom/To, whole days", new() { CreatedOnDateFrom = new DateTime(2026, 12, 2, 12, 0, 0), CreatedOnDateTo = new DateTime(2026, 12, 2, 1, 0, 0) }, new[] { 4, 7 } },
        { "ObjectId", new() { ObjectId = O1 }, new[] { 5, 7 } },
        { "ObjectCode", new() { ObjectCode = "C-BLUE" }, new[] { 4 } },
        { "ObjectType", new() { ObjectType = "page" }, new[] { 2 } },
    };

    [Theory]
    [MemberData(nameof(Filters))]
    public async Task ListAllAsync_AppliesEachFilter(string filter, ObjectTrackingQueryModel query, int[] expectedViews)
    {
        await SeedAsync();

        var rows = await _host.Resolve<IObjectTrackingService>().ListAllAsync(TrackingHost.AppA, query);

        Assert.True(expectedViews.SequenceEqual(rows.Select(r => r.PageViews).Order()), filter);
    }

    [Fact]
    public async Task GetAllAsync_ReturnsTheSortedPageAndTheTotal()
    {
        await SeedAsync();

        // The spaces around -PageViews are expected to be stripped; descending order gives 7, 5,
        // 4, 2, so page 2 with two a page is 4, 2.
        var page = await _host.Resolve<IObjectTrackingService>().GetAllAsync(TrackingHost.AppA,
            new() { CurrentPage = 2, PageSize = 2, Sort = " -PageViews " });

        Assert.Equal(4, page.TotalCount);
        Assert.Equal(new[] { 4, 2 }, page.Items.Select(r => r.PageViews));
    }

    [Fact]
    public async Task GetAllAsync_ByDefault_PagesTheLastModifiedFirst()
    {
        foreach (var views in new[] { 1, 2, 3 })
        {
            // The same object on days 1, 2 and 3 makes three rows, saved in that order.
            await _host.Resolve<IObjectTrackingService>().SaveAsync(TrackingHost.AppA, Record(O1, "C1", "One", "product", views, new DateTime(2026, 12, views)), Actor);
        }

        // With no Sort and no CurrentPage, the last modified rows come first on page 1.
        var page = await _host.Resolve<IObjectTrackingService>().GetAllAsync(TrackingHost.AppA, new() { PageSize = 2 });

        Assert.Equal(new[] { 3, 2 }, page.Items.Select(r => r.PageViews));
    }

    [Fact]
    public async Task GetPageViewsByObjectAsync_SumsTheObjectsRowsInOneApplication()
    {
        await SeedAsync();
        var service = _host.Resolve<IObjectTrackingService>();

        // O1 in application A sums 5 + 7 = 12; B's 100 is not counted.
        Assert.Equal(12, (await service.GetPageViewsByObjectAsync(TrackingHost.AppA, Guid.Parse(O1))).TotalPageViews);
        // An object with no rows in the application totals 0 rather than null.
        Assert.Equal(0, (await service.GetPageViewsByObjectAsync(TrackingHost.AppB, Guid.Parse(O2))).TotalPageViews);
    }
}
