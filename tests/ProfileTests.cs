using System;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SELMELIN.Api.Tests
{
    public class ProfileTests
    {
        private const string P = "/api/v1/profileapi/";
        private const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==";

        [Fact]
        public void ProfileShowsAllItsParts()
        {
            var u = new User();
            var store = Api.Id("insert into store(company_id, name) values (@p0, 'Harbour') returning store_id", u.CompanyId);
            var role = Api.Id("insert into role(company_id, description) values (@p0, 'Seller') returning role_id", u.CompanyId);
            Api.Sql("insert into store_person(store_id, person_id, role_id) values (@p0, @p1, @p2)", store, u.PersonId, role);
            var poi = Api.Id("insert into poi(company_id, name) values (@p0, 'Corner Pharmacy') returning poi_id", u.CompanyId);
            Api.Sql("update person set default_pharmacy_id = @p0, skin_type = 2, preferences = '1,3', employee_code = 'E7' where person_id = @p1", poi, u.PersonId);
            Api.Sql("insert into user_favourite_poi values (@p0, @p1, @p2)", u.PersonId, u.CompanyId, poi);
            Api.Sql("insert into member_custom_field(company_id, name) values (@p0, 'Pet')", u.CompanyId);
            Api.Sql("insert into marketplace_order(company_id, person_id) values (@p0, @p1)", u.CompanyId, u.PersonId);
            Api.Sql("insert into wallet_entry(company_id, person_id, points) values (@p0, @p1, 50), (@p0, @p1, -20)", u.CompanyId, u.PersonId);

            var p = Api.Get(P + "GetUserProfile", u.Token).Json();
            Assert.Equal(u.UserName, (string)p["username"]);
            Assert.Equal("Dry", (string)p["skin_type_name"]);
            Assert.Equal(new[] { "Anti-ageing", "Sun protection" }, p["listofpreferences"].Select(x => (string)x["name"]));
            Assert.Equal("Corner Pharmacy", (string)p["default_pharmacy_name"]);
            Assert.Equal(new[] { 1, 50 }, new[] { (int)p["total_order"], (int)p["total_reward"] });
            Assert.Equal("Harbour/Seller", p["store"] + "/" + p["rolename"]);
            Assert.Equal("Pet", (string)p["memberCustomFields"][0]["name"]);
            Assert.Equal(poi, (int)p["favouritePharmacy"][0]);

            var d = Api.Get(P + "GetUserProfiledata", u.Token).Json();
            Assert.Equal("E7|Harbour|Ann", d["employee_code"] + "|" + d["store"] + "|" + d["first_name"]);
            Assert.Equal(store, (int)Api.Get(P + "getmyteams", u.Token).Json()[0]["store_id"]);
        }

        [Fact]
        public void UpdateProfileSavesFieldsCustomFieldsFavouritesAndEmptiesCart()
        {
            var u = new User();
            var field = Api.Id("insert into member_custom_field(company_id, name) values (@p0, 'Size') returning custom_field_id", u.CompanyId);
            var poi = Api.Id("insert into poi(company_id, name) values (@p0, 'Fav') returning poi_id", u.CompanyId);
            Api.Sql("insert into item_cart(company_id, person_id, item_id) values (@p0, @p1, 1)", u.CompanyId, u.PersonId);
            Api.Post(P + "updateprofile", new
            {
                person_id = u.PersonId, mobile = "555", listofpreferences = new[] { new { id = 2 } }, resetCartItem = true,
                memberCustomFields = new[] { new { custom_field_id = field, value = "42" } }, favouritePharmacy = new[] { poi }
            }, u.Token);
            var p = Api.Get(P + "GetUserProfile", u.Token).Json();
            Assert.Equal("555|Ann|Hydration|42", p["mobile"] + "|" + p["first_name"] + "|" + p["listofpreferences"][0]["name"] + "|" + p["memberCustomFields"][0]["value"]);
            Assert.Equal(poi, (int)p["favouritePharmacy"][0]);
            Assert.Equal(0L, Api.Sql("select count(*) from item_cart where person_id = @p0", u.PersonId));
        }

        [Fact]
        public void PictureIsStoredWithThumbnailAndOnlyImagesAreTaken()
        {
            var u = new User();
            var saved = Api.Post(P + "ChangeUserProfileImage", new { image = Png }, u.Token).Json();
            Assert.True((bool)saved["success"]);
            var picture = Api.Get(P + "GetProfilePicture", u.Token);
            Assert.Equal("image/jpg", picture.Content.Headers.ContentType.MediaType);
            Assert.True(picture.Content.Headers.ContentLength > 100);
            var text = Convert.ToBase64String(Encoding.ASCII.GetBytes("not a picture"));
            Assert.Equal("Type of file does not support", (string)Api.Post(P + "ChangeUserProfileImage", new { image = text }, u.Token).Json()["messege"]);
        }

        [Fact]
        public void TimezonesAreListed()
        {
            var code = Api.Unique("Zone/");
            Api.Sql("insert into timezone(code, name) values (@p0, @p0)", code);
            Assert.Contains(Api.Get(P + "getTimezones", new User().Token).Json(), t => (string)t["code"] == code);
        }

        [Fact]
        public void ForgotPasswordMailsTheLinkToKnownUsersOnly()
        {
            var u = new User();
            Assert.Equal(1, (int)Api.Post(P + "Forgotpassword", new { username = " " + u.UserName + " " }).Json()["status"]);
            var link = "/" + Convert.ToBase64String(Encoding.UTF8.GetBytes(u.UserName));
            Assert.Contains(Directory.GetFiles(Path.Combine(Api.Root, "src/mail"), "*.eml"), f => File.ReadAllText(f).Contains(link));
            Assert.Equal("Please enter Username", (string)Api.Post(P + "Forgotpassword", new { username = "" }).Json()["message"]);
            Assert.Equal("User not found", (string)Api.Post(P + "Forgotpassword", new { username = Api.Unique("nobody") }).Json()["message"]);
        }

        [Fact]
        public void AddressesKeepOneDefault()
        {
            var u = new User();
            var home = (int)Api.Post(P + "InsertAddress", new { name = "Home", city = "Athens", is_default = true }, u.Token).Json()["user_address_id"];
            var work = (int)Api.Post(P + "InsertAddress", new { name = "Work", city = "Patra", is_default = true }, u.Token).Json()["user_address_id"];
            Func<JToken> list = () => Api.Get(P + "GetUserAddressList", u.Token).Json();
            Assert.Equal(new[] { work }, list().Where(a => (bool)a["is_default"]).Select(a => (int)a["user_address_id"]));
            Api.Get(P + "SetDefaultAddress?id=" + home, u.Token);
            Api.Post(P + "UpdateAddress", new { user_address_id = work, name = "Office", city = "Patra" }, u.Token);
            Assert.Equal("Home:True Office:False", string.Join(" ", list().Select(a => a["name"] + ":" + a["is_default"])));
            Assert.Equal("false", Api.Get(P + "SetDefaultAddress?id=" + home, new User().Token).Text());
            Api.Get(P + "DeleteUserAddress?id=" + work, u.Token);
            Assert.Single(list());
        }

        [Fact]
        public void NotificationsMergeNewestFirstInPages()
        {
            var u = new User();
            foreach (var n in new[] { "mobileapp_background_notification_queue 2026-01-01", "mobileapp_background_notification_queue 2026-03-01", "push_queue 2026-02-01", "push_queue 2026-04-01" })
                Api.Sql("insert into " + n.Split(' ')[0] + "(company_id, person_id, title, create_date) values (@p0, @p1, @p2, @p2::timestamp)", u.CompanyId, u.PersonId, n.Split(' ')[1]);
            Func<object, JToken> get = body => Api.Post("/api/v1/MyAppNotification/getnotification", body, u.Token).Json();
            var first = get(new { page_no = 1, page_size = 3 });
            Assert.Equal(4, (int)first["count"]);
            Assert.Equal("PushNotification 2026-04-01,BackgroundNotification 2026-03-01,PushNotification 2026-02-01", string.Join(",", first["data"].Select(n => n["code"] + " " + n["title"])));
            Assert.Equal("2026-01-01", (string)get(new { page_no = 2, page_size = 3 })["data"].Single()["title"]);
            Assert.Equal(2, (int)get(new { page_no = 1, page_size = 9, create_date = "2026-02-15" })["count"]);
        }

        [Fact]
        public void StatusRoutesMarkOneNotificationRead()
        {
            var u = new User();
            Func<string> bg = () => Api.Id("insert into mobileapp_background_notification_queue(company_id, person_id) values (@p0, @p1) returning id", u.CompanyId, u.PersonId).ToString();
            Func<string> push = () => Api.Id("insert into push_queue(company_id, person_id) values (@p0, @p1) returning push_id", u.CompanyId, u.PersonId).ToString();
            var n = "/api/v1/MyAppNotification/ChangestatusBackgroundNotificationQueue?code=";
            Assert.Equal("true", Api.Get(n + "BackgroundNotification&id=" + bg(), u.Token).Text());
            Assert.Equal("true", Api.Get(n + "PushNotification&id=" + push(), u.Token).Text());
            Assert.Equal("true", Api.Get("/api/v1/MyWallet/getUpdateMobileappBackgroundNotificationQueue?id=" + bg(), u.Token).Text());
            Assert.Equal("true", Api.Get(P + "UpdatePushReadStatus?push_id=" + push()).Text());
            Assert.Equal("0 0", Api.Sql("select (select count(*) from mobileapp_background_notification_queue where person_id = @p0 and status = 0) || ' ' || " +
                "(select count(*) from push_queue where person_id = @p0 and status = 0)", u.PersonId));
        }

        [Fact]
        public void WalletShowsBalanceAndEntries()
        {
            var u = new User();
            Api.Sql("insert into wallet_entry(company_id, person_id, points, description) values (@p0, @p1, 100, 'order'), (@p0, @p1, -30, 'gift')", u.CompanyId, u.PersonId);
            var w = Api.Get("/api/v1/MyWallet/getMyWalletAccountDetail", u.Token).Json();
            Assert.Equal(70m, (decimal)w["balance"]);
            Assert.Equal(2, w["entries"].Count());
        }
    }
}
