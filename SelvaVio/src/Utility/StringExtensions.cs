namespace SelvaVio.Utility
{
    /// <summary>
    /// Extension methods for strings.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// TRUE, YES or 1, in any case and with surrounding spaces, are true; anything else, null
        /// included, is false.
        /// </summary>
        public static bool IsTrue(this string value)
        {
            string text = (value ?? "").Trim().ToUpper();
            return text == "TRUE" || text == "YES" || text == "1";
        }
    }
}
