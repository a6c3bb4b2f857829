// Stand-in for the OWIN packages the code uses (Owin, Microsoft.Owin, Microsoft.Owin.Host.SystemWeb,
// Microsoft.AspNet.WebApi.Owin, Microsoft.AspNet.Identity.Owin), which the registry does not serve:
// a small OWIN-on-System.Web bridge. OwinHttpModule (registered in Web.config) runs the
// [assembly: OwinStartup] class once; CreatePerOwinContext keeps factories that each request's
// IOwinContext calls once (disposing what they made at the end of the request); UseWebApi serves the
// requests that the given HttpConfiguration's routes match.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Web.Http;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Microsoft.Owin.Host.SystemWeb;

namespace Owin
{
    public interface IAppBuilder
    {
        IDictionary<string, object> Properties { get; }
    }

    public static class AppBuilderExtensions
    {
        public static IAppBuilder CreatePerOwinContext<T>(this IAppBuilder app, Func<T> createCallback) where T : class, IDisposable
        {
            return app.CreatePerOwinContext<T>((options, context) => createCallback());
        }

        public static IAppBuilder CreatePerOwinContext<T>(this IAppBuilder app, Func<IdentityFactoryOptions<T>, IOwinContext, T> createCallback) where T : class, IDisposable
        {
            var options = new IdentityFactoryOptions<T>();
            // Microsoft.AspNet.Identity.Owin adds middleware that creates the object at the start
            // of every request. This stub only stores a factory keyed by T, builds the object on
            // the first Get, and lets a later registration for the same type replace the earlier
            // one.
            OwinBridge.Factories[typeof(T)] = context => createCallback(options, context);
            return app;
        }
    }

    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi(this IAppBuilder app, HttpConfiguration configuration)
        {
            OwinBridge.UseWebApi(configuration);
            return app;
        }
    }
}

namespace Microsoft.Owin
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class OwinStartupAttribute : Attribute
    {
        public OwinStartupAttribute(Type startupType) { StartupType = startupType; }
        public Type StartupType { get; private set; }
    }

    public interface IOwinContext
    {
        T Get<T>(string key);
        IOwinContext Set<T>(string key, T value);
    }

    public class OwinContext : IOwinContext, IDisposable
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public T Get<T>(string key)
        {
            object value;
            if (!values.TryGetValue(key, out value))
            {
                Func<IOwinContext, object> factory;
                if (!OwinBridge.Factories.TryGetValue(typeof(T), out factory))
                    return default(T);
                // Microsoft.Owin's Get only reads the environment dictionary and gives default(T)
                // for a missing key. This stub instead builds the value with the factory
                // registered for T and caches it under that key.
                value = factory(this);
                values[key] = value;
            }
            return (T)value;
        }

        public IOwinContext Set<T>(string key, T value)
        {
            values[key] = value;
            return this;
        }

        public void Dispose()
        {
            foreach (var disposable in values.Values.OfType<IDisposable>())
                disposable.Dispose();
            values.Clear();
        }
    }
}

namespace Microsoft.AspNet.Identity.Owin
{
    /// <summary>
    /// This stub's class is empty. The Identity class also carries Provider and
    /// DataProtectionProvider, so factories that read them will not compile against this one.
    /// </summary>
    public class IdentityFactoryOptions<T> where T : IDisposable
    {
    }

    public static class OwinContextExtensions
    {
        public static T Get<T>(this IOwinContext context)
        {
            return context.Get<T>(typeof(T).FullName);
        }
    }
}

namespace System.Web
{
    public static class HttpContextExtensions
    {
        public static IOwinContext GetOwinContext(this HttpContext context)
        {
            // Microsoft.Owin.Host.SystemWeb throws when the request has no OWIN environment. This
            // stub instead creates a context on the first call and keeps it in Items.
            var owin = context.Items[OwinBridge.ContextKey] as IOwinContext;
            if (owin == null)
            {
                owin = new OwinContext();
                context.Items[OwinBridge.ContextKey] = owin;
            }
            return owin;
        }
    }
}

