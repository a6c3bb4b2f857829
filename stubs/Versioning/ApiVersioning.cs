// Stand-in for Microsoft.AspNet.WebApi.Versioning (namespace Microsoft.Web.Http), which the registry
// does not serve: the [ApiVersion] attribute, the "apiVersion" inline route constraint, and a direct
// route provider that binds each attribute route to the versions of its controller (none = 1.0).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Routing;

namespace Microsoft.Web.Http
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ApiVersionAttribute : Attribute
    {
        public ApiVersionAttribute(string version) { Version = ApiVersion.Parse(version); }
        public ApiVersion Version { get; private set; }
    }

    public sealed class ApiVersion : IEquatable<ApiVersion>
    {
        public ApiVersion(int major, int minor) { Major = major; Minor = minor; }
        public int Major { get; private set; }
        public int Minor { get; private set; }

        public static bool TryParse(string text, out ApiVersion version)
        {
            version = null;
            var parts = (text ?? "").Split('.');
            int major, minor = 0;
            // This stub accepts only major or major.minor integers, while the library's ApiVersion
            // also parses group dates and status suffixes such as 1.0-beta.
            if (parts.Length > 2 || !int.TryParse(parts[0], out major) || (parts.Length == 2 && !int.TryParse(parts[1], out minor)))
                return false;
            version = new ApiVersion(major, minor);
            return true;
        }

        public static ApiVersion Parse(string text)
        {
            ApiVersion version;
            if (!TryParse(text, out version)) throw new FormatException("Invalid API version: " + text);
            return version;
        }

        public bool Equals(ApiVersion other) { return other != null && other.Major == Major && other.Minor == Minor; }
        public override bool Equals(object obj) { return Equals(obj as ApiVersion); }
        public override int GetHashCode() { return Major * 397 ^ Minor; }
        public override string ToString() { return Major + "." + Minor; }
    }
}

namespace Microsoft.Web.Http.Routing
{
    /// <summary>Matches a route value that is an API version, and one of the given versions when any are given.</summary>
    public class ApiVersionRouteConstraint : IHttpRouteConstraint
    {
        private readonly ApiVersion[] versions;

        public ApiVersionRouteConstraint() : this(new ApiVersion[0]) { }
        public ApiVersionRouteConstraint(ApiVersion[] versions) { this.versions = versions; }

        public bool Match(HttpRequestMessage request, IHttpRoute route, string parameterName, IDictionary<string, object> values, HttpRouteDirection routeDirection)
        {
            object value;
            ApiVersion version;
            if (!values.TryGetValue(parameterName, out value) || !ApiVersion.TryParse(Convert.ToString(value), out version))
                return false;
            return versions.Length == 0 || versions.Contains(version);
        }
    }

    public class VersionedDirectRouteProvider : DefaultDirectRouteProvider
    {
        protected override IReadOnlyList<RouteEntry> GetActionDirectRoutes(HttpActionDescriptor actionDescriptor, IReadOnlyList<IDirectRouteFactory> factories, IInlineConstraintResolver constraintResolver)
        {
            return Bind(base.GetActionDirectRoutes(actionDescriptor, factories, constraintResolver), actionDescriptor.ControllerDescriptor);
        }

        protected override IReadOnlyList<RouteEntry> GetControllerDirectRoutes(HttpControllerDescriptor controllerDescriptor, IReadOnlyList<HttpActionDescriptor> actionDescriptors, IReadOnlyList<IDirectRouteFactory> factories, IInlineConstraintResolver constraintResolver)
        {
            return Bind(base.GetControllerDirectRoutes(controllerDescriptor, actionDescriptors, factories, constraintResolver), controllerDescriptor);
        }

        private static IReadOnlyList<RouteEntry> Bind(IReadOnlyList<RouteEntry> entries, HttpControllerDescriptor controller)
        {
            var versions = controller.GetCustomAttributes<ApiVersionAttribute>().Select(a => a.Version).ToArray();
            if (versions.Length == 0) versions = new[] { new ApiVersion(1, 0) };
            foreach (var entry in entries)
                foreach (var key in entry.Route.Constraints.Where(c => c.Value is ApiVersionRouteConstraint).Select(c => c.Key).ToList())
                    entry.Route.Constraints[key] = new ApiVersionRouteConstraint(versions);
            return entries;
        }
    }
}
