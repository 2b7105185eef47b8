/*
 * Sends the site root on to the users list, and renders the About, Contact and Error views. About
 * and Contact each put a fixed message into ViewData, and Error builds a model that carries a
 * request id.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Mvc;
using ShowJumping.Web.Models;
using ShowJumping.Web.Services;
using ShowJumping.Web.Resources;

namespace ShowJumping.Web.Controllers;

public class HomeController : Controller
{
    private readonly Localization _localizer;
    private readonly TableStorageService _tableStorage;
    private readonly ArenaStorageService _arenaStorageService;

    public HomeController(Localization localizer, TableStorageService tableStorage, ArenaStorageService arenaStorageService)
    {
        _localizer = localizer;
        _tableStorage = tableStorage;
        _arenaStorageService = arenaStorageService;
    }

    public IActionResult Index()
    {
        // The root page has no view of its own, so a visit here redirects to UsersController.Index
        // at /users.
        return RedirectToAction("Index", "Users");
    }

    public IActionResult About()
    {
        ViewData["Message"] = "Your application description page.";

        return View();
    }

    public IActionResult Contact()
    {
        ViewData["Message"] = "Your contact page.";

        return View();
    }

    public IActionResult Error()
    {
        // The id of the current diagnostics Activity is used when one is running; otherwise the
        // request's TraceIdentifier is used.
        return View(new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier });
    }
}
