/*
 * Exercises the marketplace endpoints for categories, items, reviews, cart, checkout, order
 * history, point redemption and Shopify sync. Each test seeds categories, items, wallet balances
 * and gifts straight into the database for a fresh User, then checks the JSON replies and the
 * table contents. A User built with another user's company id acts as a colleague. Several tests
 * check that a colleague or a user from another company gets the literal text "null" instead of
 * someone else's data. Checkout moves the cart into an order, charges wallet_balance and awards
 * the items' reward points.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SELMELIN.Api.Tests
{
    public class MarketplaceTests
    {
        /// <summary>
        /// Base route of the marketplace controller, prefixed to every call in the file.
        /// </summary>
        private const string B = "/api/v1/MarketplaceItem/";

        /// <summary>
        /// Inserts a category for the user's company under the given parent and returns its new id.
        /// The tests pass 0 for a top-level category.
        /// </summary>
        private static int Category(User u, int parent)
        {
            return Api.Id("insert into item_category(company_id, parent_id, name, image) values (@p0, @p1, 'Skin', 'aW1n') returning item_category_id", u.CompanyId, parent);
        }

        /// <summary>
        /// Inserts an item in the category with a unit price and reward points, and returns its new
        /// id.
        /// </summary>
        private static int Item(User u, int category, decimal price, decimal points)
        {
            return Api.Id("insert into item(company_id, item_category_id, name, price, reward_points, image) values (@p0, @p1, 'Cream', @p2, @p3, 'aXRlbQ==') returning item_id",
                u.CompanyId, category, price, points);
        }

        [Fact]
        public void CategoriesItemsAndImages()
        {
            var u = new User();
            var top = Category(u, 0);
            var sub = Category(u, top);
            var item = Item(u, sub, 10, 1);
            // A category with children answers type 1, and its data holds the subcategories.
            var detail = Api.Get(B + "getcategorydetail?category_id=" + top, u.Token).Json();
            Assert.Equal(1, (int)detail["type"]);
            Assert.Equal(sub, (int)detail["data"][0]["item_category_id"]);
            // The subcategory holds only an item, so it answers type 0 and lists items. Passing
            // loadImage=false sends the image field back as null.
            detail = Api.Get(B + "getcategorydetail?category_id=" + sub + "&loadImage=false", u.Token).Json();
            Assert.Equal(0, (int)detail["type"]);
            Assert.Equal(JTokenType.Null, detail["data"][0]["image"].Type);
            Assert.Equal("aW1n", (string)Api.Get(B + "getcategoryimage?category_id=" + sub, u.Token).Json()["image"]);
            // A user from another company gets "null" for the same category image.
            Assert.Equal("null", Api.Get(B + "getcategoryimage?category_id=" + sub, new User().Token).Text());
            Assert.Equal("aXRlbQ==", (string)Api.Get(B + "getitemimage?item_id=" + item, u.Token).Json()["image"]);
            Assert.Equal("Cream", (string)Api.Get(B + "detail?product_id=" + item, u.Token).Json()["name"]);
        }

        [Fact]
        public void ReviewsArePagedWithCountAndAverage()
        {
            var u = new User();
            var other = new User(u.CompanyId);
            var item = Item(u, Category(u, 0), 10, 1);
            // The first user rates 2 and then 4, and a colleague rates 5.
            Api.Post(B + "addcommentandrating", new { item_id = item, comment = "ok", rating = 2 }, u.Token);
            Api.Post(B + "addcommentandrating", new { item_id = item, comment = "good", rating = 4 }, u.Token);
            Assert.Equal("true", Api.Post(B + "addcommentandrating", new { item_id = item, comment = "great", rating = 5 }, other.Token).Text());
            // ReviewCount is 2 and RatingAVG is 4.5, which is (4 + 5) / 2, so only the first
            // user's later review counts. With a page size of 1, page 2 holds the review "good",
            // and count is the number of rows on that page.
            var page = Api.Get(B + "reviewdetail?product_id=" + item + "&page_no=2&page_size=1", u.Token).Json();
            Assert.Equal("good", (string)page["data"][0]["comment"]);
            Assert.Equal(1, (int)page["count"]);
            Assert.Equal(2, (int)page["ReviewCount"]);
            Assert.Equal(4.5m, (decimal)page["RatingAVG"]);
        }

        [Fact]
        public void CartAddsChangesAndDeletes()
        {
            var u = new User();
            var item = Item(u, Category(u, 0), 10, 1);
            // Adding the same item with quantity 1 and then 3 leaves one cart line with quantity
            // 3, not 4, so a repeat add sets the quantity rather than summing it.
            Api.Post(B + "additemincart", new { item_id = item, quantity = 1 }, u.Token);
            Api.Post(B + "additemincart", new { item_id = item, quantity = 3 }, u.Token);
            var cart = Api.Get(B + "getallItemCart", u.Token).Json();
            Assert.Equal(3, (int)cart.Single()["quantity"]);
            Assert.Equal("true", Api.Get(B + "deleteitemcart?Item_id=" + item, u.Token).Text());
            Assert.Empty(Api.Get(B + "getallItemCart", u.Token).Json());
        }

        /// <summary>
        /// Puts 2 of the item in the cart, then checks out those 2 with the given delivery option.
        /// </summary>
        private static JToken Checkout(User u, int item, int deliver)
        {
            Api.Post(B + "additemincart", new { item_id = item, quantity = 2 }, u.Token);
            return Api.Post(B + "itemcheckout", new { deliver_option_id = deliver, itemList = new[] { new { item_id = item, quantity = 2 } } }, u.Token).Json();
        }

        [Fact]
        public void CheckoutChargesWalletOrIsRefusedAndKeepsCart()
        {
            var u = new User();
            // The item costs 10 and earns 3 points, and the wallet starts at 19.
            var item = Item(u, Category(u, 0), 10, 3);
            Api.Sql("insert into wallet_balance(company_id, person_id, balance) values (@p0, @p1, 19)", u.CompanyId, u.PersonId);
            // 2 × 10 = 20 is more than 19, so payment is refused with status false while
            // order_status stays true, and the cart line is kept.
            var refused = Checkout(u, item, 1);
            Assert.False((bool)refused["status"]);
            Assert.True((bool)refused["order_status"]);
            Assert.Single(Api.Get(B + "getallItemCart", u.Token).Json());
            Api.Sql("update wallet_balance set balance = 25 where person_id = @p0", u.PersonId);
            // A quantity of 0 gives an order_status of false.
            Assert.False((bool)Api.Post(B + "itemcheckout", new { deliver_option_id = 1, itemList = new[] { new { item_id = item, quantity = 0 } } }, u.Token).Json()["order_status"]);
            // With a balance of 25, the 20 charge succeeds, empties the cart and leaves 5. The
            // latest order earns 2 × 3 = 6 points.
            Assert.True((bool)Checkout(u, item, 1)["status"]);
            Assert.Empty(Api.Get(B + "getallItemCart", u.Token).Json());
            Assert.Equal(5m, Convert.ToDecimal(Api.Sql("select balance from wallet_balance where person_id = @p0", u.PersonId)));
            Assert.Equal(6m, (decimal)Api.Get(B + "getLatestOrderPoints", u.Token).Json()["points"]);
        }

        [Fact]
        public void OrderHistoryFiltersByDeliveryOption()
        {
            var u = new User();
            var item = Item(u, Category(u, 0), 10, 1);
            Checkout(u, item, 1);
            Checkout(u, item, 2);
            // A delivery option of 0 returns both orders, while 2 returns only the order placed
            // with option 2.
            Assert.Equal(2, Api.Get(B + "GetOrderHistory?Deliveroptionid=0", u.Token).Json().Count());
            var history = Api.Get(B + "GetOrderHistory?Deliveroptionid=2", u.Token).Json();
            var id = (int)history.Single()["order_id"];
            var detail = Api.Get(B + "GetOrderHistoryDetail?order_id=" + id, u.Token).Json();
            // Total is 2 × 10 = 20.
            Assert.Equal(20m, (decimal)detail["total_amount"]);
            Assert.Equal(2, (int)detail["itemList"].Single()["quantity"]);
            // The barcode comes back as base64 PNG data. A PNG file starts with the byte 0x89.
            var png = Convert.FromBase64String((string)Api.Get(B + "GetOrderHistoryBarCode?order_id=" + id, u.Token).Json()["image"]);
            Assert.Equal(0x89, png[0]);
            var colleague = new User(u.CompanyId);
            // A colleague in the same company cannot see this person's barcode or order detail.
            Assert.Equal("null", Api.Get(B + "GetOrderHistoryBarCode?order_id=" + id, colleague.Token).Text());
            Assert.Equal("null", Api.Get(B + "GetOrderHistoryDetail?order_id=" + id, colleague.Token).Text());
        }

        [Fact]
        public void PointsRedeemGiftsWhileTheyCoverThem()
        {
            var u = new User();
            // The item costs 1 and earns 5 points. Checking out 2 costs 2 from the wallet of 10
            // and earns 10 points.
            var item = Item(u, Category(u, 0), 1, 5);
            Api.Sql("insert into wallet_balance(company_id, person_id, balance) values (@p0, @p1, 10)", u.CompanyId, u.PersonId);
            Checkout(u, item, 1);
            var gift = Api.Id("insert into gift(company_id, name, points) values (@p0, 'Mug', 4) returning gift_id", u.CompanyId);
            Assert.Equal(10m, (decimal)Api.Get(B + "GetPointRedemptionInitialData", u.Token).Json()["points"]);
            // Two gifts at 4 points each use 8 of the 10 points. One more gift would need 4 points
            // with only 2 left, so it is refused.
            Assert.True((bool)Api.Post(B + "InsertPointredemption", new { gift_id = gift, quantity = 2 }, u.Token).Json()["status"]);
            Assert.False((bool)Api.Post(B + "InsertPointredemption", new { gift_id = gift, quantity = 1 }, u.Token).Json()["status"]);
            var orders = Api.Get(B + "GetGiftOrder", u.Token).Json();
            Assert.Equal(8m, (decimal)orders.Single()["points"]);
            Assert.Equal("Mug", (string)Api.Get(B + "GetGiftOrderDetail?order_id=" + orders[0]["order_id"], u.Token).Json()["name"]);
            Assert.Equal("null", Api.Get(B + "GetGiftOrderDetail?order_id=" + orders[0]["order_id"], new User(u.CompanyId).Token).Text());
        }

        [Fact]
        public void ShopifyProductsAreStoredAndLogged()
        {
            var u = new User();
            // The products the call stored are compared with those listed in
            // stubs/shop/products.json, matched by Shopify id and title.
            Assert.Equal("Products Added", (string)Api.Get(B + "getShopifyProduct", u.Token).Json()["result"]);
            var products = JObject.Parse(File.ReadAllText(Path.Combine(Api.Root, "stubs/shop/products.json")))["products"];
            foreach (var p in products)
                Assert.Equal((string)p["title"], Api.Sql("select title from shopify_product where shopify_product_id = @p0", (long)p["id"]));
            // The same call also logs a getShopifyCustomer request with status OK under the
            // caller's username.
            Assert.Equal("getShopifyCustomer OK", Api.Sql("select api_name || ' ' || status_code from shopify_api_log where username = @p0", u.UserName));
        }
    }
}
