// Stand-in for Swashbuckle.Core (namespace Swashbuckle.Application), which the registry does not serve:
// EnableSwagger serves /swagger/docs/{apiVersion}, a Swagger 2.0 document built from the ApiExplorer
// (actions marked IgnoreApi are left out by the ApiExplorer itself) with summaries from the XML
// documentation file; EnableSwaggerUi serves /swagger/ui/index, a plain page that lists and links it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace Swashbuckle.Application
{
    public class SwaggerDocsConfig
    {
        internal string Version = "v1";
        internal string Title = "";
        internal readonly List<string> XmlCommentPaths = new List<string>();

        public void SingleApiVersion(string version, string title)
        {
            Version = version;
            Title = title;
        }

        public void IncludeXmlComments(string filePath)
        {
            XmlCommentPaths.Add(filePath);
        }
    }

    public class SwaggerUiConfig
    {
    }

    public class SwaggerEnabledConfiguration
    {
        private readonly HttpConfiguration config;
        private readonly SwaggerDocsConfig docs;

        internal SwaggerEnabledConfiguration(HttpConfiguration config, SwaggerDocsConfig docs)
        {
            this.config = config;
            this.docs = docs;
        }

        public void EnableSwaggerUi(Action<SwaggerUiConfig> configure)
        {
            configure(new SwaggerUiConfig());
            // Every path under swagger/ui gives this same page in this stub, whereas Swashbuckle
            // serves the embedded swagger-ui assets by their asset path.
            config.Routes.MapHttpRoute("swagger_ui", "swagger/ui/{*assetPath}", null, null,
                new SwaggerHandler(request => new StringContent(
                    "<!DOCTYPE html><html><head><title>" + WebUtility.HtmlEncode(docs.Title) + "</title></head><body><h1>" +
                    WebUtility.HtmlEncode(docs.Title) + "</h1><p><a href=\"../docs/" + docs.Version + "\">swagger/docs/" + docs.Version + "</a></p><ul>" +
                    string.Concat(SwaggerDocument.Operations(config).Select(d => "<li>" + d.HttpMethod.Method + " /" + WebUtility.HtmlEncode(d.RelativePath) + "</li>")) +
                    "</ul></body></html>", Encoding.UTF8, "text/html")));
        }
    }

    public static class HttpConfigurationExtensions
    {
        public static SwaggerEnabledConfiguration EnableSwagger(this HttpConfiguration config, Action<SwaggerDocsConfig> configure)
        {
            var docs = new SwaggerDocsConfig();
            configure(docs);
            config.Routes.MapHttpRoute("swagger_docs", "swagger/docs/{apiVersion}", null, null,
                new SwaggerHandler(request => new StringContent(SwaggerDocument.Build(config, docs, request), Encoding.UTF8, "application/json")));
            return new SwaggerEnabledConfiguration(config, docs);
        }
    }

    internal class SwaggerHandler : HttpMessageHandler
    {
        private readonly Func<HttpRequestMessage, HttpContent> content;

        public SwaggerHandler(Func<HttpRequestMessage, HttpContent> content) { this.content = content; }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = content(request) });
        }
    }

    internal static class SwaggerDocument
    {
        public static IEnumerable<ApiDescription> Operations(HttpConfiguration config)
        {
            return config.Services.GetApiExplorer().ApiDescriptions.OrderBy(d => d.RelativePath);
        }

        public static string Build(HttpConfiguration config, SwaggerDocsConfig docs, HttpRequestMessage request)
        {
            var summaries = new Dictionary<string, string>();
            foreach (var file in docs.XmlCommentPaths.Select(p => p.Replace('\\', Path.DirectorySeparatorChar)).Where(File.Exists))
                foreach (var member in XDocument.Load(file).Descendants("member"))
                {
                    var name = (string)member.Attribute("name");
                    var summary = member.Element("summary");
                    // Parameter lists are cut from member names here, so overloads share one
                    // summary; Swashbuckle matches the full signature.
                    if (name != null && summary != null) summaries[name.Split('(')[0]] = summary.Value.Trim();
                }

            var paths = new SortedDictionary<string, Dictionary<string, object>>();
            foreach (var api in Operations(config))
            {
                var path = "/" + api.RelativePath.Split('?')[0];
                if (!paths.ContainsKey(path)) paths[path] = new Dictionary<string, object>();
                var action = api.ActionDescriptor;
                string summary;
                summaries.TryGetValue("M:" + action.ControllerDescriptor.ControllerType.FullName + "." + action.ActionName, out summary);
                paths[path][api.HttpMethod.Method.ToLowerInvariant()] = new
                {
                    tags = new[] { action.ControllerDescriptor.ControllerName },
                    operationId = action.ControllerDescriptor.ControllerName + "_" + action.ActionName,
                    summary = summary ?? api.Documentation,
                    parameters = api.ParameterDescriptions.Select(p => new
                    {
                        name = p.Name,
                        @in = p.Source == ApiParameterSource.FromBody ? "body" : path.Contains("{" + p.Name + "}") ? "path" : "query",
                        required = p.Source == ApiParameterSource.FromBody || path.Contains("{" + p.Name + "}") || !p.ParameterDescriptor.IsOptional,
                        type = p.Source == ApiParameterSource.FromBody ? null : "string",
                        schema = p.Source == ApiParameterSource.FromBody ? new { type = "object" } : null
                    }),
                    responses = new Dictionary<string, object> { { "200", new { description = "OK" } } }
                };
            }

            return JsonConvert.SerializeObject(new
            {
                swagger = "2.0",
                info = new { version = docs.Version, title = docs.Title },
                host = request.RequestUri.Authority,
                basePath = "/",
                schemes = new[] { request.RequestUri.Scheme },
                paths
            }, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }
    }
}
