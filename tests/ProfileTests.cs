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
        private const string Bg = "mobileapp_background_notification_queue";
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
            PaidOrder(u);

            var p = Api.Get(P + "GetUserProfile", u.Token).Json();
            Assert.Equal(u.UserName + " Dry Anti-ageing,Sun protection Corner Pharmacy 1 50 Harbour Seller Pet " + poi, string.Join(" ", p["username"], p["skin_type_name"],
                string.Join(",", p["listofpreferences"].Select(x => x["name"])), p["default_pharmacy_name"], p["total_order"], p["total_reward"], p["store"], p["rolename"],
                p["memberCustomFields"][0]["name"], p["favouritePharmacy"][0]));
            var d = Api.Get(P + "GetUserProfiledata", u.Token).Json();
            Assert.Equal("E7|Harbour|Ann", d["employee_code"] + "|" + d["store"] + "|" + d["first_name"]);
            Assert.Equal(store, (int)Api.Get(P + "getmyteams", u.Token).Json()[0]["store_id"]);
        }

        [Fact]
        public void UpdateProfileSavesAllAndEmptiesCart()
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
            Assert.Equal("555 Ann Hydration 42 " + poi, string.Join(" ", p["mobile"], p["first_name"], p["listofpreferences"][0]["name"], p["memberCustomFields"][0]["value"], p["favouritePharmacy"][0]));
            Assert.Equal(0L, Api.Sql("select count(*) from item_cart where person_id = @p0", u.PersonId));
        }

        [Fact]
        public void PictureGetsThumbnailAndMustBeImage()
        {
            var u = new User();
            Assert.True((bool)Api.Post(P + "ChangeUserProfileImage", new { image = Png }, u.Token).Json()["success"]);
            var picture = Api.Get(P + "GetProfilePicture", u.Token);
            Assert.Equal("image/jpg", picture.Content.Headers.ContentType.MediaType);
            Assert.True(picture.Content.Headers.ContentLength > 100);
            var text = new { image = Convert.ToBase64String(Encoding.ASCII.GetBytes("not a picture")) };
            Assert.Equal("Type of file does not support", (string)Api.Post(P + "ChangeUserProfileImage", text, u.Token).Json()["messege"]);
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
            Func<string, int> add = name => (int)Api.Post(P + "InsertAddress", new { name, city = "Patra", is_default = true }, u.Token).Json()["user_address_id"];
            int home = add("Home"), work = add("Work");
            Func<JToken> list = () => Api.Get(P + "GetUserAddressList", u.Token).Json();
            Assert.Equal(new[] { work }, list().Where(a => (bool)a["is_default"]).Select(a => (int)a["user_address_id"]));
            Api.Get(P + "SetDefaultAddress?id=" + home, u.Token);
            Api.Post(P + "UpdateAddress", new { user_address_id = work, name = "Office", city = "Patra" }, u.Token);
            Assert.Equal("Home:True Office:False", string.Join(" ", list().Select(a => a["name"] + ":" + a["is_default"])));
            var stranger = new User();
            Assert.Equal("false", Api.Get(P + "SetDefaultAddress?id=" + home, stranger.Token).Text());
            Api.Post(P + "UpdateAddress", new { user_address_id = work, name = "Taken", city = "Patra" }, stranger.Token);
            Api.Get(P + "DeleteUserAddress?id=" + work, stranger.Token);
            Assert.Equal("Home Office", string.Join(" ", list().Select(a => a["name"])));
            Api.Get(P + "DeleteUserAddress?id=" + work, u.Token);
            Assert.Single(list());
        }

        [Fact]
        public void NotificationsMergeNewestFirstInPages()
        {
            var u = new User();
            foreach (var n in new[] { Bg + " 01", Bg + " 03", "push_queue 02", "push_queue 04" })
                Api.Sql("insert into " + n.Split(' ')[0] + "(company_id, person_id, title, create_date) values (@p0, @p1, @p2, ('2026-' || @p2 || '-01')::timestamp)",
                    u.CompanyId, u.PersonId, n.Split(' ')[1]);
            Func<object, JToken> get = body => Api.Post("/api/v1/MyAppNotification/getnotification", body, u.Token).Json();
            var first = get(new { page_no = 1, page_size = 3 });
            Assert.Equal(4, (int)first["count"]);
            Assert.Equal("Push 04,Background 03,Push 02", string.Join(",", first["data"].Select(n => n["code"].ToString().Replace("Notification", "") + " " + n["title"])));
            Assert.Equal("01", (string)get(new { page_no = 2, page_size = 3 })["data"].Single()["title"]);
            Assert.Equal(2, (int)get(new { page_no = 1, page_size = 9, create_date = "2026-02-15" })["count"]);
        }

        [Fact]
        public void StatusRoutesMarkOneNotificationRead()
        {
            var u = new User();
            Func<string, string> add = t => Api.Id("insert into " + t + "(company_id, person_id) values (@p0, @p1) returning 1 * " + (t == Bg ? "id" : "push_id"), u.CompanyId, u.PersonId).ToString();
            Func<string> bg = () => add(Bg), push = () => add("push_queue");
            var n = "/api/v1/MyAppNotification/ChangestatusBackgroundNotificationQueue?code=";
            Assert.Equal("true", Api.Get(n + "BackgroundNotification&id=" + bg(), u.Token).Text());
            Assert.Equal("true", Api.Get(n + "PushNotification&id=" + push(), u.Token).Text());
            Assert.Equal("true", Api.Get("/api/v1/MyWallet/getUpdateMobileappBackgroundNotificationQueue?id=" + bg(), u.Token).Text());
            Assert.Equal("true", Api.Get(P + "UpdatePushReadStatus?push_id=" + push()).Text());
            Assert.Equal(0L, Api.Sql("select (select count(*) from " + Bg + " where person_id = @p0 and status = 0) + (select count(*) from push_queue where person_id = @p0 and status = 0)", u.PersonId));
            var colleague = new User(u.CompanyId);
            Assert.Equal("false", Api.Get(n + "BackgroundNotification&id=" + bg(), colleague.Token).Text());
            Assert.Equal("false", Api.Get(n + "PushNotification&id=" + push(), colleague.Token).Text());
            Assert.Equal("false", Api.Get("/api/v1/MyWallet/getUpdateMobileappBackgroundNotificationQueue?id=" + bg(), colleague.Token).Text());
        }

        private static void PaidOrder(User u)
        {
            Api.Sql("with c as (insert into item_category(company_id, name) values (@p0, 'C') returning item_category_id), " +
                "i as (insert into item(company_id, item_category_id, name) select @p0, item_category_id, 'I' from c returning item_id), " +
                "o as (insert into marketplace_order(company_id, person_id, paid) values (@p0, @p1, true) returning order_id) " +
                "insert into marketplace_order_item select order_id, item_id, 2, 10, 25 from o, i", u.CompanyId, u.PersonId);
        }

        [Fact]
        public void WalletShowsBalancePointsAndEntries()
        {
            var u = new User();
            PaidOrder(u);
            Api.Sql("insert into wallet_balance values (@p0, @p1, 70); with g as (insert into gift(company_id, name, points) values (@p0, 'Mug', 30) returning gift_id) " +
                "insert into gift_order(company_id, person_id, gift_id, quantity, points) select @p0, @p1, gift_id, 1, 30 from g", u.CompanyId, u.PersonId);
            var w = Api.Get("/api/v1/MyWallet/getMyWalletAccountDetail", u.Token).Json();
            Assert.Equal(new[] { 70m, 20m }, new[] { (decimal)w["balance"], (decimal)w["points"] });
            Assert.Equal("gift:0:-30 order:-20:50", string.Join(" ", w["entries"].Select(e => e["type"] + ":" + (decimal)e["amount"] + ":" + (decimal)e["points"])));
        }
    }
}
