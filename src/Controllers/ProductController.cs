/*
 * Serves a company-scoped product catalogue over HTTP: category trees, product lists and details,
 * per-user favorites and a combined search. Each action follows the same path. The JWT filter
 * authenticates the request, the action reads the caller from Thread.CurrentPrincipal,
 * CompanyManager resolves the caller's companies, and the first company's id goes to one of the
 * service fields. Any exception on that path, including a caller with no companies, becomes a 500
 * response whose body is the error text. Favorite is the only action that writes, and it pairs
 * each favorite change with a matching change to the product's favorite counter.
 */
using System;
using System.Configuration;
using System.Net.Http;
using System.Threading;
using System.Web;
using System.Web.Http;
using System.Linq;
using Microsoft.AspNet.Identity.Owin;
using SELMELIN.Data;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Services;
using SELMELIN.POCOs.Magazine.Products;
using System.Web.Http.Description;
using SELMELIN.Data.Services.Magazine.Products;
using Microsoft.Web.Http;
using Newtonsoft.Json;

namespace SELMELIN.Api.Controllers
{
    /// <summary>
    /// Keeps these actions out of generated API descriptions. Routing and the per-action JWT filter
    /// are not affected.
    /// </summary>
    [ApiExplorerSettings(IgnoreApi = true)]
    [ApiVersion("1.0")]
    public class ProductController : ApiController
    {
        /// <summary>
        /// To get Personal Manager
        /// </summary>
        private PersonManager personMng = new PersonManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
        /// <summary>
        /// The services are built in field initializers, so Web API creates a fresh set each time
        /// it constructs the controller for a request. A missing "PgSqlServices" or "FilesDb"
        /// connection string makes the indexer return null, and the ToString call then fails
        /// construction before any action's try block can report it.
        /// </summary>
        private ProductCategoryService productCategoryService = new ProductCategoryService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        /// <summary>
        /// Receives the same two connection strings and "Npgsql" provider names as the category
        /// service. It supplies product lists, details, favorites, counters and related products.
        /// </summary>
        private ProductService productService = new ProductService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        /// <summary>
        /// Stores which persons marked which products as favorites. Only Favorite uses it.
        /// </summary>
        private ProductPersonFavoriteService productPersonFavoriteService = new ProductPersonFavoriteService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");

        /// <summary>
        /// Returns the root categories of the caller's first company. The status value is forwarded
        /// unchanged, and its meaning is left to the service.
        /// </summary>
        [HttpGet]
        [Route("api/v{version:apiVersion}/products/gettoplevelproductcategories")]
        [JWTAuthenticationFilter]
        public object GetTopLevelProductCategories(int status)
        {
            try
            {
                // The `as` cast yields null when the identity is not a JWTAuthenticationIdentity.
                // Reading user.UserId then throws, and the catch below reports a 500.
                var user = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;

                var manager = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                // Every action in this controller scopes its data to companies[0]. Indexing an
                // empty result throws, so a person without a company always gets a 500.
                var companies = manager.GetPersonCompanies(user.UserId);

                return productCategoryService.GetTopLevelCategories(companies[0].company_id, status);
            }
            catch (Exception ex)
            {
                // Builds the error body as "ERROR: " followed by the outer message and then the
                // inner message, with no separator. For example, outer "Query failed." and inner
                // "timeout" give "ERROR: Query failed.timeout". Only one level of inner exception
                // is read.
                string msg = "ERROR: ";
                msg = msg + ex.Message;
                if (ex.InnerException != null)
                {
                    msg = msg + ex.InnerException.Message;
                }

                // Throwing HttpResponseException makes Web API send this 500 response with the
                // message string as its body.
                throw new HttpResponseException(Request.CreateResponse(System.Net.HttpStatusCode.InternalServerError, msg));
            }
        }

