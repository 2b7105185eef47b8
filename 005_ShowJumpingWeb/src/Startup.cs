/*
 * Configures the web application: it registers services, SignalR, CORS, localization, telemetry
 * and FusionCache defaults, then builds the request pipeline. Requests pass through error
 * handling, an optional origin-key gate, request localization, static files, routing and CORS,
 * then reach endpoints for MVC controllers, the competition hub and /health. The health endpoint
 * asks TableStorageService whether storage is in use and, if so, probes the Users table through
 * its cached check.
 */
using System;
using System.Linq;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using ShowJumping.Web.Hubs;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using ShowJumping.Web.Services;
using ShowJumping.Web.Resources;
using System.Globalization;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Localization;
using Microsoft.Extensions.Primitives;
using ZiggyCreatures.Caching.Fusion;

namespace ShowJumping.Web
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddSignalR();
            services.AddSingleton<Localization>();
            services.AddAutoMapper(typeof(Startup));
            // Singletons: one instance of each serves every request and hub connection, so any
            // state they hold is shared.
            services.AddSingleton<TableStorageService>();
            services.AddSingleton<ArenaStorageService>();
            services.AddSingleton<ThrottledHubNotifier>();
            services.AddHostedService<PeriodicBackgroundService>();
            services.Configure<LiveResultsOptions>(Configuration.GetSection(LiveResultsOptions.Node));
            services.AddCors(options =>
            {
                options.AddDefaultPolicy(builder =>
                {
                    // Any origin, header and method is allowed; X-Version is exposed so browser
                    // scripts on other origins can read that response header.
                    builder.AllowAnyOrigin()
                        .AllowAnyHeader()
                        .AllowAnyMethod()
                        .WithExposedHeaders(new[] { "X-Version" });
                });
            });

            services.AddControllersWithViews();
            services.AddLocalization(options => { options.ResourcesPath = "Resources"; });
            services.AddApplicationInsightsTelemetry(Configuration["APPINSIGHTS_INSTRUMENTATIONKEY"]);
            services.AddFusionCache()
                .WithOptions(options =>
                {
                    // These defaults apply to every cache call that does not override them;
                    // TableStorageService overrides the duration to ten minutes for users and five
                    // seconds for the health check.
                    options.DefaultEntryOptions = new ZiggyCreatures.Caching.Fusion.FusionCacheEntryOptions()
                    {
                        Duration = TimeSpan.FromSeconds(0.5),
                        IsFailSafeEnabled = true, // This enables the fail-safe behaviour
                        FailSafeMaxDuration = TimeSpan.FromHours(2), // The max duration of a fail-safe entry
                        FailSafeThrottleDuration
                            = TimeSpan.FromSeconds(30), // The duration to use for a fail-safe entry while attempting to recover via the factory
                        FactorySoftTimeout
                            = TimeSpan.FromMilliseconds(500), // The soft timeout for, eventually, returning stale data from the cache (note: there must be *some* stale data in cache...)
                        FactoryHardTimeout
                            = TimeSpan.FromMilliseconds(5_000), // The hard timeout for, eventually, failing after the factory execution
                    };
                });
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, Microsoft.AspNetCore.Hosting.IHostingEnvironment env, IOptions<LiveResultsOptions> liveResultsOptions)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                // Outside Development, unhandled exceptions re-execute the request at /Home/Error.
                app.UseExceptionHandler("/Home/Error");
            }

            // With an empty key the gate below is never added, and every request passes.
            var originKey = liveResultsOptions.Value.OriginKey;
            if (!string.IsNullOrEmpty(originKey))
            {
                var originHeader = liveResultsOptions.Value.OriginHeader;
                // Key and header name are read once here, so new values take effect only after a
                // restart.
                var expected = Encoding.UTF8.GetBytes(originKey);

                app.Use(async (HttpContext context, RequestDelegate next) =>
                {
                    // /health and every POST skip the gate, so writes and health probes never need
                    // the header.
                    if (context.Request.Path.StartsWithSegments("/health") || HttpMethods.IsPost(context.Request.Method))
                    {
                        await next(context);
                        return;
                    }

                    // A missing header becomes an empty string, which never matches the non-empty
                    // key.
                    var provided = Encoding.UTF8.GetBytes(context.Request.Headers[originHeader].FirstOrDefault() ?? "");
                    // FixedTimeEquals takes the same time no matter where the bytes differ; the
                    // length check first rejects keys of another length.
                    if (provided.Length == expected.Length && CryptographicOperations.FixedTimeEquals(provided, expected))
                    {
                        await next(context);
                    }
                    else
                    {
                        // Ends the request with 403 and no body; no-store keeps caches from
                        // storing the rejection.
                        context.Response.StatusCode = (int)HttpStatusCode.Forbidden;
                        context.Response.Headers["Cache-Control"] = "no-store";
                    }
                });
            }

            var supportedCultures = new[]
            {
                new CultureInfo("en"),
                new CultureInfo("de"),
            };

            // Picks en or de from the request and falls back to en for anything else.
            app.UseRequestLocalization(new RequestLocalizationOptions
            {
                DefaultRequestCulture = new RequestCulture("en"),
                SupportedCultures = supportedCultures,
                SupportedUICultures = supportedCultures
            });

            // Static files come after the key gate, so reading them also needs the header.
            app.UseStaticFiles();

            app.UseRouting();
            // CORS sits between routing and endpoints, the order ASP.NET Core needs for the CORS
            // policy to apply to endpoints.
            app.UseCors();

            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllerRoute(
                    name: "default",
                    pattern: "{controller=Home}/{action=Index}/{id?}");
                endpoints.MapHub<CompetitionHub>("/hubs/competition");
                // Answers ok, or 503 with "storage unavailable" when the probe throws; no-store
                // stops proxies from caching an outdated health state. Local runs without
                // WEBSITE_SITE_NAME skip the probe and always answer ok.
                endpoints.MapGet("/health", async context =>
                {
                    context.Response.Headers["Cache-Control"] = "no-store";
                    var tableStorageService = context.RequestServices.GetRequiredService<TableStorageService>();
                    if (tableStorageService.UsesStorage(context))
                    {
                        try
                        {
                            await tableStorageService.CheckStorageAsync();
                        }
                        catch (Exception exception)
                        {
                            context.RequestServices.GetRequiredService<ILogger<Startup>>()
                                .LogError(exception, "Health check: storage not reachable");
                            context.Response.StatusCode = 503;
                            await context.Response.WriteAsync("storage unavailable");
                            return;
                        }
                    }

                    await context.Response.WriteAsync("ok");
                });
            });
        }
    }
}
