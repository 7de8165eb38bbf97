/*
 * Sends custom Unity Analytics events for game start and end, purchases and errors, each as an
 * event name plus a parameter dictionary. A static table maps the system language to a
 * locale-style code, falling back to the Unknown entry. StartGame and EndGame share static state.
 * StartGame records the start time and advances playCount, and EndGame measures play time from
 * that start, so EndGame is meant to follow StartGame. Error events keep at most the first 100
 * characters of the message.
 */
using UnityEngine;
using UnityEngine.Analytics;
using Rallaren;
using System.Collections.Generic;

namespace Util
{
    public class Analytics
    {        
        /// <summary>
        /// Filled once by the static constructor. The Unknown entry must exist because
        /// ToCountryCode falls back to it.
        /// </summary>
        private static readonly Dictionary<SystemLanguage, string> countryCodes;

        /// <summary>
        /// Counts games started in this process only. It starts at 1 so the first event reports 1.
        /// </summary>
        private static int playCount = 1;
        /// <summary>
        /// Holds the DateTime default until StartGame sets it.
        /// </summary>
        private static System.DateTime startTime;

        static Analytics()
        {
            countryCodes = new Dictionary<SystemLanguage, string>();
            countryCodes.Add(SystemLanguage.Afrikaans, "af-ZA");
            countryCodes.Add(SystemLanguage.Arabic, "ar-SA");
            countryCodes.Add(SystemLanguage.Basque, "eu-ES");
            countryCodes.Add(SystemLanguage.Belarusian, "be-BY");
            countryCodes.Add(SystemLanguage.Bulgarian, "bg-BG");
            countryCodes.Add(SystemLanguage.Catalan, "ca-ES");
            countryCodes.Add(SystemLanguage.Chinese, "zh-CN");
            countryCodes.Add(SystemLanguage.Czech, "cs-CZ");
            countryCodes.Add(SystemLanguage.Danish, "da-DK");
            countryCodes.Add(SystemLanguage.Dutch, "nl-NL");
            countryCodes.Add(SystemLanguage.English, "en-US");
            countryCodes.Add(SystemLanguage.Estonian, "et-EE");
            countryCodes.Add(SystemLanguage.Faroese, "fo-FO");
            countryCodes.Add(SystemLanguage.Finnish, "fi-FI");
            countryCodes.Add(SystemLanguage.French, "fr-FR");
            countryCodes.Add(SystemLanguage.German, "de-DE");
            countryCodes.Add(SystemLanguage.Greek, "el-GR");
            countryCodes.Add(SystemLanguage.Hebrew, "he-IL");
            countryCodes.Add(SystemLanguage.Hungarian, "hu-HU");
            countryCodes.Add(SystemLanguage.Icelandic, "is-IS");
            countryCodes.Add(SystemLanguage.Indonesian, "id-ID");
            countryCodes.Add(SystemLanguage.Italian, "it-IT");
            countryCodes.Add(SystemLanguage.Japanese, "ja-JP");
            countryCodes.Add(SystemLanguage.Korean, "ko-KR");
            countryCodes.Add(SystemLanguage.Latvian, "lv-LV");
            countryCodes.Add(SystemLanguage.Lithuanian, "lt-LT");
            countryCodes.Add(SystemLanguage.Norwegian, "no-NO");
            countryCodes.Add(SystemLanguage.Polish, "pl-PL");
            countryCodes.Add(SystemLanguage.Portuguese, "pt-PT");
            countryCodes.Add(SystemLanguage.Romanian, "ro-RO");
            countryCodes.Add(SystemLanguage.Russian, "ru-RU");
            countryCodes.Add(SystemLanguage.SerboCroatian, "sr-RS");
            countryCodes.Add(SystemLanguage.Slovak, "sk-SK");
            countryCodes.Add(SystemLanguage.Slovenian, "sl-SI");
            countryCodes.Add(SystemLanguage.Spanish, "es-ES");
            countryCodes.Add(SystemLanguage.Swedish, "sv-SE");
            countryCodes.Add(SystemLanguage.Thai, "th-TH");
            countryCodes.Add(SystemLanguage.Turkish, "tr-TR");
            countryCodes.Add(SystemLanguage.Ukrainian, "uk-UA");
            countryCodes.Add(SystemLanguage.Vietnamese, "vi-VN");
            countryCodes.Add(SystemLanguage.ChineseSimplified, "zh-CS");
            countryCodes.Add(SystemLanguage.ChineseTraditional, "zh-CT");
            countryCodes.Add(SystemLanguage.Unknown, "zz-US");
        }

