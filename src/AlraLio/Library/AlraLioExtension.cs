using System;

namespace AlraLio.Library
{
    public static class AlraLioExtension
    {
        // "Ad Soyad" -> { "Ad", "Soyad" }; the last word is the surname, a single word has an empty surname.
        public static string[] GetNameAndSurname(this string fullName)
        {
            string[] words = (fullName ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 2)
                return new[] { words.Length == 1 ? words[0] : "", "" };
            return new[] { string.Join(" ", words, 0, words.Length - 1), words[words.Length - 1] };
        }
    }
}
