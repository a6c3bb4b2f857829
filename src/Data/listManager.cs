using System.Collections.Generic;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Services;

namespace SELMELIN.Data
{
    public class listManager : ServiceBase
    {
        public listManager(ApplicationDbContext context) : base(context)
        {
        }

        public List<timezone> TimeZoneList()
        {
            return Query<timezone>("select timezone_id, code, name from timezone order by name, timezone_id");
        }
    }
}
