/*
 * Base startup class that sets up controllers with Newtonsoft JSON, URL-segment API versioning and
 * the fixed-window rate limiter. ConfigureServices registers the in-memory cache the rate limiter
 * reads and the global HttpResponseExceptionFilter. Configure places the rate limiter between
 * routing and endpoint execution. Subclasses can override either method and build on
 * ApiVersioningBuilder, ApiName and ApiRouteTemplate.
 */
using Asp.Versioning;
using Atom.Mvp.WebApi.RateLimits;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc.Formatters;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;

namespace Atom.Mvp.WebApi
{
    public class WebApiStartupBase
    {
        public WebApiStartupBase(string apiName, string apiRouteTemplate)
        {
            _apiName = !string.IsNullOrEmpty(apiName) ? apiName : "DefaultApi";
            // Null or empty arguments fall back to DefaultApi and the
            // tracksideapi/{controller}/{action}/{id?} route.
            _apiRouteTemplate = !string.IsNullOrEmpty(apiRouteTemplate) ? apiRouteTemplate : "tracksideapi/{controller}/{action}/{id?}";
        }

        /// <summary>
        /// This is null until ConfigureServices has run.
        /// </summary>
        protected IApiVersioningBuilder ApiVersioningBuilder { get; private set; }

        protected string ApiName => _apiName;
        protected string ApiRouteTemplate => _apiRouteTemplate;

        private string _apiName;
        private string _apiRouteTemplate;

        public virtual void ConfigureServices(IServiceCollection services)
        {
            // Store of the RateLimitsFixedWindow counters.
            services.AddDistributedMemoryCache();
            // Enums are written as names, and property names keep their declared casing instead of
            // camelCase.
            services.Configure<Microsoft.AspNetCore.Mvc.MvcNewtonsoftJsonOptions>(o =>
            {
                o.SerializerSettings.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter());
                o.UseMemberCasing();
            });

            services.AddControllers(options =>
            {
                options.EnableEndpointRouting = false;
                options.Filters.Add<HttpResponseExceptionFilter>();
                // With the string and no-content formatters removed, string and null results are
                // written by the JSON formatter rather than as plain text or 204.
                options.InputFormatters.RemoveType<XmlSerializerInputFormatter>();
                options.OutputFormatters.RemoveType<XmlSerializerOutputFormatter>();
                options.OutputFormatters.RemoveType<StringOutputFormatter>();
                options.OutputFormatters.RemoveType<HttpNoContentOutputFormatter>();
            })
            .ConfigureApiBehaviorOptions(options =>
            {
                // Error status codes are not replaced by ProblemDetails bodies, and an invalid
                // model state does not produce the automatic 400, which leaves that to
                // ValidateParametersAttribute or the action.
                options.SuppressMapClientErrors = true;
                options.SuppressModelStateInvalidFilter = true;
            })
            .AddNewtonsoftJson();

            ApiVersioningBuilder = services.AddApiVersioning(config =>
            {
                // Requests without a version are served as 1.0, and responses report the supported
                // versions in headers.
                config.DefaultApiVersion = new ApiVersion(majorVersion: 1, minorVersion: 0);
                config.AssumeDefaultVersionWhenUnspecified = true;
                config.ReportApiVersions = true;
                //必须至少选择一个版本读取器
                config.ApiVersionReader = ApiVersionReader.Combine(new UrlSegmentApiVersionReader());
            });
        }

        public virtual void Configure(IApplicationBuilder app, IHostEnvironment env)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            app.UseRouting();
            // This must stay after UseRouting, because the middleware reads the matched endpoint's
            // metadata; without it, every request would pass unchecked.
            app.UseRateLimitsFixedWindow();

            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
                // In addition to attribute routes, this adds the conventional route named ApiName.
                endpoints.MapControllerRoute(
                    name: _apiName,
                    pattern: _apiRouteTemplate);
            });
        }
    }
}
