namespace SELMELIN.POCOs
{
    /// <summary>A person's name (PersonManager.GetPeoplename).</summary>
    public class Person
    {
        public int person_id { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
    }
}
