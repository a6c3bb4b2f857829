/*
 * Exercises the mobile app endpoints for sign-in, point-of-interest lists, pharmacy search,
 * languages and translations, and notification preferences. Each test seeds its rows through SQL
 * and then calls the endpoints. Sign-in, the company-uid POI list, the translations list and the
 * searches without login are called without a token, while the other endpoints use the signed-in
 * user's token.
 */
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SELMELIN.Api.Tests
{
    public class MobileAppTests
    {
        private const string B = "/api/v1/MobileApp/";

        [Fact]
        public void SignInGivesTokenAndPersonDetails()
        {
            var u = new User();
            var language = Api.Id("insert into mobile_language(code, title) values ('el', 'Greek') returning mobile_language_id");
            var store = Api.Id("insert into store(company_id, name) values (@p0, 'Main') returning store_id", u.CompanyId);
            Api.Sql("insert into store_person(store_id, person_id) values (@p0, @p1)", store, u.PersonId);
            Api.Sql("update person set default_mobile_language_id = @p0 where person_id = @p1", language, u.PersonId);
            // The username is sent upper-cased and sign-in still succeeds, so the name match
            // ignores case. The reply carries the full name, store, default language code and a
            // token.
            var info = Api.Post(B + "login", new { username = u.UserName.ToUpper(), password = User.Password, companyuid = u.CompanyUid }).Json();
            Assert.Equal("Ann Tester", (string)info["fullname"]);
            Assert.Equal(store, (int)info["store_id"]);
            Assert.Equal("el", (string)info["default_mobile_language_code"]);
            // The token from sign-in opens a protected route, which answers a JSON string.
            Assert.Equal("\"Protected V1\"", Api.Get("/api/v1/pingtest/protectedresource", (string)info["token"]).Text());
        }

        [Fact]
        public void SignInRefusesWrongCredentials()
        {
            var u = new User();
            // A wrong password, an unknown username and correct credentials under another
            // company's uid all give 401.
            Assert.Equal(HttpStatusCode.Unauthorized, Api.Post(B + "login", new { username = u.UserName, password = "wrong", companyuid = u.CompanyUid }).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, Api.Post(B + "login", new { username = "nobody", password = User.Password, companyuid = u.CompanyUid }).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, Api.Post(B + "login", new { username = u.UserName, password = User.Password, companyuid = new User().CompanyUid }).StatusCode);
            // An empty password is answered with 400 rather than 401.
            Assert.Equal(HttpStatusCode.BadRequest, Api.Post(B + "login", new { username = u.UserName, password = "", companyuid = u.CompanyUid }).StatusCode);
        }

        /// <summary>
        /// Inserts a POI for the given company with a fixed location text, and returns its new id.
        /// </summary>
        private static int Poi(int company, string name, string postcode, double lat, double lng)
        {
            return Api.Id("insert into poi(company_id, name, postcode, location, latitude, longitude) values (@p0, @p1, @p2, 'Athens', @p3, @p4) returning poi_id",
                company, name, postcode, lat, lng);
        }

        [Fact]
        public void PoiListsAndSearches()
        {
            var u = new User();
            var near = Poi(u.CompanyId, "Near", "10431", 37.98, 23.72);
            var far = Poi(u.CompanyId, "Far", "54622", 40.64, 22.94);
            // The list is expected in the order far, then near, which differs from insertion
            // order.
            Assert.Equal(new[] { far, near }, Api.Get(B + "getPOIList", u.Token).Json().Select(p => (int)p["poi_id"]));
            Assert.Equal(2, Api.Get(B + "getPOIListByCompanyUID?companyuid=" + u.CompanyUid).Json().Count());
            var empty = new { postcode = "", location = "", latitude = "", longitude = "" };
            // With every search field blank, no filter applies and both POIs come back.
            Assert.Equal(2, Api.Post(B + "searchpharmacies", empty, u.Token).Json().Count());
            // A postcode of "546" matches only "54622", so a partial postcode is enough.
            Assert.Equal(far, (int)Api.Post(B + "searchpharmacies", new { postcode = "546", location = "", latitude = "", longitude = "" }, u.Token).Json().Single()["poi_id"]);
            // Coordinates close to Near's position match only Near. Far, at 40.64, 22.94, falls
            // outside the search.
            Assert.Equal(near, (int)Api.Post(B + "searchpharmacies", new { postcode = "", location = "", latitude = "37.97", longitude = "23.73" }, u.Token).Json().Single()["poi_id"]);
        }

        [Fact]
        public void SearchWithoutLoginUsesCompanyOne()
        {
            new User();
            var name = Api.Unique("pharmacy");
            // The POI is placed in company 1 because the search without login looks there. Its
            // unique name lets Single() pick it out.
            var id = Poi(1, name, "99999", -33.9, 18.4);
            Assert.Equal(id, (int)Api.Post(B + "searchpharmacieswithoutlogin", new { name, postcode = "999" }).Json().Single()["poi_id"]);
            // Contains is used instead of Single because other company 1 POIs may lie near the
            // same point.
            Assert.Contains(Api.Post(B + "searchpharmacieswithoutlogin", new { latitude = "-33.91", longitude = "18.41" }).Json(), p => (int)p["poi_id"] == id);
        }

        [Fact]
        public void LanguagesAndTranslationsSinceSyncDate()
        {
            var u = new User();
            var language = Api.Id("insert into mobile_language(code, title) values ('en', 'English') returning mobile_language_id");
            // Adds two translations, one modified in 2020 and one in 2026.
            Api.Sql("insert into mobile_language_translation(company_id, mobile_language_id, key, value, modified_date) values (@p0, @p1, 'old', 'Old', '2020-01-01'), (@p0, @p1, 'new', 'New', '2026-01-01')", u.CompanyId, language);
            Assert.Contains(Api.Get(B + "getLanguageList", u.Token).Json(), l => (int)l["mobile_language_id"] == language);
            var path = B + "getLanguageTranslations?company_uid=" + u.CompanyUid;
            Assert.Equal(2, Api.Get(path).Json().Count());
            // With sync_date 2025-06-01, only the 2026 translation is returned.
            Assert.Equal("new", (string)Api.Get(path + "&sync_date=2025-06-01").Json().Single()["key"]);
        }

        [Fact]
        public void NotificationPreferencesAreUpdatedNotDoubled()
        {
            var u = new User();
            var body = new { preferences = new[] { new { notification_type = "events", is_enabled = true } } };
            // The second upsert for the same type switches is_enabled to false, and only one
            // stored preference remains.
            Assert.Equal("Data updated Successfully", (string)Api.Post(B + "upsertNotificationPreference", body, u.Token).Json()["Value"]);
            Api.Post(B + "upsertNotificationPreference", new { preferences = new[] { new { notification_type = "events", is_enabled = false } } }, u.Token);
            var stored = (JArray)Api.Get(B + "getNotificationPreferences", u.Token).Json()["preferences"];
            Assert.False((bool)stored.Single()["is_enabled"]);
        }
    }
}
