// Stand-in for the URL module (GALREVAN.UrlMng.Business), which is not served: the service the
// tracking module calls, and an in-memory implementation over a given list of URLs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GALREVAN.UrlMng.Entities;

namespace GALREVAN.UrlMng.Business;

public interface IUrlMngService
{
    Task<UrlEntity> FindByUriAsync(Guid applicationId, string uri);
}

public class UrlMngService : IUrlMngService
{
    private readonly List<UrlEntity> _urls;

    public UrlMngService(IEnumerable<UrlEntity> urls)
    {
        _urls = urls.ToList();
    }

    public virtual Task<UrlEntity> FindByUriAsync(Guid applicationId, string uri)
    {
        return Task.FromResult(_urls.FirstOrDefault(x => x.ApplicationId == applicationId && x.Uri == uri));
    }
}
