/*
 * Reads and writes Google page-view rows for one application through the EF Core context, and
 * builds new rows from a Google Analytics Data API report. List and page queries start from
 * BuildQuery, which scopes rows to the application, writes paging defaults into the query model
 * and applies its filters. GetDataTracking turns a report into unsaved entities that already carry
 * Ids, and SaveAsync then updates or inserts them in one batch. All reads are no-tracking, so
 * SaveAsync re-attaches the rows it loads with Update before saving.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Google.Analytics.Data.V1Beta;
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.Framework.Entities;
using GALREVAN.TrackingMng.Business.Models;
using GALREVAN.TrackingMng.DB;
using GALREVAN.TrackingMng.Entities;
using LinqKit;

namespace GALREVAN.TrackingMng.Business
{
    public class GoogleTrackingRepository : IGoogleTrackingRepository
    {
        private readonly TrackingMngDbContext _dbContext;

        public GoogleTrackingRepository(TrackingMngDbContext trackingMngDbContext)
        {
            _dbContext = trackingMngDbContext;
        }

        public virtual async Task<IEnumerable<GoogleTrackingEntity>> ListAllAsync(Guid applicationId, GoogleTrackingQueryModel queryModel)
        {
            // Page values are fixed before BuildQuery runs, and the list below applies no Skip or
            // Take, so every matching row is returned.
            queryModel.CurrentPage = 1;
            queryModel.PageSize = 999;
            var query = BuildQuery(applicationId, queryModel);

            return await query.ToListAsync();
        }

        public virtual async Task<Pagination<GoogleTrackingEntity>> GetAllAsync(Guid applicationId, GoogleTrackingQueryModel queryModel)
        {
            // Sort is checked only after BuildQuery has passed it through FormatSortInput and
            // filled a null CurrentPage and PageSize with 1 and 20, so the comparison and the
            // .Value reads below rely on it running first.
            var query = BuildQuery(applicationId, queryModel);
            var sort = string.Empty;
            // An empty sort or "-LastModifiedOnDate" both order descending by LastModifiedOnDate
            // and pass an empty sort string to GetPagedAsync.
            if (string.IsNullOrWhiteSpace(queryModel.Sort) || queryModel.Sort.Equals("-LastModifiedOnDate"))
            {
                query = query.OrderByDescending(x => x.LastModifiedOnDate);
            }
            else
            {
                sort = queryModel.Sort;
            }
            return await query.GetPagedAsync(queryModel.CurrentPage.Value, queryModel.PageSize.Value, sort);
        }


        public virtual async Task<GoogleTrackingEntity> FindAsync(Guid applicationId, Guid id)
        {
            // The returned entity is detached, so a caller that changes it must attach it again,
            // as SaveAsync does with Update.
            return await _dbContext
                .GoogleTrackings
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Id == id);
        }

        public virtual async Task<List<GoogleTrackingEntity>> FindByUrlAsync(Guid applicationId, string url)
        {
            return await _dbContext.GoogleTrackings
                .AsNoTracking()
                .Where(x => x.ApplicationId == applicationId && x.Url == url)
                .ToListAsync();
        }

        /// <summary>
        /// Gives rows with an empty Id their daily Id, updates rows whose Id is found for this
        /// application and inserts the others; all changes are written in a single SaveChangesAsync
        /// at the end.
        /// </summary>
        public virtual async Task<IEnumerable<GoogleTrackingEntity>> SaveAsync(Guid applicationId, IEnumerable<GoogleTrackingEntity> googleTrackings, Guid actorId)
        {
            var updates = new List<GoogleTrackingEntity>();
            foreach (var googleTracking in googleTrackings)
            {
                GoogleTrackingEntity entity = null;
                // Rows from GetDataTracking already carry an Id, so this branch serves callers
                // that pass rows without one; both branches then look the Id up the same way.
                if (googleTracking.Id == Guid.Empty)
                {
                    googleTracking.Id = TrackingHelper.BuildGoogleTrackingId(googleTracking, applicationId);
                    // Lookups query the database untracked, so a row added earlier in this same
                    // batch is not found here.
                    entity = await FindAsync(applicationId, googleTracking.Id);
                }
                else
                {
                    entity = await FindAsync(applicationId, googleTracking.Id);
                }

                // A stored row keeps its own CreatedOnDate and CreatedByUserId, because only Url,
                // ScreenPageViews and ApplicationId are copied onto it; Update then re-attaches
                // it, since FindAsync returned it untracked.
                if (entity != null)
                {
                    entity.Url = googleTracking.Url;
                    entity.ScreenPageViews = googleTracking.ScreenPageViews;
                    entity.ApplicationId = applicationId;
                    entity.UpdateTracking(actorId);
                    _dbContext.GoogleTrackings.Update(entity);
                    updates.Add(entity);
                }
                else
                {
                    googleTracking.ApplicationId = applicationId;
                    googleTracking.CreatedByUserId = actorId;
                    googleTracking.UpdateTracking(actorId);
                    _dbContext.GoogleTrackings.Add(googleTracking);
                    updates.Add(googleTracking);
                }
            }
            await _dbContext.SaveChangesAsync();
            // Saved rows are let go, so a later save in this scope can load and update them.
            _dbContext.ChangeTracker.Clear();
            return updates;
        }

        protected virtual IQueryable<GoogleTrackingEntity> BuildQuery(Guid applicationId, GoogleTrackingQueryModel queryModel)
        {
            queryModel.PageSize = queryModel.PageSize ?? 20;
            queryModel.CurrentPage = queryModel.CurrentPage ?? 1;
            queryModel.Sort = QueryUtils.FormatSortInput(queryModel.Sort);
            var query = _dbContext.GoogleTrackings.AsNoTracking().Where(q => q.ApplicationId == applicationId);

            // Rows must have one of the listed Ids; a null or empty list adds no filter.
            if (queryModel.ListId != null && queryModel.ListId.Any())
            {
                query = query.Where(x => queryModel.ListId.Contains(x.Id));
            }

            if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Any())
            {
                // Each term is OR-ed in, so a row matches when its Url contains any term; for
                // example, terms "blog" and "news" keep both "/blog/a" and "/news/b". The foreach
                // variable is fresh on each pass, so every lambda keeps its own term.
                var predicate = PredicateBuilder.New<GoogleTrackingEntity>();
                foreach (var item in queryModel.ListTextSearch)
                {
                    predicate = predicate.Or(q => q.Url.Contains(item));
                }
                query = query.Where(predicate);
            }
            // This term is AND-ed with the earlier filters, so together with a term list it
            // narrows the OR-ed matches further.
            if (!string.IsNullOrWhiteSpace(queryModel.FullTextSearch))
            {
                var searchText = queryModel.FullTextSearch;

                query = query.Where(q => q.Url.Contains(searchText));
            }

            if (queryModel.CreatedOnDate.HasValue)
            {
                // CreatedOnDate must equal the given value exactly, time of day included;
                // GetDataTracking stamps its rows with the report's start date.
                query = query.Where(q => q.CreatedOnDate == queryModel.CreatedOnDate);
            }

            return query;
        }

        /// <summary>
        /// Runs a report of screenPageViews per pagePath for the requested dates; returns null on a
        /// null response and throws any exception on to the caller.
        /// </summary>
        public virtual async Task<IEnumerable<GoogleTrackingEntity>> GetDataTracking(Guid applicationId, GoogleTrackingRequestModel model)
        {
            try
            {
                // The credentials file is resolved against the process's current working
                // directory, so the host must start in the folder that holds ga-credentials.json.
                var credentialsPath = Path.GetFullPath(Path.Combine(Directory.GetCurrentDirectory(), "ga-credentials.json"));

                var builder = new BetaAnalyticsDataClientBuilder()
                {
                    CredentialsPath = credentialsPath
                };

                var client = await builder.BuildAsync();

                // One dimension and one metric are requested, so each row holds one page path and
                // its view count over the whole date range; the API takes dates as yyyy-MM-dd
                // text.
                var request = new RunReportRequest
                {
                    Property = $"properties/{model.PropertyId}",
                    Dimensions = { new Dimension { Name = "pagePath" } },
                    Metrics = { new Metric { Name = "screenPageViews" } },
                    DateRanges = { new DateRange {
                            StartDate = model.FromDate.ToString("yyyy-MM-dd"),
                            EndDate = model.ToDate.ToString("yyyy-MM-dd")
                        } }
                };

                var response = await client.RunReportAsync(request);

                if (response == null)
                {
                    return null;
                }
                var googleTrackings = new List<GoogleTrackingEntity>();
                foreach (var row in response.Rows)
                {
                    var track = new GoogleTrackingEntity();
                    // Every row gets the range's start date, so a three-day range is stored as one
                    // row per path, dated on its first day.
                    track.CreatedOnDate = model.FromDate;
                    track.ApplicationId = applicationId;
                    if (row.DimensionValues != null && row.DimensionValues.Any())
                    {
                        // Only the first value is read, matching the single dimension requested;
                        // an empty path leaves Url unset, and the service later skips such rows.
                        var pagePath = row.DimensionValues.FirstOrDefault()?.Value;

                        if (!string.IsNullOrEmpty(pagePath))
                        {
                            track.Url = pagePath;
                        }
                    }

                    if (row.MetricValues != null && row.MetricValues.Any())
                    {
                        var screenPageViews = row.MetricValues.FirstOrDefault()?.Value;

                        if (!string.IsNullOrEmpty(screenPageViews))
                        {
                            // Convert.ToInt32 throws on a non-numeric or over-Int32 value, which
                            // fails the whole report.
                            track.ScreenPageViews = Convert.ToInt32(screenPageViews);
                        }
                    }

                    // The Id is built last, after CreatedOnDate, ApplicationId, Url and
                    // ScreenPageViews are filled, so the finished row is what gets passed in.
                    track.Id = TrackingHelper.BuildGoogleTrackingId(track, applicationId);
                    googleTrackings.Add(track);
                }

                return googleTrackings;
            }
            catch (Exception )
            {
                throw;
            }
        }

    }
}
