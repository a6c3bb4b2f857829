namespace SELMELIN.POCOs.PoiMember
{
    /// <summary>A company's custom profile field with the person's value.</summary>
    public class MemberCustomFieldVM
    {
        public int custom_field_id { get; set; }
        public string name { get; set; }
        public string value { get; set; }
    }
}
