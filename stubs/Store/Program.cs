// Stand-in for the online materials store (not the product's server). It serves the materials of a folder on
// 127.0.0.1: <folder>/<ResourceType>/<Category>/<file> is one material. GET /items/<ResourceType> answers the
// type's materials as JSON [{ID, DisplayName, FileName, Category}] with ID "<ResourceType>/<file>";
// GET /files/<ResourceType>/<file> answers the file. Usage: SelneTro.Store <port> <folder>
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace SelneTro.Stubs.Store
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]), args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Serves the folder until the returned listener is closed.</summary>
        public static HttpListener Start(int port, string folder)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        var context = listener.GetContext();
                        ThreadPool.QueueUserWorkItem(_ => Answer(context, folder));
                    }
                    catch (Exception) when (!listener.IsListening)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Answer(HttpListenerContext context, string folder)
        {
            var response = context.Response;
            try
            {
                string[] parts = context.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
                string typeFolder = parts.Length > 1 && !parts.Any(p => p.Contains("..")) ? Path.Combine(folder, parts[1]) : null;
                byte[] body = null;
                if (Directory.Exists(typeFolder) && parts.Length == 2 && parts[0] == "items")
                {
                    var items = Directory.GetDirectories(typeFolder).SelectMany(category => Directory.GetFiles(category).Select(file => new
                    {
                        ID = parts[1] + "/" + Path.GetFileName(file),
                        DisplayName = Path.GetFileNameWithoutExtension(file),
                        FileName = Path.GetFileName(file),
                        Category = Path.GetFileName(category)
                    }));
                    body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(items));
                    response.ContentType = "application/json";
                }
                else if (Directory.Exists(typeFolder) && parts.Length == 3 && parts[0] == "files")
                {
                    string file = Directory.GetDirectories(typeFolder).Select(category => Path.Combine(category, parts[2])).FirstOrDefault(File.Exists);
                    body = file == null ? null : File.ReadAllBytes(file);
                }
                if (body == null)
                {
                    response.StatusCode = 404;
                }
                else
                {
                    response.ContentLength64 = body.Length;
                    response.OutputStream.Write(body, 0, body.Length);
                }
            }
            catch (Exception)
            {
                response.StatusCode = 500;
            }
            response.Close();
        }
    }
}
