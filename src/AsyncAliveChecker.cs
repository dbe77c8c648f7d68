/*
 * Checks whether a service answers at a URL by sending a GET and parsing the reply as JSON into
 * AliveResult. startCheck runs synchronously on the caller's thread, yet reports its outcome only
 * through the onComplete callback. That callback gets null on success and the caught exception
 * otherwise.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace PhotoSync
{
    class AsyncAliveChecker
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("AsyncAliveChecker");
        private string filePath;
        private string uploadURL;
        private long contentLength = 0;

        public static volatile HttpWebRequest req = null;

        public AsyncAliveChecker(String url)
        {
            this.filePath = null;
            this.uploadURL = url;
            if (req != null)
                req.Abort();
        }

        public override string ToString()
        {
            return uploadURL;
        }

        public void startCheck(Action<Exception> onComplete)
        {
            WebResponse response = null;
            try
            {
                // The service answers GET requests with a JSON object
                var request = WebRequest.Create(uploadURL);
                request.Method = "GET";
                // GetResponse waits at most this long; a service that does not answer within 2000
                // ms raises a WebException and ends in the catch branch.
                request.Timeout = 2000; // 2 seconds

                response = request.GetResponse();
                Stream dataStream = response.GetResponseStream();

                StreamReader reader = new StreamReader(dataStream);
                string responseFromServer = reader.ReadToEnd();
                // Clean up the streams.
                reader.Close();
                dataStream.Close();
                response.Close();

                // A body that is not valid JSON throws here and is reported as a failure, so
                // success needs both an answer and a parsable body.
                AliveResult ar = JsonConvert.DeserializeObject<AliveResult>(responseFromServer);
                String system = ar.system;
                String devicetype = ar.devicetype;
                String service = ar.servicename;

                System.Console.WriteLine("Alive check to " + uploadURL + ": successful");
                onComplete(null);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Alive check to " + uploadURL + ": " + ex.Message);
                if (log.IsErrorEnabled)
                {
                    log.Error(ex.Message);
                }
                // Releases the response, its stream and the connection left open by the error.
                if (response != null)
                    response.Close();
                onComplete(ex);
            }
        }
    }
}
