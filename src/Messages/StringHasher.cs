namespace Messages
{
    internal static class StringHasher
    {
        /// <summary>
        /// The hash that C# string switches use: FNV-1a, 32 bits, over the UTF-16 chars.
        /// </summary>
        public static uint ComputeStringHash(string text)
        {
            uint hash = 2166136261u;
            if (text != null)
            {
                foreach (char c in text)
                {
                    hash = (c ^ hash) * 16777619u;
                }
            }
            return hash;
        }
    }
}
