namespace ShowJumping.Web.Services
{
    /// <summary>
    /// Bound from the "LiveResults" section. Startup reads the key once while building the
    /// pipeline, so a changed value takes effect only after a restart.
    /// </summary>
    public class LiveResultsOptions
    {
        public const string Node = "LiveResults";

        /// <summary>
        /// Plain static key that must accompany every non-POST request through an
        /// HTTP header, see OriginHeader. Empty disables the check completely,
        /// which is what local development and tests rely on. Set it via
        /// user-secrets, the environment variable LiveResults__OriginKey or
        /// appsettings. Changing it invalidates every client still running
        /// the old key.
        /// </summary>
        public string OriginKey { get; set; }

        /// <summary>
        /// Name of the HTTP header carrying OriginKey. Default X-Origin-Key.
        /// Renaming it invalidates all clients at once even without changing
        /// the key itself. /health is exempt.
        /// </summary>
        public string OriginHeader { get; set; } = "X-Origin-Key";
    }
}
