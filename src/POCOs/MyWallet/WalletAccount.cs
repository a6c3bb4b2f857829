using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.MyWallet.MyWalletEnteries
{
    /// <summary>A person's wallet: the balance orders are paid from, the reward points left, and what moved them.</summary>
    public class WalletAccountDetail
    {
        public int person_id { get; set; }
        public int company_id { get; set; }
        public decimal balance { get; set; }
        public decimal points { get; set; }
        public List<WalletEntry> entries { get; set; }
    }

    /// <summary>A paid order (type "order": amount charged, points earned) or a gift order (type "gift": points spent).</summary>
    public class WalletEntry
    {
        public string type { get; set; }
        public int order_id { get; set; }
        public string description { get; set; }
        public decimal amount { get; set; }
        public decimal points { get; set; }
        public DateTime entry_date { get; set; }
    }
}
