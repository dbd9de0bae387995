// The site stand-in: the WordPress REST API (posts, categories) and the push server's savetoken,
// answered from a data file on 127.0.0.1. The phone's HTTP proxy points here, so the app's own URLs
// arrive unchanged, whatever host they name.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;

namespace Phone
{
    public sealed class Site : IDisposable
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly JToken[] posts;
        readonly JToken[] categories;

        public Site(string dataFile)
        {
            var data = JObject.Parse(File.ReadAllText(dataFile));
            posts = data["posts"].OrderByDescending(p => (DateTime)p["date"]).ToArray();
            categories = data["categories"].ToArray();
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            _ = AcceptAsync();
        }

        public int Port { get; }

        /// <summary>The device tokens saved on the push server, with their device type.</summary>
        public ConcurrentDictionary<string, string> Tokens { get; } = new ConcurrentDictionary<string, string>();

        public void Dispose() => listener.Stop();

        async Task AcceptAsync()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (ObjectDisposedException) { return; }
                catch (SocketException) { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                var target = reader.ReadLine()?.Split(' ')[1];
                string header, host = "127.0.0.1";
                while (!string.IsNullOrEmpty(header = reader.ReadLine()))
                    if (header.StartsWith("Host:", StringComparison.OrdinalIgnoreCase))
                        host = header.Substring(5).Trim();
                // Through a proxy the request line holds the whole URL; sent straight here, only the path.
                var uri = new Uri(new Uri("http://" + host + "/"), target);
                Console.WriteLine($"[site] GET {uri.Host}{uri.PathAndQuery}");
                var (status, body) = Answer(uri.AbsolutePath, HttpUtility.ParseQueryString(uri.Query));
                var content = Encoding.UTF8.GetBytes(body);
                // No X-WP-Total or X-WP-TotalPages header is sent in this stub, unlike WordPress,
                // which adds both to its list responses.
                var head = $"HTTP/1.1 {status} {(HttpStatusCode)status}\r\nContent-Type: application/json; charset=UTF-8\r\n" +
                           $"Content-Length: {content.Length}\r\nConnection: close\r\n\r\n";
                stream.Write(Encoding.ASCII.GetBytes(head));
                stream.Write(content);
            }
        }

        (int, string) Answer(string path, System.Collections.Specialized.NameValueCollection query)
        {
            int page = int.TryParse(query["page"], out var p) ? p : 1;
            int perPage = int.TryParse(query["per_page"], out var n) ? n : 10;
            if (path.EndsWith("/wp-json/wp/v2/posts"))
            {
                var wanted = Ids(query["categories"]);
                var include = Ids(query["include"]);
                var matching = posts.Where(post =>
                    (wanted == null || post["categories"].Any(c => wanted.Contains((long)c))) &&
                    (include == null || include.Contains((long)post["id"]))).ToList();
                // WordPress refuses a page number below 1 or past the last page.
                if (page < 1 || (page > 1 && (page - 1) * perPage >= matching.Count))
                    return (400, "{\"code\":\"rest_post_invalid_page_number\",\"data\":{\"status\":400}}");
                return (200, new JArray(matching.Skip((page - 1) * perPage).Take(perPage)).ToString());
            }
            if (path.EndsWith("/wp-json/wp/v2/categories"))
            {
                // A page below 1 is read as page 1 here, and each category keeps only id, name and
                // parent; WordPress rejects a page below 1 with a 400 and returns more fields for
                // each term, such as slug and count.
                var list = categories.Skip((Math.Max(page, 1) - 1) * perPage).Take(perPage)
                    .Select(c => new JObject { ["id"] = c["id"], ["name"] = c["name"], ["parent"] = c["parent"] });
                return (200, new JArray(list).ToString());
            }
            if (Regex.IsMatch(path, "/push/+savetoken$"))
            {
                Tokens[query["device_token"]] = query["device_type"];
                Console.WriteLine($"[site] saved token {query["device_token"]} for {query["device_type"]}");
                return (200, "{\"success\":true}");
            }
            return (404, "{\"code\":\"rest_no_route\",\"data\":{\"status\":404}}");
        }

        static long[] Ids(string list) =>
            string.IsNullOrEmpty(list) ? null : list.Split(',').Select(long.Parse).ToArray();
    }
}
