// Stand-in for the maker's framework (GALREVAN.Framework.Business), which is not served: the user behind a request.
using System;

namespace GALREVAN.Framework.Business;

public class RequestUser
{
    public Guid UserId { get; set; }
}
