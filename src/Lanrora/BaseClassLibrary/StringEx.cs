namespace Lanrora.BaseClassLibrary
{
    public static class StringEx
    {
        /// <summary>
        /// The longest common prefix of a and b as it stands in a, characters compared in the
        /// invariant culture, case-blind when asked.
        /// </summary>
        public static string LongestCommonInvariantPrefix(string a, string b, bool ignoreCase)
        {
            int length = 0;
            while (length < a.Length && length < b.Length &&
                (ignoreCase ? char.ToUpperInvariant(a[length]) == char.ToUpperInvariant(b[length]) : a[length] == b[length]))
            {
                length++;
            }
            return a.Substring(0, length);
        }
    }
}
