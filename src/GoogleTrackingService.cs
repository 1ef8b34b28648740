/*
 * Imports Google page views for one application: it trims the requested dates to midnight, fetches
 * report rows from the repository, keeps only rows whose URL the URL service knows with an
 * "OkResult" response, and saves the rows that remain in one batch.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Common;
using GALREVAN.TrackingMng.Business.Models;
using GALREVAN.TrackingMng.Entities;
using GALREVAN.UrlMng.Business;
using GALREVAN.UrlMng.Entities;

namespace GALREVAN.TrackingMng.Business
{
    public class GoogleTrackingService : IGoogleTrackingService
    {
        private readonly IGoogleTrackingRepository _googleTrackingRepository;
        private readonly IUrlMngService _urlMngService;

        public GoogleTrackingService(
            IGoogleTrackingRepository googleTrackingRepository,
            IUrlMngService urlMngService)
        {
            _googleTrackingRepository = googleTrackingRepository;
            _urlMngService = urlMngService;
        }

        public virtual async Task<IEnumerable<GoogleTrackingEntity>> ListAllAsync(Guid applicationId, GoogleTrackingQueryModel queryModel)
        {
            return await _googleTrackingRepository.ListAllAsync(applicationId, queryModel);
        }

        public virtual async Task<Pagination<GoogleTrackingEntity>> GetAllAsync(Guid applicationId, GoogleTrackingQueryModel queryModel)
        {
            return await _googleTrackingRepository.GetAllAsync(applicationId, queryModel);
        }


        public virtual async Task<IEnumerable<GoogleTrackingEntity>> SaveAsync(Guid applicationId, GoogleTrackingRequestModel model, RequestUser actor)
        {
            var googleTrackingEntities = new List<GoogleTrackingEntity>();
            // Trimming with .Date drops any time of day, so the report dates and the CreatedOnDate
            // stamped on each row fall at midnight.
            model.FromDate = model.FromDate.Date;
            model.ToDate = model.ToDate.Date;

            // GetDataTracking throws on failure, so the import stops with the cause.
            var googleTrackings = await _googleTrackingRepository.GetDataTracking(applicationId, model);

            foreach (var googleTracking in googleTrackings)
            {
                // Rows with no Url are dropped; each remaining row costs one FindByUriAsync
                // lookup.
                if (!string.IsNullOrEmpty(googleTracking.Url))
                {
                    UrlEntity url = await _urlMngService.FindByUriAsync(applicationId, googleTracking.Url);

                    // Only URLs already recorded with a response type of exactly "OkResult" pass;
                    // unknown URLs and any other response type are left out of the save.
                    if (url != null && url.ResponseType == "OkResult")
                    {
                        googleTrackingEntities.Add(googleTracking);
                    }

                }
                
            }

            // Only the filtered rows are saved, under the actor's UserId.
            return await _googleTrackingRepository.SaveAsync(applicationId, googleTrackingEntities, actor.UserId);
        }
    }
}