        /// <summary>
        /// Uses the same lookup as the top-level call, but goes through GetCategoriesByParentId
        /// with parent id 0. GetProductCategoryDetail calls that method with a caller-chosen id
        /// instead.
        /// </summary>
        [HttpGet]
        [Route("api/v{version:apiVersion}/products/getbaselevelproductcategories")]
        [JWTAuthenticationFilter]
        public object GetTopBaseProductCategories(int status)
        {
            try
            {
                var user = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;

                var manager = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                var companies = manager.GetPersonCompanies(user.UserId);

                return productCategoryService.GetCategoriesByParentId(companies[0].company_id, status, 0);
            }
            catch (Exception ex)
            {
                string msg = "ERROR: ";
                msg = msg + ex.Message;
                if (ex.InnerException != null)
                {
                    msg = msg + ex.InnerException.Message;
                }

                throw new HttpResponseException(Request.CreateResponse(System.Net.HttpStatusCode.InternalServerError, msg));
            }
        }

        /// <summary>
        /// Lets a client drill down one level at a time. pType 1 means items holds subcategories,
        /// and pType 0 means items holds the category's products.
        /// </summary>
        [HttpGet]
        [Route("api/v{version:apiVersion}/products/getcategorydetail")]
        [JWTAuthenticationFilter]
        public object GetProductCategoryDetail(int category_id, int status)
        {
            try
            {
                var user = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;

                var manager = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                var companies = manager.GetPersonCompanies(user.UserId);

                var categories = productCategoryService.GetCategoriesByParentId(companies[0].company_id, status, category_id);

                // A null result or an empty categories list switches to products. For example,
                // category 7 with no children returns {pType: 0, items: products of 7}. A non-null
                // result whose categories list is null throws here and ends as a 500.
                if (categories != null && categories.categories.Count > 0)
                {
                    return new
                    {
                        pType = 1,
                        items = categories.categories
                    };
                }
                else
                {
                    return new
                    {
                        pType = 0,
                        items = productService.GetProductsByCategory(companies[0].company_id, category_id)
                    };
                }
            }
            catch (Exception ex)
            {
                string msg = "ERROR: ";
                msg = msg + ex.Message;
                if (ex.InnerException != null)
                {
                    msg = msg + ex.InnerException.Message;
                }

                throw new HttpResponseException(Request.CreateResponse(System.Net.HttpStatusCode.InternalServerError, msg));
            }
        }

        /// <summary>
        /// Returns the same list as the pType 0 branch of GetProductCategoryDetail, but without
        /// checking for subcategories first.
        /// </summary>
        [HttpGet]
        [Route("api/v{version:apiVersion}/products/getbycategory")]
        [JWTAuthenticationFilter]
        public object GetProductsByCategory(int category_id)
        {
            try
            {
                var user = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;

                var manager = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                var companies = manager.GetPersonCompanies(user.UserId);

                return productService.GetProductsByCategory(companies[0].company_id, category_id);
            }
            catch (Exception ex)
            {
                string msg = "ERROR: ";
                msg = msg + ex.Message;
                if (ex.InnerException != null)
                {
                    msg = msg + ex.InnerException.Message;
                }

                throw new HttpResponseException(Request.CreateResponse(System.Net.HttpStatusCode.InternalServerError, msg));
            }
        }

        [HttpGet]
        [Route("api/v{version:apiVersion}/products/detail")]
        [JWTAuthenticationFilter]
        public object GetProduct(int product_id)
        {
            try
            {
                var user = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;

                var manager = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                var companies = manager.GetPersonCompanies(user.UserId);

                // Unlike the category reads, this call also passes the caller's id along with the
                // product and company ids.
                return productService.GetProductById(product_id, user.UserId, companies[0].company_id);
            }
            catch (Exception ex)
            {
                string msg = "ERROR: ";
                msg = msg + ex.Message;
                if (ex.InnerException != null)
                {
                    msg = msg + ex.InnerException.Message;
                }

                throw new HttpResponseException(Request.CreateResponse(System.Net.HttpStatusCode.InternalServerError, msg));
            }
        }

