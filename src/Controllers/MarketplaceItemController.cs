/*
 * Serves the marketplace endpoints of a versioned, JWT-protected Web API: category browsing, item
 * details and images, reviews, cart changes, checkout against the wallet balance, order and
 * gift-order history, point redemption and a Shopify product import. Most actions follow one
 * pattern: read the caller from Thread.CurrentPrincipal as set by JWTAuthenticationFilter, load
 * the caller's companies through CompanyManager on the OWIN-scoped ApplicationDbContext, and pass
 * the first company's id with the user id to one of the service fields. Those services are built
 * when the controller is created, from the PgSqlServices and FilesDb connection strings. Checkout
 * is the only multi-step flow: it creates the order, settles the wallet balance with the new order
 * id, and clears the cart only when settlement reports success. Most actions turn any exception
 * into a thrown 500 response carrying the error text, while getShopifyProduct and
 * Upsertpointredemption return a bodiless 500 response instead.
 */
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Web.Http;
using SELMELIN.Data;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Services.Magazine;
using SELMELIN.Data.Services.Magazine.Products;
using SELMELIN.Data.Services.Marketplacenew;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MarketplaceNew;
using SELMELIN.POCOs.MarketplaceNew.Giftitem;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;
using SELMELIN.Data.Management;
using System.Net.Http.Headers;
using SELMELIN.Data.Services.MyWallet;
using SELMELIN.POCOs.MyWallet;
using Newtonsoft.Json;
using SELMELIN.Data.Services.Marketplacenew.GiftsServ;

namespace SELMELIN.Api.Controllers
{

