/*
 * xUnit tests of the app-configuration and events endpoints. Each test seeds its own companies,
 * people, categories and events through the SQL helpers, using fresh User objects with unique uids
 * and usernames. It then reads JSON from the running service and compares it with what was seeded.
 * Several tests finally unlink the person from their company and check the failure response.
 */
using System.Linq;
using Xunit;

namespace SELMELIN.Api.Tests
{
    public class EventsAndAppConfigurationTests
    {
        private static int Event(int companyId, int categoryId, string title, int status, string start = "2026-12-20 10:00+00")
        {
            return Api.Id("insert into mag_event(company_id, category_id, title, start_date, status) values (@p0, @p1, @p2, @p3::timestamptz, @p4) returning event_id",
                companyId, categoryId, title, start, status);
        }

        private static int Category(int companyId, string name, object parentId = null)
        {
            // The ::int cast gives @p2 an integer type in SQL, including when parentId is null and
            // reaches Sql as DBNull.
            return Api.Id("insert into event_category(company_id, name, parent_id) values (@p0, @p1, @p2::int) returning category_id", companyId, name, parentId);
        }

        [Fact]
        public void ConfigurationGivesDefaultSettingsOrEmptyValues()
        {
            var u = new User();
            // Only u's company gets a settings row; the second company below has none.
            Api.Sql("insert into app_configuration_settings(company_id, ios_minimum_version_required, app_display_name, icon, logo, support_email, min_favorite_pharmacy) " +
                "values (@p0, '2.1', 'Acme', 'icon.png', 'logo.png', 'help@acme.test', 3)", u.CompanyId);
            var c = Api.Get("/api/v1/appconfiguration/getconfiguration?companyuid=" + u.CompanyUid).Json();
            // Pairs the JSON keys with the inserted columns, e.g. ios_minimum_version_required
            // comes back as min_version and support_email as SupportEmail.
            Assert.Equal(new[] { "2.1", "Acme", "icon.png", "logo.png", "help@acme.test" },
                new[] { "min_version", "app_display_name", "app_icon_url", "logo", "SupportEmail" }.Select(k => (string)c[k]));
            Assert.Equal(3, (int)c["min_favorite_pharmacy"]);

            // A company without a settings row still gets an answer, with empty strings and 0
            // rather than an error.
            var none = Api.Get("/api/v1/appconfiguration/getconfiguration?companyuid=" + new User().CompanyUid).Json();
            Assert.Equal("", (string)none["min_version"]);
            Assert.Equal(0, (int)none["min_favorite_pharmacy"]);
        }

        [Fact]
        public void HomePageListsCompanyItemsWithOrWithoutImages()
        {
            var u = new User();
            // The C# escape leaves \x in the SQL, which is PostgreSQL's hex form for bytea. Second
            // is inserted before First, so the order asserted below is not insertion order.
            var second = Api.Id("insert into home_page_item(company_id, title, sort_order, image) values (@p0, 'Second', 2, '\\x0102') returning item_id", u.CompanyId);
            Api.Sql("insert into home_page_item(company_id, title, sort_order, image) values (@p0, 'First', 1, '\\x0304')", u.CompanyId);
            // This item belongs to another company, so u must not see it in lists or by id.
            var other = Api.Id("insert into home_page_item(company_id, title, image) values (@p0, 'Other', '\\x05') returning item_id", new User().CompanyId);

            var items = Api.Get("/api/v1/appconfiguration/GetHomepagedetail", u.Token).Json();
            // Sorted by sort_order, so First (1) precedes Second (2), and the other company's item
            // is absent.
            Assert.Equal(new[] { "First", "Second" }, items.Select(i => (string)i["title"]));
            // Images come back as base64 text; items[0] is First, so this is First's image.
            Assert.Equal("AwQ=", (string)items[0]["image"]);
            var plain = Api.Get("/api/v1/appconfiguration/GetHomepagedetail?loadImage=false", u.Token).Json();
            // With loadImage=false the items still arrive, but each image is null.
            Assert.All(plain, i => Assert.Null((string)i["image"]));

            Assert.Equal("AQI=", (string)Api.Get("/api/v1/appconfiguration/gethomeoageitemimage?item_id=" + second, u.Token).Json()["image"]);
            // The endpoint answers with the literal JSON null when the item is not in the caller's
            // company.
            Assert.Equal("null", Api.Get("/api/v1/appconfiguration/gethomeoageitemimage?item_id=" + other, u.Token).Text());

            // Removing the company link leaves the token's person with no company. The request
            // must fail with 500 without exposing exception text in the body.
            Api.Sql("delete from company_person where person_id = @p0", u.PersonId);
            var failure = Api.Get("/api/v1/appconfiguration/GetHomepagedetail", u.Token);
            Assert.Equal(System.Net.HttpStatusCode.InternalServerError, failure.StatusCode);
            Assert.DoesNotContain("Exception", failure.Text());
        }

