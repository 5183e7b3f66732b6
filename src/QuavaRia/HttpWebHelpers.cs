/*
 * Probes URLs over HTTP: one reports whether a GET request comes back with status 200, and the
 * other returns the response's Cache-Control header.
 */
using System.Net; // for HttpWebResponse

namespace QuavaRia
{
    public static class HttpWebHelpers
    {
        public static bool DoesLinkExist(string link)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(link);

            // Only WebException is caught, so 4xx/5xx statuses and connection failures become
            // false, while a malformed link makes Create throw before the try.
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    if (response.StatusCode != HttpStatusCode.OK) return false;

                    response.Close();
                    return true;
                }                
            }
            catch (WebException)
            {
                return false;
            }

        }

        /// <summary>
        /// Returns content of "Cache-Control" header element of response.
        /// </summary>
        public static string GetCacheControl(string link)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(link);

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                // This is null when the response has no Cache-Control header, and request failures
                // propagate as WebException.
                string cacheControl = response.Headers["Cache-Control"];
                response.Close();

                return cacheControl;
            }
        }


    }
}
