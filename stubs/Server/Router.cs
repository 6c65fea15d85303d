// Stand-in for the small remote hosts (maker's key and app lists, ipinfo.io, suggestions, downsub.com, Google sign-in, images, media) and the dispatch by host.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace PerfectTube.Stubs.Server
{
    internal sealed partial class Router
    {
        private static readonly byte[] Gif = Convert.FromBase64String("R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7");
        private readonly Catalog _c;

        public Router(Catalog catalog)
        {
            _c = catalog;
        }

        public Response Handle(Request r)
        {
            lock (_c)
            {
                if (r.Direct || r.Host == "127.0.0.1" || r.Host == "localhost")
                {
                    return Maker(r);
                }
                switch (r.Host)
                {
                    case "www.youtube.com":
                    case "youtube.com":
                        return YouTube(r);
                    case "m.youtube.com":
                        return Mobile(r);
                    case "www.googleapis.com":
                    case "youtube.googleapis.com":
                        return r.Path == "/oauth2/v4/token" ? Token(r) : DataApi(r);
                    case "accounts.google.com":
                    case "oauth2.googleapis.com":
                        return r.Method == "POST" ? Token(r) : SignIn(r);
                    case "suggestqueries.google.com":
                        return Suggest(r);
                    case "ipinfo.io":
                        return r.Path == "/json" ? Response.Json(new JsonObject { ["ip"] = "127.0.0.1", ["hostname"] = "localhost", ["city"] = "Mountain View", ["region"] = "California", ["country"] = _c.Country, ["loc"] = "37.3861,-122.0839", ["org"] = "AS0 Stand-in" }.ToJsonString()) : Response.NotFound();
                    case "downsub.com":
                        return DownSub(r);
                    case "apps.example":
                        return Maker(r);
                    case "img.youtube.com":
                    case "i.ytimg.com":
                    case "yt3.ggpht.com":
                        return Image(r);
                }
                return r.Host.EndsWith(".googlevideo.com") ? Media(r) : Response.NotFound();
            }
        }

        private Response Maker(Request r)
        {
            if (r.Path == "/tube/api.txt")
            {
                var keys = new JsonArray(_c.Keys.Select(k => (JsonNode)new JsonObject { ["clientId"] = k.ClientId, ["clientSecret"] = k.ClientSecret, ["apiKey"] = k.ApiKey }).ToArray());
                return Response.Text(200, "x" + Convert.ToBase64String(Encoding.UTF8.GetBytes(keys.ToJsonString())));
            }
            if (r.Path == "/applist.json" || r.Path == "/applist.vi.json")
            {
                return Response.Json(System.Text.Json.JsonSerializer.Serialize(_c.Apps));
            }
            return Response.NotFound();
        }

        private Response Suggest(Request r)
        {
            var q = (r.Q("q") ?? "").Trim().ToLowerInvariant();
            if (r.Path != "/complete/search" || q.Length == 0)
            {
                return Response.NotFound();
            }
            var titles = _c.Videos.Select(v => v.Title).Concat(_c.Channels.Select(c => c.Title)).Select(t => t.ToLowerInvariant()).Where(t => t.Contains(q)).Distinct().Take(10);
            var list = new JsonArray(titles.Select(t => (JsonNode)new JsonArray(t, 0)).ToArray());
            return Response.Text(200, "window.google.ac.h(" + new JsonArray(q, list, new JsonObject { ["k"] = 1 }).ToJsonString() + ")", "text/javascript; charset=utf-8");
        }

        private Response DownSub(Request r)
        {
            var url = r.Q("url");
            if (url == null)
            {
                return Response.NotFound();
            }
            if (r.Path == "/index.php")
            {
                var track = Request.ParseForm(new Uri(url).Query.TrimStart('?'));
                var v = _c.Video(track.GetValueOrDefault("v") ?? "");
                var lang = track.GetValueOrDefault("lang") ?? "";
                if (v == null || !v.Captions.TryGetValue(lang, out var lines))
                {
                    return Response.NotFound();
                }
                var tlang = track.GetValueOrDefault("tlang");
                var sb = new StringBuilder();
                for (var i = 0; i < lines.Count; i++)
                {
                    sb.Append(i + 1).Append("\r\n").Append(SrtTime(i * 3)).Append(" --> ").Append(SrtTime(i * 3 + 3)).Append("\r\n");
                    sb.Append(tlang == null ? lines[i] : "[" + tlang + "] " + lines[i]).Append("\r\n\r\n");
                }
                return Response.Text(200, sb.ToString());
            }
            var video = _c.Video(Request.ParseForm(new Uri(url).Query.TrimStart('?')).GetValueOrDefault("v") ?? "");
            if (r.Path != "/" || video == null)
            {
                return Response.NotFound();
            }
            var html = new StringBuilder("<html><head><title>DownSub</title></head><body><h2>" + H(video.Title) + "</h2>");
            foreach (var lang in video.Captions.Keys)
            {
                html.Append(Track(video, "lang=" + lang + "&v=" + video.Id, lang));
            }
            if (video.Captions.ContainsKey("en"))
            {
                foreach (var t in new[] { "fr", "vi" }.Where(t => !video.Captions.ContainsKey(t)))
                {
                    html.Append(Track(video, "lang=en&v=" + video.Id + "&tlang=" + t, t + " auto"));
                }
            }
            return Response.Html(html.Append("</body></html>").ToString());
        }

        private static string Track(VideoInfo v, string query, string label)
        {
            var track = Uri.EscapeDataString("http://downsub.com/track?" + query);
            return "<p><b>" + label + "</b> <a href=\"index.php?title=" + Uri.EscapeDataString(v.Title) + "&url=" + track + "\">>>Download</a></p>";
        }

        private static string SrtTime(int seconds)
        {
            return TimeSpan.FromSeconds(seconds).ToString(@"hh\:mm\:ss") + ",000";
        }

        private Response SignIn(Request r)
        {
            if (!r.Path.StartsWith("/o/oauth2") || !r.Path.EndsWith("/auth"))
            {
                return Response.NotFound();
            }
            var code = "4/" + _c.NewId("0A", 30);
            _c.Codes[code] = _c.User.ChannelId;
            return Response.Html("<html><head><title>Success code=" + code + "</title></head><body><p>Please copy this code, switch to your application and paste it there:</p><input id=\"code\" type=\"text\" readonly=\"readonly\" value=\"" + code + "\"></body></html>");
        }

        private Response Token(Request r)
        {
            var form = Request.ParseForm(r.Text);
            string user = null;
            string refresh = null;
            switch (form.GetValueOrDefault("grant_type"))
            {
                case "authorization_code":
                    var code = form.GetValueOrDefault("code") ?? "";
                    if (_c.Codes.Remove(code, out user))
                    {
                        refresh = "1//" + _c.NewId("0g", 40);
                        _c.RefreshTokens[refresh] = user;
                    }
                    break;
                case "refresh_token":
                    _c.RefreshTokens.TryGetValue(form.GetValueOrDefault("refresh_token") ?? "", out user);
                    break;
            }
            if (user == null)
            {
                return Response.Json("{\"error\":\"invalid_grant\",\"error_description\":\"Bad Request\"}", 400);
            }
            var access = "ya29." + _c.NewId("a0", 48);
            _c.AccessTokens[access] = user;
            var o = new JsonObject { ["access_token"] = access, ["expires_in"] = 3599, ["token_type"] = "Bearer", ["scope"] = "https://www.googleapis.com/auth/youtube" };
            if (refresh != null)
            {
                o["refresh_token"] = refresh;
            }
            return Response.Json(o.ToJsonString());
        }

        private string UserOf(Request r)
        {
            var auth = r.Header("Authorization");
            if (auth != null && auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) && _c.AccessTokens.TryGetValue(auth.Substring(7).Trim(), out var user))
            {
                return user;
            }
            return null;
        }

        private Response Image(Request r)
        {
            var parts = r.Path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            var known = r.Host == "yt3.ggpht.com" ? parts.Length > 0 && _c.Channel(parts[0]) != null : parts.Length == 3 && parts[0] == "vi" && _c.Video(parts[1]) != null;
            return known ? new Response { ContentType = "image/gif", Body = Gif } : Response.NotFound();
        }

        private static readonly Dictionary<int, (string Mime, int Size)> Itags = new Dictionary<int, (string, int)>
        {
            [18] = ("video/mp4", 6000),
            [22] = ("video/mp4", 12000),
            [160] = ("video/mp4", 2000),
            [133] = ("video/mp4", 4000),
            [134] = ("video/mp4", 6000),
            [135] = ("video/mp4", 8000),
            [136] = ("video/mp4", 10000),
            [140] = ("audio/mp4", 3000),
        };

        private static bool Muxed(int itag)
        {
            return itag == 18 || itag == 22;
        }

        private static string StreamUrl(VideoInfo v, int itag)
        {
            return "https://r1---sn-standin.googlevideo.com/videoplayback?id=" + v.Id + "&itag=" + itag + "&mime=" + Uri.EscapeDataString(Itags[itag].Mime) + "&signature=" + v.Id.Length + itag;
        }

        private static byte[] MediaBytes(VideoInfo v, int itag)
        {
            var data = new byte[Itags[itag].Size];
            var head = Encoding.ASCII.GetBytes("\0\0\0\u0018ftypmp42\0\0\0\0mp42isom\0\0\0\u0074moov\0\0\0\u006cmvhd");
            Buffer.BlockCopy(head, 0, data, 0, head.Length);
            var mvhd = data.AsSpan(head.Length);
            BinaryPrimitives.WriteInt32BigEndian(mvhd.Slice(12), 1000);
            BinaryPrimitives.WriteInt32BigEndian(mvhd.Slice(16), v.Duration * 1000);
            BinaryPrimitives.WriteInt32BigEndian(mvhd.Slice(20), 0x10000);
            BinaryPrimitives.WriteInt16BigEndian(mvhd.Slice(24), 0x100);
            BinaryPrimitives.WriteInt32BigEndian(mvhd.Slice(36), 0x10000);
            BinaryPrimitives.WriteInt32BigEndian(mvhd.Slice(52), 0x10000);
            BinaryPrimitives.WriteInt32BigEndian(mvhd.Slice(68), 0x40000000);
            BinaryPrimitives.WriteInt32BigEndian(mvhd.Slice(96), 2);
            BinaryPrimitives.WriteInt32BigEndian(mvhd.Slice(100), data.Length - head.Length - 100);
            Encoding.ASCII.GetBytes("mdat").CopyTo(mvhd.Slice(104));
            uint x = 2166136261;
            foreach (var ch in v.Id + itag)
            {
                x = (x ^ ch) * 16777619;
            }
            for (var i = head.Length + 108; i < data.Length; i++)
            {
                x = x * 1664525 + 1013904223;
                data[i] = (byte)(x >> 24);
            }
            return data;
        }

        private Response Media(Request r)
        {
            var v = _c.Video(r.Q("id") ?? "");
            if (r.Path != "/videoplayback" || v == null || !int.TryParse(r.Q("itag"), out var itag) || !v.Itags.Contains(itag))
            {
                return Response.NotFound();
            }
            var data = MediaBytes(v, itag);
            var res = new Response { ContentType = Itags[itag].Mime, Body = data }.With("Accept-Ranges", "bytes");
            var range = r.Header("Range");
            if (range != null && range.StartsWith("bytes="))
            {
                var ab = range.Substring(6).Split(',')[0].Split('-');
                long.TryParse(ab[0], out var a);
                var b = ab.Length > 1 && long.TryParse(ab[1], out var e) ? Math.Min(e, data.Length - 1) : data.Length - 1;
                if (a >= data.Length || a > b)
                {
                    return new Response { Status = 416 }.With("Content-Range", "bytes */" + data.Length);
                }
                res.Status = 206;
                res.Body = data.Skip((int)a).Take((int)(b - a + 1)).ToArray();
                res.With("Content-Range", "bytes " + a + "-" + b + "/" + data.Length);
            }
            return res;
        }

        private static string H(string s)
        {
            return (s ?? "").Replace("<", "").Replace(">", "").Replace("\"", "").Replace("&", "and");
        }
    }
}
