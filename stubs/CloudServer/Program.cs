// Stand-in for the Telbera cloud (Azure blob storage for documents and their files, and the
// push-notification backend's device installations): a loopback HTTP server that stores the body
// of each PUT as a file under the given folder and serves it back on GET.
// Usage: dotnet run --project stubs/CloudServer -- <folder> <port>
using System;
using System.IO;
using System.Net;

namespace Telbera.CloudServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var root = Path.GetFullPath(args.Length > 0 ? args[0] : "cloud-data");
            var port = args.Length > 1 ? int.Parse(args[1]) : 8765;
            Directory.CreateDirectory(root);
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"Cloud stand-in listening on http://127.0.0.1:{port}/ storing under {root}");
            while (listener.IsListening)
            {
                var context = listener.GetContext();
                try
                {
                    Handle(context, root);
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 500;
                    Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath} failed: {ex.Message}");
                }
                context.Response.Close();
            }
        }

        static void Handle(HttpListenerContext context, string root)
        {
            var request = context.Request;
            var path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(request.Url.AbsolutePath.TrimStart('/'))));
            if (!path.StartsWith(root + Path.DirectorySeparatorChar))
            {
                context.Response.StatusCode = 400;
            }
            else if (request.HttpMethod == "PUT")
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var file = File.Create(path))
                {
                    // Any body is stored whatever its headers, unlike Azure Blob Storage, which
                    // refuses a Put Blob without authorization or an x-ms-blob-type header.
                    request.InputStream.CopyTo(file);
                }
                context.Response.StatusCode = 201;
            }
            else if (request.HttpMethod == "GET" && File.Exists(path))
            {
                var bytes = File.ReadAllBytes(path);
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            else
            {
                // HEAD and DELETE get 405 here, where Azure Blob Storage answers them with the
                // blob's properties or by deleting it.
                context.Response.StatusCode = request.HttpMethod == "GET" ? 404 : 405;
            }
            Console.WriteLine($"{request.HttpMethod} {request.Url.AbsolutePath} {context.Response.StatusCode}");
        }
    }
}
