using AutoMapper;

namespace ShowJumping.Web.Models
{
    /// <summary>
    /// The maps the controllers use (found by AddAutoMapper(typeof(Startup))).
    /// </summary>
    public class MappingProfile : Profile
    {
        public MappingProfile()
        {
            CreateMap<ShowJumpingUser, UserViewModel>();
            CreateMap<ShowJumpingArena, ShowJumpingArena>();
        }
    }
}