namespace Microsoft.Owin.Host.SystemWeb
{
    internal class AppBuilder : global::Owin.IAppBuilder
    {
        private readonly IDictionary<string, object> properties = new Dictionary<string, object>();
        public IDictionary<string, object> Properties { get { return properties; } }
    }

    public static class OwinBridge
    {
        internal const string ContextKey = "owin.Context";
        internal static readonly Dictionary<Type, Func<IOwinContext, object>> Factories = new Dictionary<Type, Func<IOwinContext, object>>();
        private static readonly object startLock = new object();
        private static bool started;
        private static HttpConfiguration webApiConfig;
        private static HttpMessageInvoker webApiInvoker;

        internal static void UseWebApi(HttpConfiguration configuration)
        {
            webApiConfig = configuration;
            webApiInvoker = new HttpMessageInvoker(new HttpServer(configuration), false);
        }

        internal static void EnsureStarted()
        {
            lock (startLock)
            {
                if (started) return;
                started = true;
                // Only OwinStartup attributes are searched here, and the first one found wins. The
                // Katana host also honours the owin:AppStartup app setting and a class named
                // Startup.
                var startup = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => !a.IsDynamic)
                    .SelectMany(a => a.GetCustomAttributes<OwinStartupAttribute>())
                    .FirstOrDefault();
                if (startup == null) return;
                var instance = Activator.CreateInstance(startup.StartupType);
                startup.StartupType.GetMethod("Configuration").Invoke(instance, new object[] { new AppBuilder() });
                if (webApiConfig != null) webApiConfig.EnsureInitialized();
            }
        }

        internal static bool TryServe(HttpContext context)
        {
            if (webApiConfig == null) return false;
            var probe = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), context.Request.Url);
            var routeData = webApiConfig.Routes.GetRouteData(probe);
            if (routeData == null) return false;
            context.Handler = new WebApiHandler(webApiInvoker, routeData);
            return true;
        }
    }

    public class OwinHttpModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            OwinBridge.EnsureStarted();
            application.PostMapRequestHandler += (sender, e) => OwinBridge.TryServe(((HttpApplication)sender).Context);
            application.EndRequest += (sender, e) =>
            {
                var owin = ((HttpApplication)sender).Context.Items[OwinBridge.ContextKey] as IDisposable;
                if (owin != null) owin.Dispose();
            };
        }

        public void Dispose()
        {
        }
    }

    internal class WebApiHandler : IHttpHandler
    {
        private static readonly HashSet<string> contentHeaders = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Allow", "Content-Disposition", "Content-Encoding", "Content-Language", "Content-Length", "Content-Location",
            "Content-MD5", "Content-Range", "Content-Type", "Expires", "Last-Modified"
        };
        private readonly HttpMessageInvoker invoker;
        private readonly System.Web.Http.Routing.IHttpRouteData routeData;

        public WebApiHandler(HttpMessageInvoker invoker, System.Web.Http.Routing.IHttpRouteData routeData)
        {
            this.invoker = invoker;
            this.routeData = routeData;
        }

        public bool IsReusable { get { return false; } }

        public void ProcessRequest(HttpContext context)
        {
            var request = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), context.Request.Url);
            request.Content = new StreamContent(context.Request.InputStream);
            foreach (string name in context.Request.Headers)
            {
                var value = context.Request.Headers[name];
                if (contentHeaders.Contains(name)) request.Content.Headers.TryAddWithoutValidation(name, value);
                else request.Headers.TryAddWithoutValidation(name, value);
            }
            request.Properties["MS_HttpContext"] = new HttpContextWrapper(context);
            request.SetRouteData(routeData);

            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            HttpResponseMessage response;
            try
            {
                response = invoker.SendAsync(request, CancellationToken.None).GetAwaiter().GetResult();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }

            context.Response.StatusCode = (int)response.StatusCode;
            foreach (var header in response.Headers)
                context.Response.AppendHeader(header.Key, string.Join(", ", header.Value));
            if (response.Content != null)
            {
                var body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                foreach (var header in response.Content.Headers)
                {
                    if (header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
                    if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) context.Response.ContentType = string.Join(", ", header.Value);
                    else context.Response.AppendHeader(header.Key, string.Join(", ", header.Value));
                }
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
        }
    }
}