        [Fact]
        public void TopLevelCategoriesKeepThoseWithEventsOfTheStatusInPersonsTimeZone()
        {
            var u = new User();
            // The person's time zone decides how event times are shown below.
            var athens = Api.Id("insert into timezone(code) values ('Europe/Athens') returning timezone_id");
            Api.Sql("update person set timezone_id = @p0 where person_id = @p1", athens, u.PersonId);
            var talks = Category(u.CompanyId, "Talks");
            Category(u.CompanyId, "Empty");
            var drafts = Category(u.CompanyId, "Drafts");
            Event(u.CompanyId, talks, "Launch", 1);
            Event(u.CompanyId, drafts, "Draft", 2);
            // Nested sits in a subcategory of Talks. Empty has no events and Drafts only has a
            // status 2 event, so only Talks can match status 1.
            Event(u.CompanyId, Category(u.CompanyId, "Sub", talks), "Nested", 1);

            var categories = Api.Get("/api/v1/events/gettopleveleventcategories?status=1", u.Token).Json()["categories"];
            var only = Assert.Single(categories);
            Assert.Equal("Talks", (string)only["name"]);
            // Only Launch is listed under Talks, so events of subcategories are not folded into
            // their parent.
            var launch = Assert.Single(only["events"]);
            // The 10:00 UTC start is shown two hours ahead, as 12:00, because Athens is UTC+2 in
            // winter.
            Assert.Equal("2026-12-20T12:00:00", launch.Value<System.DateTime>("start_date").ToString("s"));

            Api.Sql("delete from company_person where person_id = @p0", u.PersonId);
            var failure = Api.Get("/api/v1/events/gettopleveleventcategories?status=1", u.Token);
            Assert.Equal(System.Net.HttpStatusCode.InternalServerError, failure.StatusCode);
            Assert.DoesNotContain("Exception", failure.Text());
        }

        [Fact]
        public void ByCategoryAndDetailShowParticipationUpdatedNotDoubled()
        {
            var u = new User();
            var talks = Category(u.CompanyId, "Talks");
            var launch = Event(u.CompanyId, talks, "Launch", 1);
            // Later starts a day after Launch, so the listing below is ordered by start.
            Event(u.CompanyId, talks, "Later", 1, "2026-12-21 10:00+00");
            var other = new User();
            var foreign = Event(other.CompanyId, Category(other.CompanyId, "Theirs"), "Theirs", 1);

            var list = Api.Get("/api/v1/events/getbycategory?category_id=" + talks, u.Token).Json();
            Assert.Equal(new[] { "Launch", "Later" }, list.Select(e => (string)e["title"]));
            // With no participation row yet, participate reads false.
            Assert.False((bool)list[0]["participate"]);

            Assert.Equal("true", Api.Post("/api/v1/events/participation", new { event_id = launch, participate = true }, u.Token).Text());
            Assert.True((bool)Api.Get("/api/v1/events/detail?event_id=" + launch, u.Token).Json()["participate"]);
            Api.Post("/api/v1/events/participation", new { event_id = launch, participate = false }, u.Token);
            Assert.False((bool)Api.Get("/api/v1/events/detail?event_id=" + launch, u.Token).Json()["participate"]);
            // Setting true and then false leaves a single participant row, so a second call
            // updates the row rather than adding one.
            Assert.Equal(1L, Api.Sql("select count(*) from mag_event_participant where event_id = @p0", launch));

            // An event of another company cannot be joined: participation answers false and detail
            // answers null.
            Assert.Equal("false", Api.Post("/api/v1/events/participation", new { event_id = foreign, participate = true }, u.Token).Text());
            Assert.Equal("null", Api.Get("/api/v1/events/detail?event_id=" + foreign, u.Token).Text());
            // An id with no event also gives null rather than an error status.
            Assert.Equal("null", Api.Get("/api/v1/events/detail?event_id=0", u.Token).Text());
        }
    }
}
