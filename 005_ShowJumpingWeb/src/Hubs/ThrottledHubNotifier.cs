using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using ShowJumping.Web.Controllers;
using ShowJumping.Web.Services;

namespace ShowJumping.Web.Hubs
{
    /// <summary>
    /// Pushes an arena's class or current riders to the pages of that arena, at most once per
    /// interval and kind: changes arriving while a push is due are sent with it (the push reads the
    /// newest stored data when it goes out).
    /// </summary>
    public class ThrottledHubNotifier
    {
        public const string ClassChanged = "ClassChanged";
        public const string CurrentRidersChanged = "CurrentRidersChanged";
        private static readonly TimeSpan Interval = TimeSpan.FromMilliseconds(250);

        private readonly IHubContext<CompetitionHub> _hubContext;
        private readonly ArenaStorageService _arenaStorageService;
        private readonly ILogger<ThrottledHubNotifier> _logger;
        private readonly ConcurrentDictionary<string, bool> _due = new ConcurrentDictionary<string, bool>();

        public ThrottledHubNotifier(IHubContext<CompetitionHub> hubContext, ArenaStorageService arenaStorageService,
            ILogger<ThrottledHubNotifier> logger)
        {
            _hubContext = hubContext;
            _arenaStorageService = arenaStorageService;
            _logger = logger;
        }

        public void NotifyClassChanged(string username, string arenaId)
        {
            Notify(username, arenaId, ClassChanged);
        }

        public void NotifyCurrentRidersChanged(string username, string arenaId)
        {
            Notify(username, arenaId, CurrentRidersChanged);
        }

        private void Notify(string username, string arenaId, string method)
        {
            var group = CompetitionHub.GroupName(username, arenaId);
            if (!_due.TryAdd(group + "|" + method, true))
            {
                return;
            }

            _ = Task.Run(async () =>
            {
                await Task.Delay(Interval);
                _due.TryRemove(group + "|" + method, out _);
                try
                {
                    var klasse = _arenaStorageService.GetClass(username, arenaId, false);
                    object payload = method == ClassChanged
                        ? LiveResultsController.ForReaders(klasse)
                        : LegacyRunningTime.WithFormattedTime(klasse?.CurrentRiders);
                    await _hubContext.Clients.Group(group).SendAsync(method, payload);
                }
                catch (Exception exception)
                {
                    _logger.LogError(exception, "Push of {Method} to {Group} failed", method, group);
                }
            });
        }
    }
}
