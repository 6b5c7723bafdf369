namespace R301
{
    public static class Tool
    {
        /// <summary>"a:b:c" gives {"a", "b", "c"}.</summary>
        public static string[] SplitColon(string text)
        {
            return text.Split(':');
        }

        /// <summary>"1,3" gives {"1", "3"}.</summary>
        public static string[] SplitDelim(string text)
        {
            return text.Split(',');
        }
    }
}
