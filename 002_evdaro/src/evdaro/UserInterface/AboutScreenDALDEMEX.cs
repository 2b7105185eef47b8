namespace evdaro.UserInterface
{
    /// <summary>
    /// The About dialog of the DALDEMEX edition: the same dialog, always with the version.
    /// </summary>
    public class AboutScreenDALDEMEX : AboutScreen
    {
        public AboutScreenDALDEMEX(string productId, string productName, string text)
            : base(productId, productName, text, true)
        {
        }
    }
}
