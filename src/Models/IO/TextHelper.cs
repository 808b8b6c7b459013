namespace MyExams.Models.IO
{
    public static class TextHelper
    {
        /// <summary>
        /// Drops every character that a standard UK keyboard cannot type: printable ASCII, the pound
        /// and not signs, and line breaks and tabs stay.
        /// </summary>
        public static string RemoveSpecialCharacters(string? text)
        {
            if (string.IsNullOrEmpty(text))
                return text ?? "";
            return new string(text.Where(c => (c >= ' ' && c <= '~') || c == '£' || c == '¬' || c == '\n' || c == '\r' || c == '\t').ToArray());
        }
    }

    /// <summary>
    /// The user's settings, kept in Preferences.
    /// </summary>
    public class TimetableSettings
    {
        public bool RemoveCharactersthatAreNotOnYourKeyboard => Preferences.Default.Get("remove_characters_not_on_keyboard", false);
    }
}
