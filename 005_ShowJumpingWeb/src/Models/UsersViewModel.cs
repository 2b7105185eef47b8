/*
 * The view data of a list of users, plus a flag for local requests.
 */
using System.Collections.Generic;

namespace ShowJumping.Web.Models
{
    public class UsersViewModel
    {
        public bool IsLocal { get; set; }
        public List<UserViewModel> Users { get; } = new List<UserViewModel>();
    }
}
