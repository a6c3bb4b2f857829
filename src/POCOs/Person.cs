namespace SELMELIN.POCOs
{
    /// <summary>A name (PersonManager.GetPeoplename: the default pharmacy's).</summary>
    public class Person
    {
        public string first_name { get; set; }
    }
}
