// Stand-in for the URL module (GALREVAN.UrlMng.Entities), which is not served: a known URL and its response type.
using System;

namespace GALREVAN.UrlMng.Entities;

public class UrlEntity
{
    public Guid ApplicationId { get; set; }
    public string Uri { get; set; }
    public string ResponseType { get; set; }
}
