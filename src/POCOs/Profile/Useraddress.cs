namespace SELMELIN.POCOs.Profile
{
    /// <summary>An address as the client edits it (POST profileapi/UpdateAddress).</summary>
    public class Useraddress_DTO
    {
        public int user_address_id { get; set; }
        public string name { get; set; }
        public string address { get; set; }
        public string city { get; set; }
        public string postcode { get; set; }
        public string country { get; set; }
        public string phone { get; set; }
        public bool is_default { get; set; }
    }

    /// <summary>An address with its owner (POST profileapi/InsertAddress, GET profileapi/GetUserAddressList).</summary>
    public class Useraddress_Detail : Useraddress_DTO
    {
        public int person_id { get; set; }
        public int company_id { get; set; }
    }
}
