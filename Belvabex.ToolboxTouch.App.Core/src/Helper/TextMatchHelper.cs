/*
 * Case-insensitive substring search over depots, vehicles or plain word lists. CleanWord
 * normalizes the search text, and for depots and vehicles the fields too: it strips straight and
 * curly apostrophes and turns non-breaking spaces into ordinary spaces. IsMatch then accepts a hit
 * on any space-separated token or on any whole value.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belvabex.ToolboxTouch.App.Core.Helper
{
    public static class TextMatchHelper
    {
        /// <summary>
        /// Can use the constants declared below it, because constants are compile-time values and
        /// do not depend on static initialization order.
        /// </summary>
        private static readonly string[] IGNORE_CHARACTERS = { APOSTROPHE, SMART_APOSTROPHE };
        private const string APOSTROPHE = "'";
        private const string SMART_APOSTROPHE = "’";
        private const string NON_BREAKING_SPACE = "\u00A0";

        /// <summary>
        /// matchWords are compared as given; only searchText goes through CleanWord.
        /// </summary>
        public static bool DoesTextMatch(List<string> matchWords, string searchText)
                => IsMatch(searchText, matchWords);

        public static bool DoesTextMatch(string matchWord, string searchText)
                => IsMatch(searchText, new List<string> { matchWord });

        public static bool DoesTextMatch(Depot depot, string text)
        {
            // Null fields pass through CleanWord as null and are skipped by IsMatch.
            var valuesToMatch = new List<string>
            {
                depot.DisplayName,
                depot.SAPAccount.ToString(),
                depot.AddressLine1,
                depot.PlaceName,
                depot.RegionName
            };

            List<string> cleanWords = CleanWords(valuesToMatch);
            return IsMatch(text, cleanWords);
        }

        /// <summary>
        /// words must not be null; individual null entries stay null.
        /// </summary>
        public static List<string> CleanWords(List<string> words) => words.Select(word => CleanWord(word)).ToList();

        public static string CleanWord(string word)
        {
            foreach (string ignoreCharacter in IGNORE_CHARACTERS)
            {
                word = word?.Replace(ignoreCharacter, string.Empty);
            }
            word = word?.Replace(NON_BREAKING_SPACE, " ");
            return word;
        }

        static bool IsMatch(string text, List<string> values)
        {
            // text must not be null, because IndexOf throws ArgumentNullException on a null
            // argument. Empty text matches any non-empty value, since IndexOf of "" is 0.
            text = CleanWord(text);
            // The search "o'brien" becomes "obrien" and matches the token "OBrien". A multi-word
            // search such as "Main St" fails every token of "12 Main St" but matches the whole
            // value in the second clause.
            return values.Where(v => !string.IsNullOrEmpty(v))
                         .Select(value => value.Split(' '))
                         .SelectMany(s => s)
                         .Any(value => value.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                   || values.Any(value => value?.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        public static bool DoesTextMatch(Vehicle vehicle, string text)
        {
            var valuesToMatch = new List<string>
            {
                vehicle.Number.ToString()
            };

            List<string> cleanWords = CleanWords(valuesToMatch);
            return IsMatch(text, cleanWords);
        }
    }
}
