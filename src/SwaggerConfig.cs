/*
 * Enables Swagger document generation and its UI on the given configuration, describing a single
 * version "v1" and pulling descriptions from the XML documentation file.
 */
using System;
using System.Configuration;
using System.Web.Http;
using System.Web.Http.Filters;
using Swashbuckle.Application;

namespace SELMELIN.Api
{
    public class SwaggerConfig
    {
        public static void Register(HttpConfiguration config)
        {
            var thisAssembly = typeof(SwaggerConfig).Assembly;

            config
                .EnableSwagger(c =>
                {
                    c.SingleApiVersion("v1", "SELMELIN.Api");
                    c.IncludeXmlComments(GetXmlCommentsPath());
                })
                .EnableSwaggerUi(c =>
                {
                });
        }

        /// <summary>
        /// The path is built by appending bin\SELMELIN.Api.XML to the app domain's base directory,
        /// so that file must be present there.
        /// </summary>
        protected static string GetXmlCommentsPath()
        {
            return string.Format(@"{0}\bin\SELMELIN.Api.XML", AppDomain.CurrentDomain.BaseDirectory);
        }
    }
}
