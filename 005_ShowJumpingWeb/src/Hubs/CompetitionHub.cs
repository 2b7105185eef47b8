using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;

namespace ShowJumping.Web.Hubs
{
    /// <summary>
    /// The arena pages join their arena's group and then receive "ClassChanged" (the class) and
    /// "CurrentRidersChanged" (the current riders) from ThrottledHubNotifier.
    /// </summary>
    public class CompetitionHub : Hub
    {
        public Task JoinArena(string username, string arenaId)
        {
            return Groups.AddToGroupAsync(Context.ConnectionId, GroupName(username, arenaId));
        }

        public static string GroupName(string username, string arenaId)
        {
            return $"{username}/{arenaId}".ToLowerInvariant();
        }
    }
}
