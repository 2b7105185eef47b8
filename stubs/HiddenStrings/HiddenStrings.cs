// Stand-in for the lookups of the obfuscator's hidden string table (mu.doz and
// evdaro.Localization.Translator.StringResources.GetString). The real table is not decoded: every
// lookup answers a placeholder made from its id, so the callers run unchanged.

/// <summary>Hidden-string lookup: a placeholder made from the id.</summary>
public static class mu
{
    public static string doz(int id)
    {
        return "<" + id + ">";
    }
}

namespace evdaro.Localization.Translator
{
    /// <summary>Hidden-string lookup: a placeholder made from the id.</summary>
    public static class StringResources
    {
        public static string GetString(int id)
        {
            return mu.doz(id);
        }
    }
}
