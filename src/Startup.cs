/*
 * OWIN entry point. It builds its own HttpConfiguration, loads log4net settings from the config
 * file, adds a request-logging message handler, and registers the per-context database and
 * identity managers before Swagger, routes and Web API are attached.
 */
using System.Web;
using System.Web.Http;
using System.Configuration;

using Microsoft.Owin;
using Owin;

using SELMELIN.Data;
using SELMELIN.Data.Entity;
using Swashbuckle.Application;
using log4net.Config;

[assembly: OwinStartup(typeof(SELMELIN.Api.Startup))]
namespace SELMELIN.Api
{
    public class Startup
    {
        public void Configuration(IAppBuilder appBuilder)
        {
            HttpConfiguration config = new HttpConfiguration();
            XmlConfigurator.Configure();
            config.MessageHandlers.Add(new RequestCustomLogger());
            // These per-context registrations have to come before UseWebApi, because controllers
            // read the ApplicationDbContext through GetOwinContext during the request.
            appBuilder.CreatePerOwinContext(ApplicationDbContext.Create);
            appBuilder.CreatePerOwinContext<ApplicationUserManager>(ApplicationUserManager.Create);
            appBuilder.CreatePerOwinContext<ApplicationSignInManager>(ApplicationSignInManager.Create);
            SwaggerConfig.Register(config);
            WebApiConfig.Register(config);
            // Mounting Web API last lets it run after the per-context middleware has set up the
            // request.
            appBuilder.UseWebApi(config);
        }
    }
}
