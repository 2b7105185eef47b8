/*
 * Lists users and one user's arenas by joining two sources: names and arenas from the arena
 * storage service, and account records from table storage. A user with a table record gets its
 * display name and license state; a user without one is marked as a demo. AutoMapper then copies
 * the merged models into view models that also carry whether the request counts as local.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using ShowJumping.Web.Models;
using ShowJumping.Web.Services;
using AutoMapper;
using ShowJumping.Web.Resources;

namespace ShowJumping.Web.Controllers
{
    [Route("/users")]
    public class UsersController : Controller
    {
        private readonly IMapper _mapper;
        private readonly TableStorageService _tableStorage;
        private readonly ArenaStorageService _arenaStorageService;
        private readonly Localization _localizer;

        public UsersController(IMapper mapper, TableStorageService tableStorage, ArenaStorageService arenaStorageService, Localization localizer)
        {
            _mapper = mapper;
            _tableStorage = tableStorage;
            _arenaStorageService = arenaStorageService;
            _localizer = localizer;
        }

        [HttpGet]
        public async Task<IActionResult> Index()
        {
            var users = _arenaStorageService.GetUsers();

            // The whole table is read in a single call, so each user in the loop below is matched
            // in memory rather than by a separate lookup.
            var userListFromTable = await _tableStorage.GetAllUserAsync(HttpContext);

            foreach (var user in users)
            {
                // Matching compares Username with ordinal, case-sensitive string equality; if the
                // table holds duplicate names, the first record wins.
                var userFromTable = userListFromTable.FirstOrDefault(r => r.Username == user.Username);

                if (userFromTable != null)
                {
                    user.DisplayName = userFromTable.DisplayName;
                    user.IsDemo = false;
                    // The expiry flag is the negation of IsValid, so a user can have a table
                    // record and still be flagged as expired.
                    user.IsLicenseExpired = !userFromTable.IsValid();
                }
                else
                {
                    user.IsDemo = true;
                }
            }

            var viewModel = new UsersViewModel()
            {
                IsLocal = _tableStorage.IsLocal(HttpContext),
            };
            // Maps onto the view model's existing Users collection instead of assigning a new one.
            _mapper.Map(users, viewModel.Users);

            return View(viewModel);
        }

        [HttpGet]
        [Route("{username}")]
        public async Task<IActionResult> Details(string username)
        {
            var arenas = _arenaStorageService.GetArenas(username);

            var viewModel = new UserViewModel()
            {
                Username = username,
                IsLocal = _tableStorage.IsLocal(HttpContext),
            };

            // A null result means there is no table record for this name, and the branch below
            // then marks the user as a demo.
            var user = await _tableStorage.GetUserAsync(HttpContext, username);

            if (user != null)
            {
                viewModel.DisplayName = user.DisplayName;
                viewModel.IsDemo = false;
                viewModel.IsLicenseExpired = !user.IsValid();
            }
            else
            {
                viewModel.IsDemo = true;
            }

            _mapper.Map(arenas, viewModel.Arenas);

            return View(viewModel);
        }

        [HttpGet]
        [Route("generatepassword")]
        public IActionResult GeneratePassword()
        {
            var password = _tableStorage.GetRandomPassword();
            // ObjectResult leaves it to content negotiation to format the password string in the
            // response.
            return new ObjectResult(password);
        }
    }
}
