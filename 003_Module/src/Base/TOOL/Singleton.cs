namespace Base.TOOL
{
    /// <summary>
    /// A plain (non-component) singleton reached through It, made on first use. Not the same class
    /// as BRIREREL.Foundations.Singleton&lt;T&gt; (reached through Instance).
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static T sIt;
        private static readonly object sLock = new object();

        public static T It
        {
            get
            {
                lock (sLock)
                {
                    return sIt ?? (sIt = new T());
                }
            }
        }
    }
}
