/*
 * Fetches text and files over HTTP. GetString returns a URL's body decoded as UTF-8.
 * DownloadFileAsync streams the response into a .part file next to the target and reports progress
 * after each chunk. Only after the whole body is written does it replace the target with that
 * file. Web, I/O and cancellation errors are logged, the partial file is deleted, and false is
 * returned.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;

namespace SelneTro.Common.WebService
{
    public interface IWebService
    {
        string GetString(string url);
        Task<bool> DownloadFileAsync(string url, string filePath, Action<long, long> progress, CancellationToken token);
    }

    public class HttpWebService : IWebService
    {
        private readonly ILog _logger;

        public HttpWebService(ILog logger)
        {
            _logger = logger;
        }

        public string GetString(string url)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
                return client.DownloadString(url);
        }

        /// <summary>Downloads url to filePath, reporting (bytes read, total bytes). The file appears only when complete;
        /// a refused, failed or cancelled transfer is logged and answers false.</summary>
        public async Task<bool> DownloadFileAsync(string url, string filePath, Action<long, long> progress, CancellationToken token)
        {
            string part = filePath + ".part";
            try
            {
                var request = WebRequest.CreateHttp(url);
                // Cancelling the token aborts the request, so even a pending GetResponseAsync
                // ends. The registration is removed when the using block ends.
                using (token.Register(request.Abort))
                using (var response = (HttpWebResponse)await request.GetResponseAsync())
                using (var input = response.GetResponseStream())
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                    using (var output = File.Create(part))
                    {
                        // ContentLength is -1 when the server sends no length, so total can stay
                        // -1 while read grows. For example, after two full 65536-byte chunks the
                        // progress callback gets (131072, total).
                        long total = response.ContentLength, read = 0;
                        var buffer = new byte[65536];
                        for (int count; (count = await input.ReadAsync(buffer, 0, buffer.Length, token)) > 0;)
                        {
                            await output.WriteAsync(buffer, 0, count, token);
                            progress?.Invoke(read += count, total);
                        }
                    }
                }
                // File.Move fails if the target exists, so the old file is deleted first;
                // File.Delete does nothing when there is no file.
                File.Delete(filePath);
                File.Move(part, filePath);
                return true;
            }
            catch (Exception ex) when (ex is WebException || ex is IOException || ex is OperationCanceledException)
            {
                _logger?.Log(LogType.ERROR, "download failed: " + url + " " + ex.Message);
                File.Delete(part);
                return false;
            }
        }
    }
}
