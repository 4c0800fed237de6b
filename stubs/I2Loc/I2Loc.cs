// Stand-in for I2 Localization: terms are set on labels in the current language. The project ships no
// language source, so a term shows as itself.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string CurrentLanguage = "English";
        /// <summary>Translations by language, then term; empty, as the project ships no source.</summary>
        public static readonly Dictionary<string, Dictionary<string, string>> Sources = new Dictionary<string, Dictionary<string, string>>();
        public static string GetTranslation(string term) =>
            Sources.TryGetValue(CurrentLanguage, out var terms) && terms.TryGetValue(term, out var text) ? text : term;
    }

    public class Localize : MonoBehaviour
    {
        /// <summary>Sets the label on this object to the term's translation.</summary>
        public void SetTerm(string term)
        {
            var label = GetComponent<UILabel>();
            if (label != null) label.text = LocalizationManager.GetTranslation(term);
        }
    }

    public class SetLanguage : MonoBehaviour
    {
        public string _Language;
        public void ApplyLanguage() => LocalizationManager.CurrentLanguage = _Language;
    }
}
