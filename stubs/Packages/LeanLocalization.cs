// Stand-in for the Lean Localization package, written for this project's build: phrases of the current
// language come from Phrases.txt, shipped beside the game (one "TOKEN = text" line each, \n for a new line).
using System;
using System.Collections.Generic;
using System.IO;

namespace Lean.Localization
{
    public static class LeanLocalization
    {
        private static Dictionary<string, string> phrases;

        public static string GetTranslationText(string name, string fallback = null, bool replaceTokens = true)
        {
            if (phrases == null)
            {
                phrases = new Dictionary<string, string>();
                foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Phrases.txt")))
                {
                    int split = line.IndexOf(" = ", StringComparison.Ordinal);
                    if (split > 0 && !line.StartsWith("#")) phrases[line.Substring(0, split).Trim()] = line.Substring(split + 3).Replace("\\n", "\n");
                }
            }
            return name != null && phrases.TryGetValue(name, out string text) ? text : fallback;
        }
    }
}
