using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.MyWallet.MyWalletEnteries
{
    public class WalletAccountDetail
    {
        public int person_id { get; set; }
        public int company_id { get; set; }
        public decimal balance { get; set; }
        public List<WalletEntry> entries { get; set; }
    }

    public class WalletEntry
    {
        public int wallet_entry_id { get; set; }
        public decimal points { get; set; }
        public string description { get; set; }
        public DateTime entry_date { get; set; }
    }
}
