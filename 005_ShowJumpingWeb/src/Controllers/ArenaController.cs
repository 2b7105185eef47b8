/*
 * Serves three pages for one arena of one user: public, judges and onsite. Each page adds its own
 * segment to the shared user-and-arena route. Every action copies the two route values into
 * ViewBag and returns the view named after the action, so the views read their identifiers from
 * there.
 */
using Microsoft.AspNetCore.Mvc;
using ShowJumping.Web.Models;
using ShowJumping.Web.Services;
using ShowJumping.Web.Resources;

namespace ShowJumping.Web.Controllers
{
    /// <summary>
    /// Route values bind by name to the action parameters: /users/u1/arenas/7/judges calls Judges
    /// with username "u1" and arenaId "7".
    /// </summary>
    [Route("/users/{username}/arenas/{arenaId}")]
    public class ArenaController : Controller
    {
        private readonly Localization _localizer;

        public ArenaController(Localization localizer)
        {
            _localizer = localizer;
        }

        [HttpGet]
        [Route("public")]
        public IActionResult Public(string username, string arenaId)
        {
            ViewBag.Username = username;
            ViewBag.ArenaId = arenaId;

            return View();
        }

        [HttpGet]
        [Route("judges")]
        public IActionResult Judges(string username, string arenaId)
        {
            ViewBag.Username = username;
            ViewBag.ArenaId = arenaId;

            return View();
        }

        [HttpGet]
        [Route("onsite")]
        public IActionResult Onsite(string username, string arenaId)
        {
            ViewBag.Username = username;
            ViewBag.ArenaId = arenaId;

            return View();
        }
    }
}
