// Stand-in for the ad image server that BillboardAd downloads from (NativeAdController.ServerUrl),
// on loopback. For running the game's scripts without it.
using System;
using System.IO;

namespace Servers
{
    /// <summary>
    /// Serves the files of one folder: GET /name gives the file's bytes with a content type by its
    /// extension, and 404 when there is no such file. Only plain names directly in the folder.
    /// </summary>
    public class ImageServer : LoopbackHttpServer
    {
        private readonly string folder;

        public ImageServer(string folder)
        {
            this.folder = Path.GetFullPath(folder);
        }

        protected override Tuple<int, string, byte[]> Answer(string method, string path)
        {
            var name = Uri.UnescapeDataString(path.Substring(1));
            var file = Path.Combine(folder, name);
            if (method != "GET" || name.Length == 0 || name.IndexOfAny(new[] { '/', '\\' }) >= 0 || name.Contains("..") || !File.Exists(file))
            {
                return NotFound();
            }
            return Tuple.Create(200, ContentType(Path.GetExtension(name)), File.ReadAllBytes(file));
        }

        private static string ContentType(string extension)
        {
            switch (extension.ToLowerInvariant())
            {
                case ".png":
                    return "image/png";
                case ".jpg":
                case ".jpeg":
                    return "image/jpeg";
                case ".gif":
                    return "image/gif";
                default:
                    return "application/octet-stream";
            }
        }
    }
}
