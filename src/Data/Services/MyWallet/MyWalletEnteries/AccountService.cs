using System.Linq;
using SELMELIN.POCOs.MyWallet.MyWalletEnteries;

namespace SELMELIN.Data.Services.MyWallet.MyWalletEnteries
{
    /// <summary>A person's wallet: its entries (points earned are positive, points spent negative) and their sum.</summary>
    public class AccountService : ServiceBase
    {
        public AccountService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        public WalletAccountDetail GetWalletAccountDetails(int person_id, int company_id)
        {
            var entries = Query<WalletEntry>("select wallet_entry_id, points, description, entry_date from wallet_entry " +
                "where person_id = @person_id and company_id = @company_id order by entry_date desc, wallet_entry_id desc", new { person_id, company_id });
            return new WalletAccountDetail { person_id = person_id, company_id = company_id, balance = entries.Sum(e => e.points), entries = entries };
        }
    }
}
