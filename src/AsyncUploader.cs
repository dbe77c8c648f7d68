/*
 * Sends either a file or a string body to a URL with an HTTP PUT and reports progress and outcome
 * through callbacks. startUpload builds the request and stores it in the static req, so
 * constructing the next uploader aborts it. It hands the source and request streams to
 * CopyStreamToStream, which copies them in 32 KiB asynchronous read/write steps and reports
 * progress against contentLength. When copying ends, the completion handler closes both streams,
 * signals startImporting and reads the server reply. The reply becomes onComplete's argument: null
 * for success, or an exception describing the failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace PhotoSync
{
    class AsyncUploader
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("AsyncUploader");
        private string filePath;
        private string uploadURL;
        private long contentLength = 0;

        /// <summary>
        /// Shared by all instances: each startUpload stores its request here and each constructor
        /// aborts whatever request is stored, so creating an uploader cancels the previous upload
        /// still in progress.
        /// </summary>
        public static volatile HttpWebRequest req = null;

        public AsyncUploader(String url)
        {
            this.filePath = null;
            this.uploadURL = url;
            if (req != null)
                req.Abort();
        }

        /// <summary>
        /// filepath is the file startUpload will send; the one-argument constructor leaves it null,
        /// so such an instance can only send string data.
        /// </summary>
        public AsyncUploader(String filepath, String url)
        {
            this.filePath = filepath;
            this.uploadURL = url;
            if (req != null)
                req.Abort();
        }
      
        public override string ToString()
        {
            return uploadURL;
        }

        /// <summary>
        /// Overload for file uploads: no string body and no extra headers.
        /// </summary>
        public void startUpload(Action<Exception> onComplete, Action<long,long> onTransfer, Action<Exception> startImporting)
        {
            this.startUpload(onComplete, onTransfer, startImporting, null, null);
        }
        /// <summary>
        /// Passing data sends that string from memory; passing null for data sends the file given
        /// to the constructor. headerfields, when given, are added as extra request headers.
        /// </summary>
        public void startUpload(Action<Exception> onComplete, Action<long, long> onTransfer, Action<Exception> startImporting, String data, Dictionary<string, string> headerfields)
        {
            StreamReader filestream = null;
            try
            {
                Stream input = null;
                HttpWebRequest request = null;

                if (data != null)
                {
                    // This is not a file upload, but a probabilistic match check. Use JSON as content.
                    byte[] buffer = System.Text.Encoding.UTF8.GetBytes(data);
                    // buffer.Length counts UTF-8 bytes, so "é" contributes 2 to ContentLength; a
                    // character count would not match the body sent.
                    req = request = this.getRequestForStringData(uploadURL, buffer.Length);
                    input = new MemoryStream(buffer);
                }
                else
                {
                    // This is a file upload process
                    req = request = this.getRequest(uploadURL, this.filePath);
                    filestream = new StreamReader(filePath);
                    input = filestream.BaseStream;
                }

                // Headers are added before GetRequestStream, because HttpWebRequest rejects header
                // changes once the request stream has been obtained.
                if (headerfields != null)
                {
                    foreach (KeyValuePair<string, string> entry in headerfields)
                    {
                        request.Headers.Add(entry.Key, entry.Value);
                    }
                }

                // With write buffering off, the body is streamed as it is written, so the
                // ContentLength set in getRequest or getRequestForStringData must match the bytes
                // copied.
                Stream output = request.GetRequestStream();

                CopyStreamToStream(input, output, (completed)
                    =>
                {
                    try
                    {
                        input.Close();  // close the stream that was transmitted
                        if (filestream != null)
                        {
                            filestream.Close();  // close the file stream
                        }
                    }
                    catch (System.Net.WebException wex)
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.Debug("Error closing the file input stream: " + wex.Message);
                        }
                    }
                    try
                    {
                        // Closing the request stream finishes the body; startImporting is called
                        // after it whether or not the copy reported an error, but is skipped if
                        // closing throws a WebException.
                        output.Close();
                        startImporting(null);  // Inform the caller that the item is now being imported
                    }
                    catch (System.Net.WebException wex)
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.Debug("Error closing the file output stream: " + wex.Message);
                        }
                    }



                    // The reply is read only when the copy itself succeeded; a copy error goes
                    // straight to onComplete.
                    if (completed == null)
                    {
                        try
                        {
                            // Last transmission is completed. Get HTTP response.
                            StreamReader reader = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream());
                            string responseFromServer = reader.ReadToEnd();
                            reader.Close();  // also closes the response
                            long serial = -1;
                            string time = "";

                            // For file uploads the reply is read as XML: the text of the first div
                            // element becomes time and the second div's content is parsed as a
                            // long serial. If parsing fails, serial stays -1, which counts as a
                            // failure below.
                            if (data == null)
                            {
                                // not in JSON, interpret as XML document
                                try
                                {
                                    XmlReaderSettings settings = new XmlReaderSettings();
                                    // DTD declarations in the reply are skipped rather than
                                    // processed or rejected.
                                    settings.DtdProcessing = DtdProcessing.Ignore;
                                    using (XmlReader xmlReader = XmlReader.Create(new StringReader(responseFromServer), settings))
                                    {
                                        // Now, gather the interesting information that the received XML contains
                                        xmlReader.ReadToFollowing("div");
                                        time = xmlReader.ReadElementContentAsString();
                                        xmlReader.ReadToFollowing("div");
                                        serial = xmlReader.ReadElementContentAsLong();
                                    }
                                }
                                catch (Exception)
                                {
                                    // ignored...
                                }
                            }
                            else {
                              // data was in JSON probabilistic match... these are OK with HTTP 200
                              serial = 0;
                            }

                            // Any answer other than 0 reports a failure
                            if (serial != 0)
                            {
                                // Example: a reply whose divs hold "upload rejected" and 3 yields
                                // an InvalidOperationException with the message "upload rejected";
                                // a second div holding 0 means success.
                                completed= new InvalidOperationException(time);
                            }
                        }
                        catch (Exception ex)
                        {
                            // An HTTP error status or a broken reply is this upload's result.
                            completed = ex;
                        }
                    }

                    if (completed != null)
                    {
                        onComplete(completed);
                    }
                    else
                    {
                        onComplete(null);
                    }
                },
                (now, total)
                    =>
                {
                    onTransfer(now, total);
                });
            }
            catch (Exception ex1)
            {
                // Reached for failures raised before or while starting the copy, such as a missing
                // file, a bad URL or a refused connection in GetRequestStream; the completion
                // handler does not close the file for these, so it is closed here.
                if (log.IsErrorEnabled)
                {
                    log.Error(ex1.Message);
                }
                if (filestream != null)
                {
                    filestream.Close();  // close the file stream
                }
                onComplete(ex1);
            }
        }

        /// <summary>
        /// Looks up the "Content Type" value under the lowercased extension in HKEY_CLASSES_ROOT,
        /// e.g. ".jpg" gives "image/jpeg". If the key or value is missing, it falls back to
        /// "application/octet-stream".
        /// </summary>
        private string MimeType(string Filename)
        {
            string mime = "application/octet-stream";
            string ext = System.IO.Path.GetExtension(Filename).ToLower();
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(ext);
            if (rk != null && rk.GetValue("Content Type") != null)
                mime = rk.GetValue("Content Type").ToString();
            if (rk != null)
                rk.Close();
            return mime;
        }

        private HttpWebRequest getRequest(String url, String filepath)
        {
            // create the request and set parameters
            HttpWebRequest MyHttpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(url));
            MyHttpWebRequest.UseDefaultCredentials = false;
            MyHttpWebRequest.AllowWriteStreamBuffering = false;
            // Upload of larger video files should not fail, go for 1 h timeout
            MyHttpWebRequest.Timeout = 3600000;
            MyHttpWebRequest.Method = "PUT";
            FileInfo fileinfo = new FileInfo(filepath);

            // The file size is stored in contentLength as well as sent as ContentLength, because
            // CopyStreamToStream reports progress against this field.
            this.contentLength = fileinfo.Length;
            MyHttpWebRequest.ContentLength = this.contentLength;
            MyHttpWebRequest.ContentType = this.MimeType(filepath);
            
            MyHttpWebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            return MyHttpWebRequest;
        }

        private HttpWebRequest getRequestForStringData(String url, long length)
        {
            // create the request and set parameters
            HttpWebRequest MyHttpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(url));
            MyHttpWebRequest.UseDefaultCredentials = false;
            MyHttpWebRequest.AllowWriteStreamBuffering = false;
            MyHttpWebRequest.Timeout = 3600000;
            MyHttpWebRequest.Method = "PUT";
            this.contentLength = length;
            MyHttpWebRequest.ContentLength = this.contentLength;
            MyHttpWebRequest.ContentType = "text/plain";
          
            MyHttpWebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            return MyHttpWebRequest;
        }

        public void CopyStreamSync(Stream source, Stream dest)
        {
            // Copies synchronously in 32 KiB chunks until Read returns 0 at the end of the source.
            byte[] buffer = new byte[32768];
            int read = source.Read(buffer, 0, buffer.Length);
            while (read != 0)
            {
                dest.Write(buffer, 0, read);
                read = source.Read(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// Chains asynchronous operations: each read callback starts one write, and each write
        /// callback starts the next read, so only one operation uses the shared buffer at a time. A
        /// read of 0 bytes ends with completed(null); any exception from a read or write ends with
        /// completed(exc) and stops the chain.
        /// </summary>
        public void CopyStreamToStream(Stream source, Stream destination, Action<Exception> completed, Action<long, long> onTransfer)
        {
            byte[] buffer = new byte[32768];
            if (completed == null)
            {
                completed = (a) => { }; // success silently.
            }
            long totalTransferred = 0;
            AsyncCallback readCallback = null;
            readCallback = readResult =>
            {
                try
                {
                    int read = source.EndRead(readResult);
                    if (read > 0)
                    {
                        destination.BeginWrite(buffer, 0, read, writeResult =>
                        {
                            try
                            {
                                destination.EndWrite(writeResult);
                                totalTransferred += read;
                                // Example: a 70,000-byte file reads 32768, 32768 and 4464 bytes,
                                // reporting (32768, 70000), (65536, 70000) and (70000, 70000)
                                // before the final zero-byte read completes the copy.
                                onTransfer(totalTransferred, this.contentLength);
                                source.BeginRead(buffer, 0, buffer.Length, readCallback, null);
                            }
                            catch (Exception exc)
                            {
                                completed(exc);
                            }
                        }, null);
                    }
                    else
                    {
                        // done read, no error
                        completed(null);
                    }
                }
                catch (Exception exc)
                {
                    completed(exc);
                }
            };
            // The method returns once the first read is started; the rest of the copy and the
            // completed call happen in the callbacks.
            source.BeginRead(buffer, 0, buffer.Length, readCallback, null);
        }
    }
}
