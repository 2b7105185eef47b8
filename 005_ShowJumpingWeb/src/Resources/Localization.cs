using Microsoft.Extensions.Localization;

namespace ShowJumping.Web.Resources
{
    /// <summary>
    /// The texts of the pages in the request's culture (en, de), from Resources/Localization*.resx.
    /// </summary>
    public class Localization
    {
        private readonly IStringLocalizer _localizer;

        public Localization(IStringLocalizerFactory factory)
        {
            _localizer = factory.Create("Localization", typeof(Localization).Assembly.GetName().Name);
        }

        public string this[string key] => _localizer[key];
    }
}
