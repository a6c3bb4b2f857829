using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SELMELIN.Api.Tests
{
    public class ProductTests
    {
        private readonly User u = new User();

        private int Category(string name, int parent = 0, int status = 1)
        {
            return Api.Id("insert into mag_product_category(company_id, parent_id, name, status) values (@p0, @p1, @p2, @p3) returning id",
                u.CompanyId, parent, name, status);
        }

        private int Product(int category, string name)
        {
            return Api.Id("insert into mag_product(company_id, mag_product_category_id, name) values (@p0, @p1, @p2) returning id", u.CompanyId, category, name);
        }

        private JToken Get(string path)
        {
            return Api.Get("/api/v1/" + path, u.Token).Json();
        }

        private static string[] Names(JToken list)
        {
            return list.Select(x => (string)x["name"]).ToArray();
        }

        [Fact]
        public void TopAndBaseLevelCategoriesOfAStatus()
        {
            Category("Sub", Category("Top"));
            Category("Hidden", 0, 0);
            Assert.Equal(new[] { "Top" }, Names(Get("products/gettoplevelproductcategories?status=1")));
            Assert.Equal(new[] { "Hidden" }, Names(Get("products/gettoplevelproductcategories?status=0")));
            Assert.Equal(new[] { "Top" }, Names(Get("products/getbaselevelproductcategories?status=1")["categories"]));
        }

        [Fact]
        public void CategoryDetailGivesSubCategoriesElseProducts()
        {
            var top = Category("Top");
            var sub = Category("Sub", top);
            Product(sub, "Soap");
            var detail = Get("products/getcategorydetail?status=1&category_id=" + top);
            Assert.Equal(1, (int)detail["pType"]);
            Assert.Equal(new[] { "Sub" }, Names(detail["items"]));
            detail = Get("products/getcategorydetail?status=1&category_id=" + sub);
            Assert.Equal(0, (int)detail["pType"]);
            Assert.Equal(new[] { "Soap" }, Names(detail["items"]));
        }

        [Fact]
        public void ProductsByCategoryAndDetail()
        {
            var category = Category("Care");
            var soap = Product(category, "Soap");
            Assert.Equal(new[] { "Soap" }, Names(Get("products/getbycategory?category_id=" + category)));
            var detail = Get("products/detail?product_id=" + soap);
            Assert.Equal("Soap", (string)detail["name"]);
            Assert.False((bool)detail["is_favorite"]);
        }

        [Fact]
        public void FavoriteAddsOnceCountsAndRemoves()
        {
            var soap = Product(Category("Care"), "Soap");
            Func<int, int, bool> favorite = (product, status) =>
                (bool)Api.Post("/api/v1/products/favorite", new { product_id = product, status }, u.Token).Json();
            Func<int> count = () => Api.Id("select favorite_count from mag_product where id = @p0", soap);

            Assert.False(favorite(0, 1));
            Assert.True(favorite(soap, 1));
            Assert.False(favorite(soap, 1));
            Assert.Equal(1, count());
            Assert.True((bool)Get("products/detail?product_id=" + soap)["is_favorite"]);
            Assert.Equal(new[] { "Soap" }, Names(Get("products/getfavorites")));

            Assert.True(favorite(soap, 0));
            Assert.False(favorite(soap, 0));
            Assert.Equal(0, count());
            Assert.Empty(Get("products/getfavorites"));
        }

        [Fact]
        public void SearchFindsProductsCategoriesAndRelated()
        {
            var category = Category("Soaps");
            var soap = Product(category, "Lemon soap");
            var towel = Product(category, "Towel");
            Api.Sql("insert into mag_product_related(mag_product_id, related_product_id) values (@p0, @p1)", soap, towel);
            var found = Api.Post("/api/v1/products/search", new { search_text = "SOAP" }, u.Token).Json();
            Assert.Equal(new[] { "Lemon soap" }, Names(found["products"]));
            Assert.Equal(new[] { "Soaps" }, Names(found["productCategories"]));
            Assert.Equal(new[] { "Towel" }, Names(found["alsoViewedProducts"]));
        }

        [Fact]
        public void SearchItemCategoriesAndItems()
        {
            var top = Api.Id("insert into search_category(company_id, name) values (@p0, 'Top') returning id", u.CompanyId);
            var sub = Api.Id("insert into search_category(company_id, parent_id, name) values (@p0, @p1, 'Sub') returning id", u.CompanyId, top);
            Api.Sql("insert into search_item(search_category_id, name) values (@p0, 'Item')", sub);
            Assert.Equal(new[] { "Top" }, Names(Get("searchitem/gettoplevelcategories")));
            Assert.Equal(new[] { "Sub" }, Names(Get("searchitem/getcategorydetail?category_id=" + top)));
            Assert.Equal(new[] { "Item" }, Names(Get("searchitem/getitemsbycategory?category_id=" + sub)));
            Assert.Empty(Api.Get("/api/v1/searchitem/getitemsbycategory?category_id=" + sub, new User().Token).Json());
        }
    }
}
