/*
 * Handles reads and writes about one person: profile updates, the profile picture and its
 * generated thumbnail, a pharmacy name, paid order counts and reward totals, and the person's team
 * and role. Store lists come from the static CompanyManager.GetStoresByPersonID, which reads
 * through DataManager's PgSqlServices connection rather than this instance's context. Pictures go
 * to person_image under the person_id found from the user name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Services;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.PersonCompanyRole;
using SELMELIN.POCOs.Profile;

namespace SELMELIN.Data
{
    public class PersonManager : ServiceBase
    {
        public PersonManager(ApplicationDbContext context) : base(context)
        {
        }

        public List<CompanyStore> GetStoresByPersonID(int company_id, int person_id)
        {
            return CompanyManager.GetStoresByPersonID(company_id, person_id);
        }

        public List<CompanyStore> getWholeStores(int person_id, int company_id)
        {
            // Takes person_id first but passes company_id first, giving the same result as
            // GetStoresByPersonID.
            return CompanyManager.GetStoresByPersonID(company_id, person_id);
        }

        /// <summary>Saves the profile fields that are given (null leaves a field as it is) of the person profile.person_id; preferences from listofpreferences.</summary>
        public UserProfile updateUserProfile(UserProfile profile)
        {
            // The ids are joined with commas, so ids 3 and 7 become "3,7". An empty list gives "",
            // which does overwrite the column, since coalesce keeps the old value only for null.
            var preferences = profile.listofpreferences == null ? null : string.Join(",", profile.listofpreferences.Select(p => p.id));
            // coalesce keeps the current value for each null field, so this update cannot set a
            // column to NULL.
            Execute("update person set email = coalesce(@email, email), first_name = coalesce(@first_name, first_name), last_name = coalesce(@last_name, last_name), " +
                "mobile = coalesce(@mobile, mobile), timezone_id = coalesce(@timezone_id, timezone_id), default_pharmacy_id = coalesce(@default_pharmacy_id, default_pharmacy_id), " +
                "default_mobile_language_id = coalesce(@default_mobile_language_id, default_mobile_language_id), " +
                "min_favorite_pharmacy = coalesce(@min_favorite_pharmacy, min_favorite_pharmacy), gender = coalesce(@gender, gender), " +
                "skin_type = coalesce(@skin_type, skin_type), favorite = coalesce(@favorite, favorite), interestedin = coalesce(@interestedin, interestedin), " +
                "preferences = coalesce(@preferences, preferences), birthdate = coalesce(@birthdate, birthdate) where person_id = @person_id",
                new
                {
                    profile.email, profile.first_name, profile.last_name, profile.mobile, profile.timezone_id, profile.default_pharmacy_id,
                    profile.default_mobile_language_id, profile.min_favorite_pharmacy, profile.gender, profile.skin_type, profile.favorite,
                    profile.interestedin, preferences, profile.birthdate, profile.person_id
                });
            // Returns the object passed in, not a copy read back from the database.
            return profile;
        }

        /// <summary>Stores the picture and a thumbnail of it (at most 150 px, JPEG) for the person; false when the stream is not an image.</summary>
        public bool SaveProfilePicture(string userName, Stream stream)
        {
            // The upload is copied to memory so the same bytes feed both the decoder and the
            // stored original.
            var original = new MemoryStream();
            stream.CopyTo(original);
            byte[] thumbnail;
            try
            {
                using (var picture = Image.FromStream(original))
                {
                    // A 600x300 picture gets scale 0.25 and a 150x75 thumbnail; a 100x80 one keeps
                    // scale 1 and its size. Math.Max(1, ...) keeps a 3000x10 strip at least 1 px
                    // high instead of 0.
                    var scale = Math.Min(1.0, 150.0 / Math.Max(picture.Width, picture.Height));
                    using (var small = new Bitmap(picture, Math.Max(1, (int)(picture.Width * scale)), Math.Max(1, (int)(picture.Height * scale))))
                    using (var output = new MemoryStream())
                    {
                        // The thumbnail is JPEG whatever the source format was.
                        small.Save(output, ImageFormat.Jpeg);
                        thumbnail = output.ToArray();
                    }
                }
            }
            catch (ArgumentException)
            {
                // Image.FromStream throws ArgumentException for data it cannot read as an image.
                return false;
            }
            // The insert selects from person, so an unknown user name inserts nothing and gives
            // false. A person who already has a picture has both images replaced.
            return Execute("insert into person_image(person_id, image, image_thumbnail) select person_id, @image, @thumbnail from person where lower(username) = lower(@userName) " +
                "on conflict (person_id) do update set image = excluded.image, image_thumbnail = excluded.image_thumbnail",
                new { image = original.ToArray(), thumbnail, userName }) > 0;
        }

        /// <summary>The person's picture thumbnail, or null.</summary>
        public Stream GetProfileThumbnailByID(int person_id)
        {
            var thumbnail = Scalar<byte[]>("select image_thumbnail from person_image where person_id = @person_id", new { person_id });
            // A null result gives null rather than an empty stream; the caller disposes the stream
            // returned.
            return thumbnail == null ? null : new MemoryStream(thumbnail);
        }

        /// <summary>The name of the pharmacy (POI) with that id, as first_name; null when there is none.</summary>
        public Person GetPeoplename(int? poi_id)
        {
            // The alias puts the POI name into Person.first_name.
            return Query<Person>("select name as first_name from poi where poi_id = @poi_id", new { poi_id }).FirstOrDefault();
        }

        /// <summary>How many paid marketplace orders the person has.</summary>
        public int Getorderbyuser(int person_id)
        {
            // Only orders with paid set are counted.
            return Scalar<int>("select count(*) from marketplace_order where paid and person_id = @person_id", new { person_id });
        }

        /// <summary>The reward points the person has earned with paid orders.</summary>
        public int Gettotalrewardbyuser(int person_id)
        {
            // Each line counts points times quantity, so lines of 10x3 and 5x1 give 35; coalesce
            // gives 0 when there are no paid orders.
            return Scalar<int>("select coalesce(sum(l.reward_points * l.quantity), 0) from marketplace_order o join marketplace_order_item l on l.order_id = o.order_id " +
                "where o.paid and o.person_id = @person_id", new { person_id });
        }

        /// <summary>The person's team (store) and role there in the company: the store numbered storeidkey if the person is in it, else the first one.</summary>
        public PersonRoleByTeam GetRoleandStorebyuser(string storeidkey, int person_id, int company_id)
        {
            // Sorting on the boolean descending puts the requested store first, then the lowest
            // store_id. For a person in stores 4 and 9, "9" picks 9 and "12" picks 4. The left
            // join keeps stores with no role, whose role fields stay null. int.Parse throws on a
            // storeidkey that is not a whole number.
            return Query<PersonRoleByTeam>("select s.store_id, s.name as team_description, r.role_id, r.description as role_description from store_person sp " +
                "join store s on s.store_id = sp.store_id left join role r on r.role_id = sp.role_id where sp.person_id = @person_id and s.company_id = @company_id " +
                "order by s.store_id = @store_id desc, s.store_id limit 1", new { person_id, company_id, store_id = int.Parse(storeidkey) }).FirstOrDefault();
        }
    }
}
