using System.Globalization;

namespace General
{
    public static class MultiLang
    {
        /// <summary>
        /// "Resource_" + the UI language: Chinese keeps its region ("Resource_zh-TW",
        /// "Resource_zh-CN"), every other language its two letters ("Resource_en").
        /// </summary>
        public static string GetCurrentUILanguageResourceName()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            string language = culture.TwoLetterISOLanguageName;
            if (language == "zh")
            {
                language = culture.Name;
            }
            return "Resource_" + language;
        }
    }
}
