/*
 * Serves the signed-in user's profile for API version 1.0: reading and updating profile fields,
 * profile pictures, addresses and time zones, resolving store and role, and sending a
 * password-reset mail. Most actions take the JWT identity from Thread.CurrentPrincipal, look up
 * the user's companies and use the first entry's company_id or person_id to scope the service
 * calls. The service and manager fields are built when the controller is constructed, from the
 * PgSqlServices and FilesDb connection strings and the OWIN ApplicationDbContext, and every action
 * in the request shares them. Failures inside try blocks return bare status codes, not exception
 * details.
 */
using System;
using System.Net;
using System.Threading;
using System.Web.Http;
using System.Web.Http.Description;
using System.Web;
using System.Linq;
using System.Configuration;
using Microsoft.Web.Http;
using Microsoft.AspNet.Identity.Owin;
using System.Collections.Generic;
using Npgsql;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using SELMELIN.Data;
using SELMELIN.Data.Repository.Profile;
using SELMELIN.Data.Services.Marketplacenew;
using SELMELIN.Data.Services.Magazine;
using SELMELIN.Data.Services.Push;
using SELMELIN.POCOs.Profile;
using SELMELIN.POCOs.PoiMember;
using System.Net.Http;
using SELMELIN.POCOs.Magazine;
using SELMELIN.POCOs.PersonCompanyRole;
using SELMELIN.Data.Management;
using SELMELIN.Data.Messaging;
using SELMELIN.Data.Services.Users;
using System.IO;
using SELMELIN.Data.Services.PoiMembers;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs.PushNotification;

