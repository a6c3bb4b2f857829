/*
 * Registers the Web API configuration on the global HttpConfiguration when the ASP.NET application
 * starts.
 */
using System.Web;
using System.Web.Http;
using SELMELIN.Api;

namespace SELMELIN.Api
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}
