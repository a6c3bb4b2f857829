using SELMELIN.Data.Entity;
using SELMELIN.Data.Services;

namespace SELMELIN.Data
{
    public class listManager : ServiceBase
    {
        public listManager(ApplicationDbContext context) : base(context)
        {
        }
    }
}