namespace SELMELIN.Api.Controllers
{
    /// <summary>
    /// Declared for API version 1.0, so the {version:apiVersion} route segment must resolve to 1.0,
    /// for example v1 or v1.0, to reach these actions.
    /// </summary>
    [ApiVersion("1.0")]
    public class ProfileController : ApiController
    {
        /// <summary>
        /// Field initializers run when Web API constructs the controller, which it does for each
        /// request. A missing connection string returns null, so ToString throws here, before any
        /// action's try block can catch it.
        /// </summary>
        private MemberCustomFieldService memberCustomFieldService = new MemberCustomFieldService(System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", System.Configuration.ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        /// <summary>
        /// Reads the ApplicationDbContext from the current request's OWIN context, so construction
        /// needs HttpContext.Current to be set. personMng and shopifyMng get the context stored
        /// under the same key.
        /// </summary>
        private PersonManager personMng = new PersonManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
        private UsersService UsServ = new UsersService(System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", System.Configuration.ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        private MarketplaceOrderService marketplaceOrderService = new MarketplaceOrderService(System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", System.Configuration.ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        private UserFavouritePOIService userFavPOIService = new UserFavouritePOIService(System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", System.Configuration.ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        private UserAddressService UserAddress = new UserAddressService(System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", System.Configuration.ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        private ShopifyManager shopifyMng = new ShopifyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
        /// <summary>
        /// Settings value passed to GetRoleandStorebyuser when the user's store and role are
        /// resolved. A missing StoreidSetting entry throws during construction.
        /// </summary>
        private string storeidkey = System.Configuration.ConfigurationManager.AppSettings["StoreidSetting"].ToString();

        // Gets list of Stores for the current user's company
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/profileapi/getmyteams")]
        public object GetMyTeams()
        {
            // Stores are resolved for the first company in the list together with the token's
            // UserId. If the list is empty, companies[0] throws and the catch below turns that
            // into a 500.
            try
            {
                // The as-cast gives null when the principal is not a JWTAuthenticationIdentity,
                // and the next dereference then throws into the catch.
                JWTAuthenticationIdentity user = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                var companies = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(user.UserId);
                return personMng.GetStoresByPersonID(companies[0].company_id, user.UserId);
            }
            catch (Exception e)
            {
                var exceptionMsg = e.Message;
                // The caught exception is not passed on, so the client gets a 500 with no details.
                return Request.CreateResponse(HttpStatusCode.InternalServerError);
            }
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpPost]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/profileapi/updateprofile")]
        public object UpdateProfile(UserProfile profileinfo)
        {
            // The steps run in this order: profile fields, custom fields, optional cart reset,
            // favourite POI. Nothing here wraps them in one transaction, so a failure after
            // updateUserProfile leaves the earlier changes saved and still returns 500.
            try
            {
                JWTAuthenticationIdentity user = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                var personComp = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(user.UserId);

                var queryParams = Request.RequestUri.ParseQueryString();

                // The company lookup above runs before this check, so if it fails the caller gets
                // 500 even when not authenticated.
                if (user.IsAuthenticated)
                {
                    //*--------------Custom Mapping After-SignUP (STARTS)
                    List<MemberCustomFieldVM> _membercustomfields = profileinfo.memberCustomFields;
                    // The custom field list is read before profileinfo is replaced by
                    // updateUserProfile's return value, so the list the client sent is the one
                    // saved, even if the returned object does not carry it.
                    profileinfo = personMng.updateUserProfile(profileinfo);

                    //** Custom Mapping insert (STARTS)
                    if (_membercustomfields != null && _membercustomfields.Count > 0)
                    {
                        // Custom fields are keyed by the token's UserId and the first company's
                        // id. A null or empty list skips this update entirely.
                        var returnres = memberCustomFieldService.UpdateMemberCustomFieldList(_membercustomfields, user.UserId, personComp[0].company_id);
                    }
                    //** Custom Mapping insert (ENDS)

                    if (profileinfo.resetCartItem == true)
                    {
                        // The flag is read from the object updateUserProfile returned, not from
                        // the request. The cart items removed are those of the first company
                        // link's person_id.
                        marketplaceOrderService.DeleteMarketplaceItem(personComp[0].person_id);
                    }

                    // Runs on every successful profile update and passes whatever
                    // favouritePharmacy the updated profile holds.
                    userFavPOIService.UpsertUserFavouritePOI(profileinfo.favouritePharmacy, personComp[0].person_id, personComp[0].company_id);

                    // The response body is the object updateUserProfile returned, not the request
                    // body.
                    return profileinfo;
                }
                else
                {
                    return Request.CreateResponse(HttpStatusCode.Unauthorized);
                }
            }
            catch (Exception ef)
            {
                var exceptionMsg = ef.Message;
                return Request.CreateResponse(HttpStatusCode.InternalServerError);
            }
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpPost]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/profileapi/ChangeUserProfileImage")]
        public profileImage ChangeUserProfileImage(profileImage model)
        {
            // Builds the whole reply in one object. success is set to true only on the path that
            // finds a thumbnail; otherwise messege carries the reason.
            profileImage _profileImage = new profileImage();
            // No try block here, so a null identity, bad Base64 or a storage exception leaves the
            // action and the framework handles it.
            JWTAuthenticationIdentity user = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
            if (user.IsAuthenticated)
            {
                string userName = user.UserName;
                // model.image must be plain Base64. Convert.FromBase64String throws
                // FormatException on anything else, such as a value that still starts with a data
                // URI header.
                using (Stream stream = new MemoryStream(Convert.FromBase64String(model.image)))
                {
                    // A false result is reported as an unsupported file type. On success, the
                    // picture is read back by username to check that it was stored.
                    if (personMng.SaveProfilePicture(userName, stream))
                    {
                        PersonImage personImage = ProfileRepo.PersonImage(userName);
                        if (personImage == null)
                        {
                            // If the saved picture cannot be read back, the reply carries a
                            // default avatar path and an upload-failed message.
                            _profileImage.image = "/Images/empty_avatar_icon.jpg";
                            _profileImage.messege = "Upload failed";
                        }
                        else
                        {
                            _profileImage.success = true;
                            // The thumbnail bytes, not the full image, are returned as a data URI
                            // labelled PNG.
                            _profileImage.image = "data:image/png;base64," + Convert.ToBase64String(personImage.image_thumbnail);
                            return _profileImage;
                        }
                        return _profileImage;
                    }
                    else
                    {
                        _profileImage.messege = "Type of file does not support";
                        return _profileImage;
                    }
                }
            }
            // Reached only when the identity reports that it is not authenticated.
            _profileImage.messege = "Authentication error";
            return _profileImage;
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/profileapi/GetProfilePicture")]
        public HttpResponseMessage GetProfilePicture()
        {
            try
            {
                JWTAuthenticationIdentity user = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                // Checks the controller's User principal rather than the cast identity, but user
                // is still dereferenced below for UserId.
                if (User.Identity.IsAuthenticated)
                {
                    HttpResponseMessage respmsg = new HttpResponseMessage();
                    // A null stream means no thumbnail exists, and the action returns 404.
                    Stream postImg = personMng.GetProfileThumbnailByID(user.UserId);
                    if (postImg != null)
                    {
                        respmsg.Content = new StreamContent(postImg);
                        respmsg.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("image/jpg");
                        // Reading Length needs a seekable stream; otherwise it throws
                        // NotSupportedException and the catch returns 500. The content type is
                        // always image/jpg, whatever the stored bytes are.
                        respmsg.Content.Headers.ContentLength = postImg.Length;
                        return respmsg;
                    }
                    return Request.CreateResponse(HttpStatusCode.NotFound);
                }
                //The request does not have any authenticated.
                return Request.CreateResponse(HttpStatusCode.BadRequest);
            }
            catch (Exception e)
            {
                var exceptionMsg = e.Message;
                return Request.CreateResponse(HttpStatusCode.InternalServerError);
            }
        }

        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/profileapi/GetUserProfile")]
        public object GetUserProfile()
        {
            // Builds the full profile from the person row, its image, enum names, preferences,
            // default pharmacy, order and reward totals, store and role, custom fields and
            // favourite POIs. An empty company list or a failing lookup ends in 500.
            try
            {
                JWTAuthenticationIdentity user = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;

                if (user.IsAuthenticated)
                {
                    var companies = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(user.UserId);
                    // The filter is raw SQL text. The username is lowercased and has its
                    // apostrophes removed before it goes between quotes, so O'Neil becomes
                    // lower(username)='oneil'.
                    person personInfo = DataManager.SelectSingle<person>(" lower(username)='" + user.UserName.ToLower().Replace("'", "") + "' ");
                    // The image row is looked up by the numeric person_id just found. It may be
                    // absent, and the checks below allow for that.
                    PersonImage userImage = DataManager.SelectSingle<PersonImage>(" person_id=" + personInfo.person_id + "");

                    string img = string.Empty;
                    if (userImage != null && userImage.image != null)
                    {
                        // Stored bytes are handled in two ways. If their Base64 form contains '/',
                        // they are wrapped in a PNG data URI; otherwise they are read as ASCII
                        // text and returned unchanged. For example, bytes FF FF FF encode to
                        // "////" and become a data URI, while the bytes of "abc" encode to "YWJj"
                        // and come back as "abc".
                        if (Convert.ToBase64String(userImage.image).Contains("/"))
                        {
                            img = userImage != null && userImage.image != null ? "data:image/png;base64," + Convert.ToBase64String(userImage.image) : "";
                        }
                        else
                        {
                            img = System.Text.Encoding.ASCII.GetString(userImage.image);
                        }
                    }

                    // Plain enum casts do not check range. A stored number with no matching member
                    // still converts, and ToString then returns the digits instead of a name. The
                    // same holds for favorite and interestedin below.
                    Enums.SkinType skinTypeVal = (Enums.SkinType)personInfo.skin_type;
                    string skin_type_name = skinTypeVal.ToString();

                    Enums.Favorite favoriteTypeVal = (Enums.Favorite)personInfo.favorite;
                    string favorite_type_name = favoriteTypeVal.ToString();

                    List<PreferencesDtO> _lstPreferences = new List<PreferencesDtO>();

                    if (personInfo.preferences != null && personInfo.preferences != "")
                    {
                        // preferences holds comma-separated integers. For example, "3,5" gives two
                        // entries with ids 3 and 5, named by their enum descriptions. A blank
                        // piece or a non-number, as in "3,,5", makes int.Parse throw, and the
                        // whole request returns 500.
                        var prfr = personInfo.preferences.Split(',').Select(int.Parse).ToList();
                        foreach (int z in prfr)
                        {
                            Enums.Preferences valPrefr = (Enums.Preferences)z;
                            PreferencesDtO objprefr = new PreferencesDtO();
                            objprefr.name = Enums.GetEnumDescription(valPrefr);
                            objprefr.id = (int)valPrefr;
                            _lstPreferences.Add(objprefr);
                        }
                    }


                    Enums.InterestedIn interestedInTypeVal = (Enums.InterestedIn)personInfo.interestedin;
                    string interestedInTypeName = interestedInTypeVal.ToString();

                    // A missing default pharmacy gives an empty name rather than an error;
                    // otherwise its first_name is used as the pharmacy name.
                    Person defaultPharmacy = personMng.GetPeoplename(personInfo.default_pharmacy_id);
                    string pharmacyName = "";

                    if (defaultPharmacy == null)
                    {
                        pharmacyName = "";
                    }
                    else
                    {
                        pharmacyName = defaultPharmacy.first_name;
                    }

                    // Order and reward totals come from separate queries keyed by person_id.
                    int total_order = personMng.Getorderbyuser(personInfo.person_id);
                    int total_reward = personMng.Gettotalrewardbyuser(personInfo.person_id);
                    // Store and role are resolved for the storeidkey setting within the first
                    // company. When nothing matches, both are returned as empty strings.
                    PersonRoleByTeam storeandrole = personMng.GetRoleandStorebyuser(storeidkey, personInfo.person_id,companies[0].company_id);
                    string userstore = "";
                    string userrolename = "";


                    if (storeandrole != null)
                    {
                        userstore = storeandrole.team_description;
                        userrolename = storeandrole.role_description;
                    }
                    else
                    {
                        userstore = "";
                        userrolename = "";
                    }

                    // Returns both the numeric codes and their names for skin type, favorite and
                    // interestedin. Custom fields and favourite POIs are fetched while the object
                    // is initialized, scoped to the first company.
                    return new UserProfile
                    {
                        email = personInfo.email,
                        first_name = personInfo.first_name,
                        last_name = personInfo.last_name,
                        mobile = personInfo.mobile,
                        username = personInfo.username,
                        person_id = personInfo.person_id,
                        timezone_id = personInfo.timezone_id,
                        image = img,
                        memberCustomFields = memberCustomFieldService.GetMemberCustomFields(companies[0].company_id, personInfo.person_id),
                        default_pharmacy_id = personInfo.default_pharmacy_id,
                        default_mobile_language_id = personInfo.default_mobile_language_id,
                        min_favorite_pharmacy = personInfo.min_favorite_pharmacy,
                        favouritePharmacy = userFavPOIService.GetUserFavouritePOI(personInfo.person_id, companies[0].company_id),
                        gender = personInfo.gender,
                        skin_type = personInfo.skin_type,
                        favorite = personInfo.favorite,
                        skin_type_name = skin_type_name,
                        favorite_name = favorite_type_name,
                        default_pharmacy_name = pharmacyName,
                        total_order = total_order,
                        total_reward = total_reward,
                        birthdate = personInfo.birthdate,
                        listofpreferences = _lstPreferences,
                        interestedin_name = interestedInTypeName,
                        interestedin = personInfo.interestedin,
                        store = userstore,
                        rolename = userrolename
                    };
                }
                else
                {
                    //The request does not have any authenticated.
                    return Request.CreateResponse(HttpStatusCode.BadRequest);
                }
            }
            catch (Exception e)
            {
                var exceptionMsg = e.Message;
                return Request.CreateResponse(HttpStatusCode.InternalServerError);
            }
        }

        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/profileapi/GetUserProfiledata")]
        public object GetUserProfiledata()
        {
            // A smaller form of GetUserProfile with the same person, image and store/role lookups.
            // It returns the image in profile_image instead of image and adds employee_code, but
            // leaves out enum names, preferences, pharmacy, totals and custom fields.
            try
            {
                JWTAuthenticationIdentity user = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;

                if (user.IsAuthenticated)
                {
                    // Here the company list feeds only the store/role lookup, but an empty list
                    // still throws and returns 500.
                    var companies = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(user.UserId);
                    person personInfo = DataManager.SelectSingle<person>(" lower(username)='" + user.UserName.ToLower().Replace("'", "") + "' ");
                    PersonImage userImage = DataManager.SelectSingle<PersonImage>(" person_id=" + personInfo.person_id + "");

                    string img = string.Empty;
                    if (userImage != null && userImage.image != null)
                    {
                        // Uses the same two-way decoding of the stored image bytes as
                        // GetUserProfile.
                        if (Convert.ToBase64String(userImage.image).Contains("/"))
                        {
                            img = userImage != null && userImage.image != null ? "data:image/png;base64," + Convert.ToBase64String(userImage.image) : "";
                        }
                        else
                        {
                            img = System.Text.Encoding.ASCII.GetString(userImage.image);
                        }
                    }

                    // Same store/role lookup as GetUserProfile; when nothing matches, both fields
                    // stay empty.
                    PersonRoleByTeam storeandrole = personMng.GetRoleandStorebyuser(storeidkey, personInfo.person_id,companies[0].company_id);
                    string userstore = "";
                    string userrolename = "";


                    if (storeandrole != null)
                    {
                        userstore = storeandrole.team_description;
                        userrolename = storeandrole.role_description;
                    }
                    else
                    {
                        userstore = "";
                        userrolename = "";
                    }

                    // Only the listed fields are set; the other UserProfile members keep their
                    // default values.
                    return new UserProfile
                    {
                        email = personInfo.email,
                        first_name = personInfo.first_name,
                        last_name = personInfo.last_name,
                        mobile = personInfo.mobile,
                        profile_image = img,
                        store = userstore,
                        person_id = personInfo.person_id,
                        rolename = userrolename,
                        birthdate = personInfo.birthdate,
                        employee_code = personInfo.employee_code,
                    };
                }
                else
                {
                  
                    //The request does not have any authenticated.
                    return Request.CreateResponse(HttpStatusCode.BadRequest);
                }
            }
            catch (Exception e)
            {
                var exceptionMsg = e.Message;
                return Request.CreateResponse(HttpStatusCode.InternalServerError);
            }
        }

        public object UpdateFirebaseToken(FirebaseDevice model)
        {
            return true;
        }

        /// <summary>
        /// Has no JWT filter, so it runs without a token. push_id comes from the query string.
        /// </summary>
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpGet]
        [Route("api/v{version:apiVersion}/profileapi/UpdatePushReadStatus")]
        public object UpdatePushReadStatus(int push_id)
        {
            // Builds its own PushQueueService for each call with the Devart.Data.PostgreSql
            // provider name, not the Npgsql used by the fields above. The reply is true whenever
            // the update returns without throwing, and exceptions here are not caught.
            new PushQueueService(System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Devart.Data.PostgreSql", System.Configuration.ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Devart.Data.PostgreSql").UpdatePushQueueStatus(push_id);
            return true;
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpPost]
        [Route("api/v{version:apiVersion}/profileapi/Forgotpassword")]
        public object Forgotpassword(UserProfile data)
        {

            try
            {
                // A null username makes Trim throw, and the catch turns that into the generic
                // problem message.
                if (string.IsNullOrEmpty(data.username.Trim()))
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = "Please enter Username" });
                }
                else
                    data.username=data.username.Trim();
                // A null result means no matching user, and control falls through to the not-found
                // reply at the end.
                if (UsServ.Forgotpassword(data.username) != null)
                {
                    // The link ends with the trimmed username encoded as UTF-8 Base64. For
                    // example, "ann" becomes "YW5u", so the link is the forgorpasswordURI value
                    // followed by /YW5u.
                    string basetocode = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(data.username));
                    bool status = true;
                    string weburi = string.Empty;
                    string link = string.Empty;
                    // Whatever the setting parses to, both branches assign the same
                    // forgorpasswordURI value as the link base.
                    bool.TryParse(ConfigurationManager.AppSettings["forgorpasswordURI"], out status);
                    if (!status)
                    {
                        weburi = ConfigurationManager.AppSettings["forgorpasswordURI"];
                    }
                    else
                    {
                        weburi = ConfigurationManager.AppSettings["forgorpasswordURI"];
                    }

                    link = weburi + "/" + basetocode;
                    // Sends the reset link by mail, addressed by username.
                    SELMELIN.Data.Messaging.OldMessenger.ForgetPasswordLinkMails(data.username, 1, link);

                    // Success also uses HTTP 400, so clients tell outcomes apart by the status
                    // field in the body: 1 here and 0 for every failure.
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 1, message = "Email has been sent. Please check your inbox." });
                }
            }
            catch (Exception ex)
            {
                var exceptionMsg = ex.Message;
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = "There was some problem. Please try again later" });
            }

            return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = "User not found" });

        }


        [JWTAuthenticationFilter]
        [HttpGet]
        [Route("api/v{version:apiVersion}/profileapi/getTimezones")]
        public object getTimezones()
        {

            try
            {
                JWTAuthenticationIdentity user = System.Threading.Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;

                if (user.IsAuthenticated)
                {

                    // Returns the time zone list with no user or company scoping; authentication
                    // only controls access.
                    return new listManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).TimeZoneList();
                }
                else
                {
                    //The request does not have any authenticated.
                    return Request.CreateResponse(HttpStatusCode.BadRequest);
                }
            }
            catch (Exception e)
            {
                var exceptionMsg = e.Message;
                return Request.CreateResponse(HttpStatusCode.InternalServerError);
            }
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [JWTAuthenticationFilter]
        [HttpGet]
        [Route("api/v{version:apiVersion}/profileapi/GetUserAddressList")]
        public object UseraddressList()
        {
            try
            {
                JWTAuthenticationIdentity user = System.Threading.Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                var companies = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(user.UserId);
                // Lists addresses for the first company link, using that link's person_id rather
                // than the token's UserId.
                return UserAddress.UserAddressList(companies[0].company_id, companies[0].person_id);
            }
            catch (Exception e)
            {
                var exceptionMsg = e.Message;
                return Request.CreateResponse(HttpStatusCode.InternalServerError);
            }
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [JWTAuthenticationFilter]
        [HttpGet]
        [Route("api/v{version:apiVersion}/profileapi/DeleteUserAddress")]
        public object DeleteUser(int id)
        {
            try
            {
                JWTAuthenticationIdentity user = System.Threading.Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                var companies = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(user.UserId);
                // Passes the token's UserId along with the address id. The company lookup above
                // still runs first, so a user with no company gets 500 before any delete is tried.
                return UserAddress.DeleteAddress(id, user.UserId);
            }
            catch (Exception e)
            {
                var exceptionMsg = e.Message;
                return Request.CreateResponse(HttpStatusCode.InternalServerError);
            }
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [JWTAuthenticationFilter]
        [HttpPost]
        [Route("api/v{version:apiVersion}/profileapi/UpdateAddress")]
        public object UpdateUseraddress(Useraddress_DTO datas)
        {
            try
            {
                JWTAuthenticationIdentity user = System.Threading.Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                var companies = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(user.UserId);
                // Passes the DTO with the token's UserId. As in DeleteUser, the company lookup
                // before it must succeed first.
                return UserAddress.UpdateAddress(datas, user.UserId);
            }
            catch (Exception e)
            {
                var exceptionMsg = e.Message;
                return Request.CreateResponse(HttpStatusCode.InternalServerError);
            }
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [JWTAuthenticationFilter]
        [HttpPost]
        [Route("api/v{version:apiVersion}/profileapi/InsertAddress")]
        public object Upsertaddress(Useraddress_Detail datas)
        {
            try
            {
                JWTAuthenticationIdentity user = System.Threading.Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                var companies = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(user.UserId);
                // person_id is overwritten with the token's UserId, so any person_id sent in the
                // body is replaced and the address is tied to the caller.
                datas.person_id = user.UserId;
                // The upsert is scoped to the first company's id.
                return UserAddress.UpsertAddress(datas,user.UserId,companies[0].company_id);
            }
            catch (Exception e)
            {
                var exceptionMsg = e.Message;
                return Request.CreateResponse(HttpStatusCode.InternalServerError);
            }
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [JWTAuthenticationFilter]
        [HttpGet]
        [Route("api/v{version:apiVersion}/profileapi/SetDefaultAddress")]
        public object SetDefaultAddress(int id)
        {
            try
            {
                JWTAuthenticationIdentity user = System.Threading.Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                var companies = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(user.UserId);
                // Marks the given address as default for the token's UserId and returns the
                // service result unchanged.
                return UserAddress.SetdefaultAddress(id, user.UserId);
            }
            catch (Exception e)
            {
                var exceptionMsg = e.Message;
                return Request.CreateResponse(HttpStatusCode.InternalServerError);
            }
        }

    }
}