        /// <summary>
        /// Adds or removes a favorite for the caller and returns a bool instead of an error for the
        /// expected no-op cases. A null body throws on model.product_id and becomes a 500.
        /// </summary>
        [HttpPost]
        [Route("api/v{version:apiVersion}/products/favorite")]
        [JWTAuthenticationFilter]
        public object Favorite(ProductPersonFavoriteDTO model)
        {
            try
            {
                // A product id of 0 or below returns false before any identity or company lookup.
                if (model.product_id > 0)
                {

                    var user = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;

                    var manager = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                    var companies = manager.GetPersonCompanies(user.UserId);

                    // Status 1 adds the favorite, and every other status value removes it.
                    if (model.status == 1)
                    {
                        // An existing favorite returns false before anything is written. Repeating
                        // an add therefore does not raise the counter a second time.
                        if (productPersonFavoriteService.FavoriteExists(user.UserId, model.product_id, companies[0].company_id))
                        {
                            return false;
                        }

                        ProductPersonFavoriteDetail favorite = new ProductPersonFavoriteDetail
                        {
                            mag_product_id = model.product_id,
                            person_id = user.UserId
                        };

                        var saved = productPersonFavoriteService.UpsertProductPersonFavorite(favorite, user.UserId, companies[0].company_id);
                        if (saved)
                        {
                            // The counter rises by 1 only when the upsert reports success. This
                            // keeps increments tied to favorites that were stored.
                            productService.UpdateProductFavoriteCount(model.product_id, companies[0].company_id, 1);
                        }

                        return saved;
                       
                    }
                    else
                    {
                        // The counter drops by 1 only when the delete reports success. Removing a
                        // product that was not a favorite returns false and leaves the count
                        // unchanged.
                        var deleted = productPersonFavoriteService.DeleteProductPersonFavorite(user.UserId, model.product_id, companies[0].company_id);
                        if (deleted)
                        {
                            productService.UpdateProductFavoriteCount(model.product_id, companies[0].company_id, -1);
                        }

                        return deleted;
                         
                    }
                    
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                string msg = "ERROR: ";
                msg = msg + ex.Message;
                if (ex.InnerException != null)
                {
                    msg = msg + ex.InnerException.Message;
                }

                throw new HttpResponseException(Request.CreateResponse(System.Net.HttpStatusCode.InternalServerError, msg));
            }
        }

        [HttpGet]
        [Route("api/v{version:apiVersion}/products/getfavorites")]
        [JWTAuthenticationFilter]
        public object getfavorites()
        {
            try
            {
                var user = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;

                var manager = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                var companies = manager.GetPersonCompanies(user.UserId);

                // Lists the caller's favorites within the first company. Both the company id and
                // the person id are passed.
                return productService.GetFavoriteProducts(companies[0].company_id, user.UserId);
            }
            catch (Exception ex)
            {
                string msg = "ERROR: ";
                msg = msg + ex.Message;
                if (ex.InnerException != null)
                {
                    msg = msg + ex.InnerException.Message;
                }

                throw new HttpResponseException(Request.CreateResponse(System.Net.HttpStatusCode.InternalServerError, msg));
            }
        }

        /// <summary>
        /// Runs three lookups and returns them together as products, productCategories and
        /// alsoViewedProducts.
        /// </summary>
        [HttpPost]
        [Route("api/v{version:apiVersion}/products/search")]
        [JWTAuthenticationFilter]
        public object search(ProductSearch model)
        {
            try
            {
                var user = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;

                var manager = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                var companies = manager.GetPersonCompanies(user.UserId);

                var productList = productService.SearchProducts(companies[0].company_id, model);

                var categoryList = productCategoryService.SearchCategory(companies[0].company_id, model);

                // Must run after SearchProducts, because related products are derived from its
                // result. Ids are de-duplicated first: found ids [4, 4, 9] become [4, 9]. A null
                // product list throws here and ends as a 500.
                var alsoViewedList = productService.GetRelatedProducts(companies[0].company_id,
                    productList.Select(x => x.id).Distinct().ToList());

                return new
                {
                    products = productList,
                    productCategories = categoryList,
                    alsoViewedProducts = alsoViewedList
                };
            }
            catch (Exception ex)
            {
                string msg = "ERROR: ";
                msg = msg + ex.Message;
                if (ex.InnerException != null)
                {
                    msg = msg + ex.InnerException.Message;
                }

                throw new HttpResponseException(Request.CreateResponse(System.Net.HttpStatusCode.InternalServerError, msg));
            }
        }
    }
}