        private static string ToCountryCode(SystemLanguage language)
        {
            string countryCode;
            if (countryCodes.TryGetValue(language, out countryCode))
            {
                return countryCode;
            }
            else
            {
                // Any language not in the table is reported as "zz-US".
                return countryCodes[SystemLanguage.Unknown];
            }
        }

        public static void StartGame(PlayerAnimalType animalType, int skinIndex)
        {
            var eventName = "StartGame";
            var eventData = new Dictionary<string, object>
            {
                { "platform", Application.platform.ToString() },
                { "device", SystemInfo.deviceName },
                { "language", ToCountryCode(Application.systemLanguage) },
                { "animal", animalType.ToString() },
                { "skinIndex", skinIndex },
                { "playCount", playCount }
            };

            AnalyticsEvent.Custom(eventName, eventData);

            // Incremented after sending, so the first game reports 1 and the second reports 2.
            playCount++;
            startTime = System.DateTime.Now;
        }

        public static void EndGame(int level, ScoreInfo scoreInfo, AnimalKillInfo killInfo, PlayerAnimalType myAnimalType, PlayerAnimalType otherAnimalType, bool isForcedExit)
        {
            // Whole minutes, truncated, so 2 min 59 s gives 2. Without a prior StartGame, the
            // default startTime yields a very large value.
            int playTime = (int)(System.DateTime.Now - startTime).TotalMinutes;

            int npcKill = 0;
            var npcs = killInfo.npcs;
            // Sums the per-entry counts, so {2, 0, 3} gives 5. killInfo and both of its arrays
            // must be non-null.
            for (int i = 0, iEnd = npcs.Length; i < iEnd; i++)
                npcKill += npcs[i];

            int playerKill = 0;
            var players = killInfo.players;
            for (int i = 0, iEnd = players.Length; i < iEnd; i++)
                playerKill += players[i];

            var eventName = "EndGame";
            var eventData = new Dictionary<string, object>
            {
                { "playTime", playTime },
                { "level", level },
                { "myAnimal", myAnimalType.ToString() },
                { "otherAnimal", otherAnimalType.ToString() },
                { "npcKill", npcKill },
                { "playerKill", playerKill },
                { "totalScore", scoreInfo.GetTotal() },
                { "isForcedExit", isForcedExit }
            };

            AnalyticsEvent.Custom(eventName, eventData);
        }

        public static void Purchase(PurchaseType type)
        {
            var eventName = "Purchase";
            // Unlike StartGame, it omits the device name. ProcessPurchase calls it with the
            // receiver's purchase type.
            var eventData = new Dictionary<string, object>
            {
                { "platform", Application.platform.ToString() },
                { "language", ToCountryCode(Application.systemLanguage) },
                { "type", type.ToString() }
            };

            AnalyticsEvent.Custom(eventName, eventData);
        }

        public static void StartGameError(string errorMsg)
        {
            var eventName = "StartGameError";
            var eventData = new Dictionary<string, object>
            {
                { "platform", Application.platform.ToString() },
                { "device", SystemInfo.deviceName },
                { "language", ToCountryCode(Application.systemLanguage) },
                { "error", errorMsg.Length > 100 ? errorMsg.Substring(0, 100) : errorMsg }
            };

            AnalyticsEvent.Custom(eventName, eventData);
        }

        public static void InGameError(string errorMsg)
        {
            var eventName = "InGameError";
            var eventData = new Dictionary<string, object>
            {
                { "platform", Application.platform.ToString() },
                { "device", SystemInfo.deviceName },
                { "language", ToCountryCode(Application.systemLanguage) },
                { "error", errorMsg.Length > 100 ? errorMsg.Substring(0, 100) : errorMsg }
            };

            AnalyticsEvent.Custom(eventName, eventData);
        }
    }
}
