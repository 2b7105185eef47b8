using Microsoft.AspNetCore.Mvc;
using ShowJumping.Web.Exchange;
using ShowJumping.Web.Hubs;
using ShowJumping.Web.Services;

namespace ShowJumping.Web.Controllers
{
    /// <summary>
    /// A client posts a class and its current riders here as JSON (arena id and password travel in
    /// the body); the arena pages and other readers get them back with their version in X-Version.
    /// </summary>
    [ApiController]
    [Route("/api/users/{username}")]
    public class LiveResultsController : ControllerBase
    {
        private readonly ArenaStorageService _arenaStorageService;
        private readonly ThrottledHubNotifier _notifier;

        public LiveResultsController(ArenaStorageService arenaStorageService, ThrottledHubNotifier notifier)
        {
            _arenaStorageService = arenaStorageService;
            _notifier = notifier;
        }

        [HttpPost("class")]
        public IActionResult PostClass(string username, Class klasse)
        {
            _arenaStorageService.OnClassReceived(username, klasse.Password, klasse.ArenaId, klasse);
            _notifier.NotifyClassChanged(username, klasse.ArenaId);
            if (klasse.CurrentRiders != null)
            {
                _notifier.NotifyCurrentRidersChanged(username, klasse.ArenaId);
            }

            return Ok();
        }

        [HttpPost("currentriders")]
        public IActionResult PostCurrentRiders(string username, CurrentRiders currentRiders)
        {
            if (_arenaStorageService.OnRidersReceived(username, currentRiders.Password, currentRiders.ArenaId, currentRiders.Riders))
            {
                _notifier.NotifyCurrentRidersChanged(username, currentRiders.ArenaId);
            }

            return Ok();
        }

        [HttpGet("arenas/{arenaId}/class")]
        public IActionResult GetClass(string username, string arenaId)
        {
            Response.Headers["X-Version"] = _arenaStorageService.GetClassVersion(username, arenaId);
            return Ok(ForReaders(_arenaStorageService.GetClass(username, arenaId, false)));
        }

        [HttpGet("arenas/{arenaId}/currentriders")]
        public IActionResult GetCurrentRiders(string username, string arenaId)
        {
            Response.Headers["X-Version"] = _arenaStorageService.GetCurrentRidersVersion(username, arenaId);
            var klasse = _arenaStorageService.GetClass(username, arenaId, false);
            return Ok(LegacyRunningTime.WithFormattedTime(klasse?.CurrentRiders));
        }

        /// <summary>
        /// The class as readers get it: without the password the timing program sent with it.
        /// </summary>
        internal static Class ForReaders(Class klasse)
        {
            var copy = klasse?.Clone();
            if (copy != null)
            {
                copy.Password = null;
            }

            return copy;
        }

        [HttpGet("arenas/{arenaId}/ping")]
        public Ping GetPing(string username, string arenaId)
        {
            return _arenaStorageService.GetPing(username, arenaId);
        }
    }
}
