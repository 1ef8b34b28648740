/*
 * Stores per-object page-view rows for one application and answers queries over them. BuildQuery
 * scopes rows to the application, writes paging defaults into the query model and ANDs its
 * filters. ListAllAsync and GetAllAsync read through it, and GetPageViewsByObjectAsync totals
 * views for one object by listing all of its rows. Saving goes through the batch SaveAsync, which
 * the single-row overload wraps; it updates found rows and inserts the rest in one
 * SaveChangesAsync.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.Framework.Entities;
using GALREVAN.TrackingMng.DB;
using GALREVAN.TrackingMng.Entities;
using GALREVAN.TrackingMng.Business.Models;
using LinqKit;
using GALREVAN.Framework.Business;

namespace GALREVAN.TrackingMng.Business
{
    public class ObjectTrackingRepository : IObjectTrackingRepository
    {
        private readonly TrackingMngDbContext _dbContext;

        public ObjectTrackingRepository(TrackingMngDbContext trackingMngDbContext)
        {
            _dbContext = trackingMngDbContext;
        }

        public virtual async Task<IEnumerable<ObjectTrackingEntity>> ListAllAsync(Guid applicationId, ObjectTrackingQueryModel queryModel)
        {
            // Page values are fixed before BuildQuery runs, and the list applies no Skip or Take,
            // so every matching row is returned.
            queryModel.CurrentPage = 1;
            queryModel.PageSize = 999;
            var query = BuildQuery(applicationId, queryModel);

            return await query.ToListAsync();
        }

        /// <summary>
        /// Sums PageViews over every row of the object in this application, across all dates; with
        /// no rows the total stays at 0.
        /// </summary>
        public virtual async Task<ObjectTrackingResponseModel> GetPageViewsByObjectAsync(Guid applicationId, Guid objectId)
        {
            ObjectTrackingResponseModel result = new ObjectTrackingResponseModel 
            { 
                ObjectId = objectId.ToString(),
                TotalPageViews = 0
            };
            // ObjectId is compared as text, so the stored value must match Guid.ToString() output,
            // which is the lowercase hyphenated form such as
            // "0f8fad5b-d9cb-469f-a165-70867728950e".
            ObjectTrackingQueryModel queryModel = new ObjectTrackingQueryModel
            {
                ObjectId = objectId.ToString()
            };
            var listObject = await ListAllAsync(applicationId, queryModel);
            if (listObject != null && listObject.Any())
            {
                result.TotalPageViews = listObject.Sum(s => s.PageViews);          
            }
            return result;
        }

        public virtual async Task<Pagination<ObjectTrackingEntity>> GetAllAsync(Guid applicationId, ObjectTrackingQueryModel queryModel)
        {
            // BuildQuery has already formatted Sort and filled a null CurrentPage and PageSize
            // with 1 and 20, so the check and the .Value reads below rely on it running first.
            var query = BuildQuery(applicationId, queryModel);
            var sort = string.Empty;
            // Both an empty sort and "-LastModifiedOnDate" give descending order by
            // LastModifiedOnDate with no further sort string.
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


        public virtual async Task<ObjectTrackingEntity> FindAsync(Guid applicationId, Guid id)
        {
            // The entity is read detached; SaveAsync re-attaches the rows it gets from here with
            // Update.
            return await _dbContext
                .ObjectTrackings
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Id == id);
        }

        public virtual async Task<ObjectTrackingEntity> SaveAsync(Guid applicationId, ObjectTrackingEntity objectTracking, Guid actorId)
        {
            // The single row goes through the batch path, so it is written at once and the tracker
            // is cleared; the updated or inserted entity comes back.
            return (await SaveAsync(applicationId, new[] { objectTracking }, actorId)).FirstOrDefault();
        }

        /// <summary>
        /// Gives rows with an empty Id their daily Id, updates matching rows and inserts the others;
        /// all changes are written in one SaveChangesAsync.
        /// </summary>
        public virtual async Task<IEnumerable<ObjectTrackingEntity>> SaveAsync(Guid applicationId, IEnumerable<ObjectTrackingEntity> objectTrackings, Guid actorId)
        {
            var updates = new List<ObjectTrackingEntity>();
            foreach (var objectTracking in objectTrackings)
            {
                ObjectTrackingEntity entity = null;
                // Rows without an Id get one from TrackingHelper; lookups go to the database
                // untracked, so a row added earlier in this batch is not seen.
                if (objectTracking.Id == Guid.Empty)
                {
                    objectTracking.Id = TrackingHelper.BuildObjectTrackingId(objectTracking, applicationId);
                    entity = await FindAsync(applicationId, objectTracking.Id);
                }
                else
                {
                    entity = await FindAsync(applicationId, objectTracking.Id);
                }

                // A found row gets the object fields and PageViews copied while keeping its
                // original creation data, and Update re-attaches the untracked row.
                if (entity != null)
                {
                    entity.ObjectId = objectTracking.ObjectId;
                    entity.ObjectCode = objectTracking.ObjectCode;
                    entity.ObjectName = objectTracking.ObjectName;
                    entity.ObjectType = objectTracking.ObjectType;
                    entity.PageViews = objectTracking.PageViews;
                    entity.ApplicationId = applicationId;
                    entity.UpdateTracking(actorId);
                    _dbContext.ObjectTrackings.Update(entity);
                    updates.Add(entity);
                }
                else
                {
                    // A new row takes the application and the actor as its creator and is added
                    // with the Id set above or the one supplied.
                    objectTracking.ApplicationId = applicationId;
                    objectTracking.CreatedByUserId = actorId;
                    objectTracking.UpdateTracking(actorId);
                    _dbContext.ObjectTrackings.Add(objectTracking);
                    updates.Add(objectTracking);
                }
            }
            await _dbContext.SaveChangesAsync();
            // Saved rows are let go, so a later save in this scope can load and update them.
            _dbContext.ChangeTracker.Clear();
            return updates;
        }

        protected virtual IQueryable<ObjectTrackingEntity> BuildQuery(Guid applicationId, ObjectTrackingQueryModel queryModel)
        {
            queryModel.PageSize = queryModel.PageSize ?? 20;
            queryModel.CurrentPage = queryModel.CurrentPage ?? 1;
            queryModel.Sort = QueryUtils.FormatSortInput(queryModel.Sort);
            var query = _dbContext.ObjectTrackings.AsNoTracking().Where(q => q.ApplicationId == applicationId);

            if (queryModel.ListId != null && queryModel.ListId.Any())
            {
                query = query.Where(x => queryModel.ListId.Contains(x.Id));
            }

            if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Any())
            {
                var predicate = PredicateBuilder.New<ObjectTrackingEntity>();
                foreach (var item in queryModel.ListTextSearch)
                {
                    // A row matches when its name or its code contains any of the terms; the
                    // per-pass foreach variable gives each lambda its own term.
                    predicate = predicate.Or(q => q.ObjectName.Contains(item) || q.ObjectCode.Contains(item));
                }
                query = query.Where(predicate);
            }
            if (!string.IsNullOrWhiteSpace(queryModel.FullTextSearch))
            {
                var searchText = queryModel.FullTextSearch;
                
                // This term is AND-ed with the other filters and is checked against both name and
                // code.
                query = query.Where(q => q.ObjectName.Contains(searchText) || q.ObjectCode.Contains(searchText));
            }

            if (queryModel.CreatedOnDate.HasValue)
            {
                // This is an exact match, time of day included, unlike the date-only range below.
                query = query.Where(q => q.CreatedOnDate == queryModel.CreatedOnDate);
            }

            if (queryModel.CreatedOnDateFrom.HasValue)
            {
                // From and To compare date parts only and are inclusive, so a From and To on the
                // same day keep that whole day; for example, a row stamped at 23:59 on the To day
                // still counts.
                query = query.Where(q => q.CreatedOnDate.Value.Date >= queryModel.CreatedOnDateFrom.Value.Date);
            }

            if (queryModel.CreatedOnDateTo.HasValue)
            {
                query = query.Where(q => q.CreatedOnDate.Value.Date <= queryModel.CreatedOnDateTo.Value.Date);
            }

            // ObjectId, ObjectCode and ObjectType must each equal the given text exactly; a null
            // or empty value adds no filter.
            if (!string.IsNullOrEmpty(queryModel.ObjectId))
            {
                query = query.Where(q => q.ObjectId == queryModel.ObjectId);
            }

            if (!string.IsNullOrEmpty(queryModel.ObjectCode))
            {
                query = query.Where(q => q.ObjectCode == queryModel.ObjectCode);
            }

            if (!string.IsNullOrEmpty(queryModel.ObjectType))
            {
                query = query.Where(q => q.ObjectType == queryModel.ObjectType);
            }

            return query;
        }

       
    }
}
