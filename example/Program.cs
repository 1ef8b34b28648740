/*
 * Wires the tracking module and a fixed URL list into a host, recreates the tracking database,
 * then runs each job once. Every service is resolved from one scope. Object page views are saved
 * as a batch and singly, then listed by type, paged by views and totalled for one object. Google
 * Analytics page views for one week are then imported, listed and paged. The database has to be
 * recreated before the first save, since the saves write to its tables.
 */
using GALREVAN.Framework.Business;
using GALREVAN.TrackingMng.Business;
using GALREVAN.TrackingMng.DB;
using GALREVAN.TrackingMng.Entities;
using GALREVAN.UrlMng.Business;
using GALREVAN.UrlMng.Entities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

// A host's part: load the tracking module, then run each job once on this folder's small data.
var applicationId = Guid.Parse("6f1c2a9e-0000-4000-8000-000000000001");
// Object ids are kept as Guid text because the total lookup further down parses shirtId back into
// a Guid.
var shirtId = Guid.Parse("6f1c2a9e-0000-4000-8000-0000000000a1").ToString();
var hatId = Guid.Parse("6f1c2a9e-0000-4000-8000-0000000000a2").ToString();
var actor = new RequestUser { UserId = Guid.Parse("6f1c2a9e-0000-4000-8000-0000000000ff") };

var builder = Host.CreateApplicationBuilder(args);
builder.Services.RegisterTrackingMngComponents(builder.Configuration);
// The import tests expect the import to keep only pages whose URL entry in the same application
// has ResponseType OkResult, so /old-sale would be left out.
builder.Services.AddSingleton<IUrlMngService>(new UrlMngService(new[]
{
    new UrlEntity { ApplicationId = applicationId, Uri = "/", ResponseType = "OkResult" },
    new UrlEntity { ApplicationId = applicationId, Uri = "/products/red-shirt", ResponseType = "OkResult" },
    new UrlEntity { ApplicationId = applicationId, Uri = "/old-sale", ResponseType = "RedirectResult" },
}));
using var host = builder.Build();
using var scope = host.Services.CreateScope();
var database = scope.ServiceProvider.GetRequiredService<TrackingMngDbContext>().Database;
// Deleting before creating gives an empty schema on every run, so the counts printed below don't
// grow with earlier runs.
database.EnsureDeleted();
database.EnsureCreated();

var objects = scope.ServiceProvider.GetRequiredService<IObjectTrackingService>();
// The two shirt records fall on different days, so they are expected to stay two rows rather than
// merge into one daily row.
var batch = await objects.SaveAsync(applicationId, new[]
{
    new ObjectTrackingEntity { ObjectId = shirtId, ObjectCode = "RED-SHIRT", ObjectName = "Red shirt", ObjectType = "product", PageViews = 12, CreatedOnDate = new DateTime(2026, 12, 1) },
    new ObjectTrackingEntity { ObjectId = shirtId, ObjectCode = "RED-SHIRT", ObjectName = "Red shirt", ObjectType = "product", PageViews = 8, CreatedOnDate = new DateTime(2026, 12, 2) },
    new ObjectTrackingEntity { ObjectId = hatId, ObjectCode = "BLUE-HAT", ObjectName = "Blue hat", ObjectType = "product", PageViews = 5, CreatedOnDate = new DateTime(2026, 12, 2) },
}, actor);
Console.WriteLine($"Saved a batch of {batch.Count()} object records");
var single = await objects.SaveAsync(applicationId,
    new ObjectTrackingEntity { ObjectId = "home", ObjectCode = "HOME", ObjectName = "Home page", ObjectType = "page", PageViews = 30 }, actor);
Console.WriteLine($"Saved one: {single.ObjectName}, {single.PageViews} views on {single.CreatedOnDate:yyyy-MM-dd}");

Console.WriteLine("Products:");
foreach (var record in await objects.ListAllAsync(applicationId, new() { ObjectType = "product" }))
{
    Console.WriteLine($"  {record.ObjectName} on {record.CreatedOnDate:yyyy-MM-dd}: {record.PageViews} views");
}
// Of the four rows saved, the descending sort by views puts Home page 30 and Red shirt 12 on page
// 1.
var objectPage = await objects.GetAllAsync(applicationId, new() { CurrentPage = 1, PageSize = 2, Sort = "-PageViews" });
Console.WriteLine($"Page 1, 2 a page, by views ({objectPage.TotalCount} records in all): "
    + string.Join(", ", objectPage.Items.Select(r => $"{r.ObjectName} {r.PageViews}")));
// The two shirt rows sum to 12 + 8 = 20.
var shirtViews = await objects.GetPageViewsByObjectAsync(applicationId, Guid.Parse(shirtId));
Console.WriteLine($"Red shirt, total views: {shirtViews.TotalPageViews}");

var google = scope.ServiceProvider.GetRequiredService<IGoogleTrackingService>();
// The import reads ga-credentials.json and ga-pageviews.json from the working directory, and
// throws FileNotFoundException when the credentials file is absent.
var imported = await google.SaveAsync(applicationId,
    new() { PropertyId = "123456", FromDate = new DateTime(2026, 12, 1), ToDate = new DateTime(2026, 12, 7) }, actor);
Console.WriteLine($"Imported {imported.Count()} pages from Google Analytics for 2026-12-01 to 2026-12-07");
foreach (var record in await google.ListAllAsync(applicationId, new()))
{
    Console.WriteLine($"  {record.Url}: {record.ScreenPageViews} views");
}
var googlePage = await google.GetAllAsync(applicationId, new() { CurrentPage = 1, PageSize = 1, Sort = "-ScreenPageViews" });
Console.WriteLine($"Page 1, 1 a page, by views ({googlePage.TotalCount} records in all): "
    + string.Join(", ", googlePage.Items.Select(r => $"{r.Url} {r.ScreenPageViews}")));
