/*
 * Runs as a hosted background loop: it logs once at start, then on each pass opens and disposes a
 * dependency-injection scope and waits 24 hours, until the host asks it to stop.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ShowJumping.Web.Services
{
    public class PeriodicBackgroundService : BackgroundService, IDisposable
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly ILogger<PeriodicBackgroundService> _logger;

        public PeriodicBackgroundService(IServiceProvider serviceProvider, ILogger<PeriodicBackgroundService> logger)
        {
            _serviceProvider = serviceProvider;
            _logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            _logger.LogInformation("PeriodicBackgroundService is running.");
            await DoWorkAsync(stoppingToken);
        }

        private async Task DoWorkAsync(CancellationToken stoppingToken)
        {
            // The token also goes to Task.Delay, so shutdown cancels the 24-hour wait at once
            // instead of waiting for it to run out; the resulting cancellation ends ExecuteAsync.
            while (!stoppingToken.IsCancellationRequested)
            {
                using (var scope = _serviceProvider.CreateScope())
                {
                }

                // Wait for some time before running task again

                await Task.Delay(TimeSpan.FromHours(24), stoppingToken);
            }
        }
    }
}
