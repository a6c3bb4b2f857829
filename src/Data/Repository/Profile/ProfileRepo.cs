using System.Linq;
using SELMELIN.Data.EntityModels;

namespace SELMELIN.Data.Repository.Profile
{
    public static class ProfileRepo
    {
        /// <summary>The picture and thumbnail of the person with that username, or null.</summary>
        public static PersonImage PersonImage(string userName)
        {
            return DataManager.Query<PersonImage>("select i.* from person_image i join person p on p.person_id = i.person_id where lower(p.username) = lower(@userName)",
                new { userName }).FirstOrDefault();
        }
    }
}
