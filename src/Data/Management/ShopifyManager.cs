using SELMELIN.Data.Entity;
using SELMELIN.Data.Services;

namespace SELMELIN.Data.Management
{
    public class ShopifyManager : ServiceBase
    {
        public ShopifyManager(ApplicationDbContext context) : base(context)
        {
        }
    }
}