    /// <summary>
    /// IgnoreApi hides every action here from API explorer and help-page listings;
    /// ApiVersion("1.0") supplies the value that the {version:apiVersion} segment in each route
    /// must match, so requests go to api/v1.0/MarketplaceItem/... style paths.
    /// </summary>
    [ApiExplorerSettings(IgnoreApi = true)]
    [ApiVersion("1.0")]
    public class MarketplaceItemController : ApiController
    {
        /// <summary>
        /// Each service field is built in the field initializer, so every controller instance opens
        /// its own service objects from the PgSqlServices and FilesDb connection strings; a missing
        /// connection string name makes ConnectionStrings[...] null and the ToString call throws
        /// while the controller is being constructed, before any action's try block can catch it.
        /// </summary>
        private ItemCategoryServices productCategoryService = new ItemCategoryServices(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        private SELMELIN.Data.Services.MarketPlaceItem.MarketPlaceItemServices productService = new SELMELIN.Data.Services.MarketPlaceItem.MarketPlaceItemServices(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        private ProductPersonFavoriteService productPersonFavoriteService = new ProductPersonFavoriteService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        private ItemReviewServices itemReviewService = new ItemReviewServices(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        private ItemCartServices itemCartService = new ItemCartServices(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        /// <summary>
        /// Unlike the other services, the wallet balance service receives only the PgSqlServices
        /// connection and no FilesDb connection.
        /// </summary>
        private WalletBalanceServices walletBalanceServices = new WalletBalanceServices(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql");
        private MarketplaceOrderService marketplaceOrderService = new MarketplaceOrderService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        private SELMELIN.Data.Services.Marketplacenew.GiftsServ.GiftsServices GiftsServices = new SELMELIN.Data.Services.Marketplacenew.GiftsServ.GiftsServices(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        private SELMELIN.Data.Services.Marketplacenew.GiftsServ.PointRedemptionServices PointRedemptionServices = new SELMELIN.Data.Services.Marketplacenew.GiftsServ.PointRedemptionServices(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        private SELMELIN.Data.Services.Marketplacenew.GiftsServ.Giftorderservices Giftorderservices = new SELMELIN.Data.Services.Marketplacenew.GiftsServ.Giftorderservices(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        /// <summary>
        /// Built from HttpContext.Current when the controller is constructed, so creating this
        /// controller needs a live request context with an OWIN ApplicationDbContext; only
        /// getShopifyProduct uses it.
        /// </summary>
        ShopifyManager shopifyMng = new ShopifyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
        #region Lotus Item Controller
        /// <summary>
        ///  This Api Get Item Category with List of Item Based on Category Id.
        /// </summary>
        /// <param name="category_id"></param>
        /// <param name="loadImage"></param>
        /// <returns></returns>
        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MarketplaceItem/getcategorydetail")]
        public Object GetItemCategoryDetail(int category_id, bool loadImage = true)
        {
            // Returns an object whose type field tells the client how to read data: 1 means data
            // holds child categories, 0 means data holds the items of the category itself.
            try
            {
                // The JWT filter is expected to have placed a JWTAuthenticationIdentity on the
                // thread principal; if it did not, the as-cast yields null, claim.UserId throws a
                // NullReferenceException, and the catch below turns it into a 500.
                JWTAuthenticationIdentity claim = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                ApplicationDbContext context = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
                CompanyManager cmpyMgr = new CompanyManager(context);
                // A caller may belong to several companies but only the first entry is used to
                // scope the lookup; an empty list makes company[0] throw
                // ArgumentOutOfRangeException, which also ends as a 500.
                List<POCOs.CompanyPerson> company = cmpyMgr.GetPersonCompanies(claim.UserId);
                // loadImage is passed through so the category service can skip image data; it
                // defaults to true when the query string omits it.
                var _detailsubcategory = productCategoryService.GetCategoriesByParentId(company[0].company_id, category_id, loadImage);
                // Subcategories take priority: a category with, say, three children returns type 1
                // and those three categories, and only a category whose lookup is null or has zero
                // children falls through to the item query.
                if (_detailsubcategory != null && _detailsubcategory.categories.Count > 0)
                {
                    var result = new
                    {
                        type = 1,
                        data = _detailsubcategory.categories
                    };
                    return result;
                }
                else
                {
                    // Reached for leaf categories; the item list is returned as is under type 0,
                    // even when it is empty.
                    var _productlist = productService.GetItemByCategory(company[0].company_id, category_id, loadImage);

                    var result = new
                    {
                        type = 0,
                        data = _productlist

                    };

                    return result;
                }
            }
            catch (Exception exception)
            {
                // The text is built as "ERROR: " plus the exception message plus the inner
                // exception's message with no separator, so an outer "Query failed" with inner
                // "timeout" yields "ERROR: Query failedtimeout"; deeper inner exceptions are not
                // included.
                string msg = "ERROR: ";

                if (exception != null)
                    msg += exception.Message;
                if (exception.InnerException != null)
                {
                    msg = msg + exception.InnerException.Message;
                }
                // Throwing HttpResponseException makes Web API send this 500 response with the
                // message as its body instead of serializing a normal result.
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }

        /// <summary>
        /// This Api is used For Get Details of Selected Item From Item listing
        /// </summary>
        /// <param name="product_id"></param>
        /// <returns></returns>
        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MarketplaceItem/detail")]
        public Object GetProduct(int product_id)
        {
            // Returns whatever GetProductById produces for the item, looked up with the caller's
            // user id and first company id.
            try
            {
                JWTAuthenticationIdentity claim = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                ApplicationDbContext context = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
                CompanyManager cmpyMgr = new CompanyManager(context);
                List<POCOs.CompanyPerson> company = cmpyMgr.GetPersonCompanies(claim.UserId);
                // The caller's user id is passed along with the company id, so the result can
                // depend on who is asking and not only on the item.
                return productService.GetProductById(product_id, claim.UserId, company[0].company_id);
            }
            catch (Exception exception)
            {
                string msg = "ERROR: ";

                if (exception != null)
                    msg += exception.Message;
                if (exception.InnerException != null)
                {
                    msg = msg + exception.InnerException.Message;
                }
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }

        /// <summary>
        /// This Api is used For Get Reviews of Selected Item From Item listing
        /// </summary>
        /// <param name="product_id"></param>
        /// <param name="page_size"></param>
        /// <param name="page_no"></param>
        /// <returns></returns>
        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MarketplaceItem/reviewdetail")]
        public Object GetItemreview(int product_id, int page_no, int page_size)
        {
            // Builds one page of reviews along with the total review count and the average rating
            // for the item.
            try
            {
                // page_no is 1-based and turned into a row offset: page_no 3 with page_size 10
                // gives index 20, so the first 20 reviews are skipped; page_no 0 gives an offset
                // of -page_size, which is passed on unchanged.
                int index = page_size * (page_no - 1);
                ItemReviewdataByPagiDTO objdata = new ItemReviewdataByPagiDTO();
                JWTAuthenticationIdentity claim = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                var context = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
                var cmpyMgr = new CompanyManager(context);
                var company = cmpyMgr.GetPersonCompanies(claim.UserId);
                // The service receives the offset and the page size rather than the page number.
                var Data = itemReviewService.GetItemReviewDetails(product_id, company[0].company_id, index, page_size);
                objdata.data = Data.Listdata;
                // syncDate is the server's local time when the response is built, not a value from
                // the database.
                objdata.syncDate = DateTime.Now;
                // ReviewCount is the total the service reports for the item, while count below is
                // only the number of reviews on this page; with 25 reviews and page_size 10, page
                // 3 gives ReviewCount 25 and count 5.
                objdata.ReviewCount = Data.Count;
                objdata.RatingAVG = Data.AVG;
                // Count() is LINQ over data, so a null Listdata from the service throws
                // ArgumentNullException here and ends as a 500.
                objdata.count = objdata.data.Count();
                return objdata;
            }
            catch (Exception exception)
            {
                string msg = "ERROR: ";

                if (exception != null)
                    msg += exception.Message;
                if (exception.InnerException != null)
                {
                    msg = msg + exception.InnerException.Message;
                }
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }

        /// <summary>
        /// This Api is used to Add Comment and rating against the item.
        /// </summary>
        /// <param name="artCmt"></param>
        /// <returns></returns>
        [HttpPost]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MarketplaceItem/addcommentandrating")]
        public Object AddArticleComment(ItemReviews_Detail artCmt)
        {
            // Adds or updates the caller's comment and rating for an item and returns the
            // service's result unchanged.
            try
            {
                JWTAuthenticationIdentity claim = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                ApplicationDbContext context = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
                CompanyManager cmpyMgr = new CompanyManager(context);
                List<POCOs.CompanyPerson> company = cmpyMgr.GetPersonCompanies(claim.UserId);
                // The person and company come from the token and the company lookup, not from the
                // request body, so a client cannot write a review as another user through this
                // call.
                return itemReviewService.UpsertItemCommentAndRating(artCmt, claim.UserId, company[0].company_id);
            }
            catch (Exception exception)
            {
                string msg = "ERROR: ";

                if (exception != null)
                    msg += exception.Message;
                if (exception.InnerException != null)
                {
                    msg = msg + exception.InnerException.Message;
                }
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }

        /// <summary>
        /// This is used for Add item or modify into CartApi
        /// </summary>
        /// <param name="itemcart"></param>
        /// <returns></returns>
        [HttpPost]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MarketplaceItem/additemincart")]
        public Object AddItemCart(itemcartDTO itemcart)
        {
            // Adds an item to the caller's cart or changes an existing cart line, as decided by
            // UpsertItemCartbyApi.
            try
            {
                JWTAuthenticationIdentity claim = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                ApplicationDbContext context = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
                CompanyManager cmpyMgr = new CompanyManager(context);
                List<POCOs.CompanyPerson> company = cmpyMgr.GetPersonCompanies(claim.UserId);
                // The cart row is keyed by the token's user id and the first company id; the
                // service result goes straight back to the client.
                var result = itemCartService.UpsertItemCartbyApi(itemcart, claim.UserId, company[0].company_id);

                return result;

            }
            catch (Exception exception)
            {
                string msg = "ERROR: ";

                if (exception != null)
                    msg += exception.Message;
                if (exception.InnerException != null)
                {
                    msg = msg + exception.InnerException.Message;
                }
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }

        /// <summary>
        /// This Api is used for delete item from cart
        /// </summary>
        /// <param name="Item_id"></param>
        /// <returns></returns>
        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MarketplaceItem/deleteitemcart")]
        public Object DeleteItemCartdata(int Item_id)
        {
            // Although it removes data, this action is bound to HTTP GET, so the item id arrives
            // in the query string.
            try
            {
                JWTAuthenticationIdentity claim = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                ApplicationDbContext context = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
                CompanyManager cmpyMgr = new CompanyManager(context);
                List<POCOs.CompanyPerson> company = cmpyMgr.GetPersonCompanies(claim.UserId);
                // This call takes the item id, then the company id, then the user id, which
                // differs from the user-then-company order of most other calls here; keep the
                // order when changing arguments.
                var result = itemCartService.DeleteItemcartByAPI(Item_id, company[0].company_id, claim.UserId);

                return result;
            }
            catch (Exception exception)
            {
                string msg = "ERROR: ";

                if (exception != null)
                    msg += exception.Message;
                if (exception.InnerException != null)
                {
                    msg = msg + exception.InnerException.Message;
                }
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }

        /// <summary>
        /// This Api is used to Get ItemCart Data
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MarketplaceItem/getallItemCart")]
        public Object GetItemCart()
        {
            // Returns the caller's current cart, scoped by the user id and the first company id.
            try
            {
                JWTAuthenticationIdentity claim = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                ApplicationDbContext context = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
                CompanyManager cmpyMgr = new CompanyManager(context);
                List<POCOs.CompanyPerson> company = cmpyMgr.GetPersonCompanies(claim.UserId);
                var itemCarData = itemCartService.GetItemCart(claim.UserId, company[0].company_id);
                return itemCarData;
            }
            catch (Exception exception)
            {
                string msg = "ERROR: ";

                if (exception != null)
                    msg += exception.Message;
                if (exception.InnerException != null)
                {
                    msg = msg + exception.InnerException.Message;
                }
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }
        /// <summary>
        /// This Api is used for  User Check out From cart
        /// </summary>
        /// <param name="orderDetail"></param>
        /// <returns></returns>
        [HttpPost]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MarketplaceItem/itemcheckout")]
        public Object AddCheckout(MarketPlaceOrderDetail orderDetail)
        {
            // Checkout runs three steps in order: create or update the order, settle the wallet
            // balance against that order, then clear the cart if settlement succeeded.
            try
            {
                JWTAuthenticationIdentity claim = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                ApplicationDbContext context = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
                CompanyManager cmpyMgr = new CompanyManager(context);
                List<POCOs.CompanyPerson> company = cmpyMgr.GetPersonCompanies(claim.UserId);
                // The returned order id feeds the wallet step, so the order must exist before the
                // balance is calculated; an id greater than zero is treated as a created order.
                var order_id = marketplaceOrderService.UpsertMarketplaceOrderByApi(orderDetail, claim.UserId, company[0].company_id);
                // The balance calculation uses the item list from the request body rather than the
                // stored cart, and returns a bool that controls the cart cleanup below.
                var status = walletBalanceServices.UpsertcalculateBalanceByApi(orderDetail.itemList, order_id, claim.UserId, company[0].company_id);
                // When settlement returns false, the cart is left as is; an exception thrown here
                // reaches the catch after the order upsert has already run.
                if (status)
                    marketplaceOrderService.DeleteMarketplaceItem(company[0].person_id);

                // The client gets both flags: for example an order id of 57 with a failed
                // settlement returns status false and order_status true, and the cart stays
                // filled.
                var result = new
                {
                    status = status,
                    order_status = order_id > 0
                };


                return result;
            }
            catch (Exception exception)
            {
                string msg = "ERROR: ";

                if (exception != null)
                    msg += exception.Message;
                if (exception.InnerException != null)
                {
                    msg = msg + exception.InnerException.Message;
                }
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }

        /// <summary>
        /// This Api is used for Get Latest Order Point
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MarketplaceItem/getLatestOrderPoints")]
        public Object getLatestOrderPoints()
        {

            // Returns the reward points of the caller's current order, wrapped in an object with a
            // single points field.
            try
            {
                JWTAuthenticationIdentity claim = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                ApplicationDbContext context = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
                CompanyManager cmpyMgr = new CompanyManager(context);
                List<POCOs.CompanyPerson> company = cmpyMgr.GetPersonCompanies(claim.UserId);
                // The service returns a decimal point total for the caller within the first
                // company.
                decimal data = marketplaceOrderService.GetCurrentOrderRewardPoint(claim.UserId, company[0].company_id);
                var result = new
                {
                    points = (data != 0) ? data : 0
                };
                return result;
            }
            catch (Exception exception)
            {
                string msg = "ERROR: ";

                if (exception != null)
                    msg += exception.Message;
                if (exception.InnerException != null)
                {
                    msg = msg + exception.InnerException.Message;
                }
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }

        /// <summary>
        /// This Api is used For Get CategoryImage
        /// </summary>
        /// <param name="category_id"></param>
        /// <returns></returns>
        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MarketplaceItem/getcategoryimage")]
        public object GetCategoryImage(int category_id)
        {
            // Returns the image data of one category, looked up within the caller's first company.
            try
            {
                JWTAuthenticationIdentity claim = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                ApplicationDbContext context = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
                CompanyManager cmpyMgr = new CompanyManager(context);
                List<POCOs.CompanyPerson> company = cmpyMgr.GetPersonCompanies(claim.UserId);
                return productCategoryService.GetItemCategoryImageByProductCategoryId(category_id, company[0].company_id);
            }
            catch (Exception exception)
            {
                string msg = "ERROR: ";

                if (exception != null)
                    msg += exception.Message;
                if (exception.InnerException != null)
                {
                    msg = msg + exception.InnerException.Message;
                }
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }

        /// <summary>
        /// This Api is used for Get Item Image
        /// </summary>
        /// <param name="item_id"></param>
        /// <returns></returns>
        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MarketplaceItem/getitemimage")]
        public object GetItemImage(int item_id)
        {
            // Returns the image data of one item, looked up within the caller's first company.
            try
            {
                JWTAuthenticationIdentity claim = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                ApplicationDbContext context = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
                CompanyManager cmpyMgr = new CompanyManager(context);
                List<POCOs.CompanyPerson> company = cmpyMgr.GetPersonCompanies(claim.UserId);
                return productService.GetItemImageByItemId(item_id, company[0].company_id);
            }
            catch (Exception exception)
            {
                string msg = "ERROR: ";

                if (exception != null)
                    msg += exception.Message;
                if (exception.InnerException != null)
                {
                    msg = msg + exception.InnerException.Message;
                }
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }

        /// <summary>
        /// This Api is used For Get Order History With search Filter support
        /// </summary>
        /// <param name="Deliveroptionid"></param>
        /// <returns></returns>
        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MarketplaceItem/GetOrderHistory")]
        public Object GetOrderHistory(int Deliveroptionid)
        {
            // Deliveroptionid selects between the full order history and a history filtered by
            // delivery type.
            try
            {
                JWTAuthenticationIdentity claim = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                ApplicationDbContext context = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
                CompanyManager cmpyMgr = new CompanyManager(context);
                List<POCOs.CompanyPerson> company = cmpyMgr.GetPersonCompanies(claim.UserId);
                // 0 means no filter: Deliveroptionid 0 returns every order of the caller, while
                // any other value, such as 2, is passed to the filtered query as the delivery
                // type.
                if (Deliveroptionid == 0)
                {
                    return marketplaceOrderService.GetMarketPlaceOrderHistory(claim.UserId, company[0].company_id);
                }
                else
                {
                    return marketplaceOrderService.GetMarketPlaceOrderHistorybysearchdevlivertype(claim.UserId, company[0].company_id, Deliveroptionid);
                }
            }
            catch (Exception exception)
            {
                string msg = "ERROR: ";

                if (exception != null)
                    msg += exception.Message;
                if (exception.InnerException != null)
                {
                    msg = msg + exception.InnerException.Message;
                }
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }

        /// <summary>
        /// This Api is used For Get Details of Order By manage order
        /// </summary>
        /// <param name="order_id"></param>
        /// <returns></returns>
        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MarketplaceItem/GetOrderHistoryDetail")]
        public Object GetOrderHistoryDetail(int order_id)
        {
            // Returns the detail of one order; the user and company ids go with the order id, so
            // the lookup is scoped to the caller.
            try
            {
                JWTAuthenticationIdentity claim = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                ApplicationDbContext context = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
                CompanyManager cmpyMgr = new CompanyManager(context);
                List<POCOs.CompanyPerson> company = cmpyMgr.GetPersonCompanies(claim.UserId);
                return marketplaceOrderService.GetMarketPlaceOrderHistoryDetail(order_id, claim.UserId, company[0].company_id);
            }
            catch (Exception exception)
            {
                string msg = "ERROR: ";

                if (exception != null)
                    msg += exception.Message;
                if (exception.InnerException != null)
                {
                    msg = msg + exception.InnerException.Message;
                }
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }

        /// <summary>
        /// This Api is used For Get Details of Manage order Barcode Image
        /// </summary>
        /// <param name="order_id"></param>
        /// <returns></returns>
        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MarketplaceItem/GetOrderHistoryBarCode")]
        public Object GetOrderHistoryBarCode(int order_id)
        {
            // Returns barcode data for one order, scoped to the caller by user id and first
            // company id.
            try
            {
                JWTAuthenticationIdentity claim = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                ApplicationDbContext context = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
                CompanyManager cmpyMgr = new CompanyManager(context);
                List<POCOs.CompanyPerson> company = cmpyMgr.GetPersonCompanies(claim.UserId);
                return marketplaceOrderService.GetOrderHistoryBarCode(order_id, claim.UserId, company[0].company_id);
            }
            catch (Exception exception)
            {
                string msg = "ERROR: ";

                if (exception != null)
                    msg += exception.Message;
                if (exception.InnerException != null)
                {
                    msg = msg + exception.InnerException.Message;
                }
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }

        /// <summary>
        /// This Api is used For PointRedemption Top View model data
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MarketplaceItem/GetPointRedemptionInitialData")]
        public Object GetPointRedemptionInitial()
        {
            // Returns the gift list data for the point redemption screen, scoped by the caller's
            // company and user.
            try
            {
                JWTAuthenticationIdentity claim = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                ApplicationDbContext context = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
                CompanyManager cmpyMgr = new CompanyManager(context);
                List<POCOs.CompanyPerson> company = cmpyMgr.GetPersonCompanies(claim.UserId);
                // This call takes the company id first and the user id second, the reverse of most
                // calls in this controller.
                return GiftsServices.GetIGiftListdata(company[0].company_id, claim.UserId);
            }
            catch (Exception exception)
            {
                string msg = "ERROR: ";

                if (exception != null)
                    msg += exception.Message;
                if (exception.InnerException != null)
                {
                    msg = msg + exception.InnerException.Message;
                }
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }

        /// <summary>
        /// This Api is Used For Get Shopify Product
        /// </summary>
        /// <returns></returns>
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MarketplaceItem/getShopifyProduct")]
        public Object getShopifyProduct()
        {
            // The identity is read before the try block, so a missing JWT identity throws here
            // unhandled and is neither logged nor turned into the 500 below.
            JWTAuthenticationIdentity claim = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
            // The user name, not the user id, is kept for the API log and the error log.
            string person_Id = claim.UserName;
            try
            {
                // The endpoint comes from the product_api_url app setting; if the key is absent
                // the indexer returns null and ToString throws, which the catch logs.
                string url = System.Configuration.ConfigurationManager.AppSettings["product_api_url"].ToString();
                // ServicePointManager settings are process-wide, so these two lines change
                // Expect100Continue and the allowed protocol for every later outbound connection
                // in the application, not just this request; the assignment leaves TLS 1.2 as the
                // only enabled protocol.
                System.Net.ServicePointManager.Expect100Continue = true;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                System.Net.WebRequest request = System.Net.WebRequest.Create(url);
                request.Method = "GET";
                // Credentials come from fixed strings in the code rather than from configuration.
                request.Credentials = new System.Net.NetworkCredential("<SHOPIFY_API_KEY>", "<SHOPIFY_API_PASSWORD>");

                // GetResponse throws a WebException for non-success HTTP statuses and network
                // failures, so only successful responses reach the parsing below.
                System.Net.HttpWebResponse httpResponse = (System.Net.HttpWebResponse)request.GetResponse();
                string jsonResult = null;
                // The whole body is read into one string, because the same JSON is used both for
                // deserialization and for the log entry.
                using (System.IO.Stream stream = httpResponse.GetResponseStream())
                {
                    //Fetch Response JSON
                    jsonResult = new System.IO.StreamReader(stream).ReadToEnd();

                    // JSON.NET fills a Products object from the body, and AddShopifyProducts
                    // stores it through the ApplicationDbContext captured when the controller was
                    // created.
                    Products Proresult = JsonConvert.DeserializeObject<Products>(jsonResult);
                    shopifyMng.AddShopifyProducts(Proresult);
                    // The log entry is written only after the products were stored, so a failure
                    // in AddShopifyProducts leaves no entry here; the status code is the
                    // response's HttpStatusCode name.
                    shopifyMng.ShopifyApiLog("/profileapi/getShopifyCustomer", "getShopifyCustomer", jsonResult, "api", person_Id, httpResponse.StatusCode.ToString());
                }
                // The same fixed message is returned whatever number of products was received.
                return new { result = "Products Added" };
            }
            catch (Exception ex)
            {
                // Only the top-level message is logged, tagged with the controller and method name
                // and the caller's user name.
                string error_message = ex.Message;
                ErrorHandler.ErrorLog(error_message, "SELMELIN.API:MarketplaceItemController:getShopifyProduct", person_Id);
                // The error is returned as a bodiless 500 response message rather than thrown, so
                // the client gets no error text.
                return Request.CreateResponse(HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// This Api is Used For Insert Point Redemption datata
        /// </summary>
        /// <returns></returns>
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpPost]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MarketplaceItem/InsertPointredemption")]
        public Object Upsertpointredemption(PointRedemptionDetail datas)
        {
            // Records a point redemption for the caller and returns the service's result.
            try
            {
                JWTAuthenticationIdentity claim = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                ApplicationDbContext context = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
                CompanyManager cmpyMgr = new CompanyManager(context);
                List<POCOs.CompanyPerson> company = cmpyMgr.GetPersonCompanies(claim.UserId);
                // person_id in the body is overwritten with the token's user id, so the stored
                // redemption always belongs to the caller whatever the client sent.
                datas.person_id = claim.UserId;
                // The user id is also passed separately, with the first company id, to
                // UpsertPoint.
                return PointRedemptionServices.UpsertPoint(datas, claim.UserId, company[0].company_id);
            }
            catch (Exception ex)
            {
                // Unlike the other catch blocks, this one returns a bodiless 500 response message
                // instead of throwing one with the error text.
                string error_message = ex.Message;

                return Request.CreateResponse(HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// This Api is used For Get Gift Order History
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MarketplaceItem/GetGiftOrder")]
        public Object GetGiftOrder()
        {
            // Returns the caller's gift order history within the first company.
            try
            {
                JWTAuthenticationIdentity claim = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                ApplicationDbContext context = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
                CompanyManager cmpyMgr = new CompanyManager(context);
                List<POCOs.CompanyPerson> company = cmpyMgr.GetPersonCompanies(claim.UserId);
                return marketplaceOrderService.GetOrderGifts(claim.UserId, company[0].company_id);
            }
            catch (Exception exception)
            {
                string msg = "ERROR: ";

                if (exception != null)
                    msg += exception.Message;
                if (exception.InnerException != null)
                {
                    msg = msg + exception.InnerException.Message;
                }
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }

        /// <summary>
        /// This Api is used For Get Gift Order History details
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MarketplaceItem/GetGiftOrderDetail")]
        public Object GetGiftOrderDetail(int order_id)
        {
            // Returns the detail of one gift order; the user and company ids go with the order id,
            // so the lookup is scoped to the caller.
            try
            {
                JWTAuthenticationIdentity claim = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                ApplicationDbContext context = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
                CompanyManager cmpyMgr = new CompanyManager(context);
                List<POCOs.CompanyPerson> company = cmpyMgr.GetPersonCompanies(claim.UserId);
                return marketplaceOrderService.GetGiftOrderDetail(order_id, claim.UserId, company[0].company_id);
            }
            catch (Exception exception)
            {
                string msg = "ERROR: ";

                if (exception != null)
                    msg += exception.Message;
                if (exception.InnerException != null)
                {
                    msg = msg + exception.InnerException.Message;
                }
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }
        #endregion
    }
}
