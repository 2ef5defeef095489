/*
 * Resolves a server endpoint to its URL from a shared collection, choosing the debug or release
 * address. The language variant also appends a per-language path part.
 */
using BRIREREL.Base.Service.Internal;

namespace BRIREREL.Base.Service
{
    public class BRIRERELServerURLManager
    {
        static readonly BRIRERELServerURLManager serverURLManager = new BRIRERELServerURLManager();

        readonly BRIRERELServerURLCollection mURLCollections = new BRIRERELServerURLCollection();

        public static BRIRERELServerURLManager defaultManager()
        {
            return serverURLManager;
        }
        public string GetURLString(BRIRERELServerURL url, bool debug = false)
        {
            // Null when the collection has no entry for the endpoint.
            URLInfo info = mURLCollections.GetURLInfo(url);
            if (info != null)
            {
                if (debug)
                {
                    return info.DebugURL;
                }
                else
                {
                    return info.ReleaseURL;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike GetURLString, returns null rather than the base URL when the endpoint has no
        /// extra for the language.
        /// </summary>
        public string GetURLStringWithLanguage(BRIRERELServerURL url, BRIRERELServerLanguage language, bool debug = false)
        {
            string url_str = null;
            URLInfo info = mURLCollections.GetURLInfo(url);
            if (info != null)
            {
                url_str = debug ? info.DebugURL : info.ReleaseURL;
                int lan = (int)language;
                // Extras are keyed by the language enum's integer value.
                if (info.Extras.ContainsKey(lan))
                {
                    string lan_str = info.Extras[lan];
                    // URL parts are joined with '/', independent of the platform's path separator;
                    // as with Path.Combine, an empty part adds no separator.
                    url_str = url_str.Length == 0 || lan_str.Length == 0 || url_str.EndsWith("/") ? url_str + lan_str : url_str + "/" + lan_str;
                    // Example: base "api/v1" and extra "en" give "api/v1/en"; base "api/v1/" gives
                    // the same result without a doubled slash.
                    return url_str;
                }
            }
            return null;
        }
    }
}
