using System.Collections.Generic;

namespace EnemiesExpanded.Modules
{
    /// <summary>
    /// Keeps the plug-in's texts and hands them to the game's language each time it collects
    /// strings.
    /// </summary>
    internal static class Language
    {
        private static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();

        internal static void Init()
        {
            RoR2.Localization.Language.collectStrings += add =>
            {
                foreach (KeyValuePair<string, string> token in tokens)
                {
                    add(token.Key, token.Value);
                }
            };
        }

        internal static void Add(string token, string text)
        {
            tokens[token] = text;
        }
    }
}
