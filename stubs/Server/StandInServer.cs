// Stand-in for every remote server the app talks to: a local HTTP/HTTPS proxy that answers from an in-memory catalog.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PerfectTube.Stubs.Server
{
    public sealed class StandInServer : IDisposable
    {
        private static readonly object s_caLock = new object();
        private static X509Certificate2 s_ca;
        private static int s_instances;

        private readonly TcpListener _listener;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private readonly ConcurrentDictionary<string, X509Certificate2> _certs = new ConcurrentDictionary<string, X509Certificate2>();
        private readonly ConcurrentDictionary<TcpClient, bool> _clients = new ConcurrentDictionary<TcpClient, bool>();
        private readonly Router _router;
        private readonly IWebProxy _oldProxy;
        private readonly IWebProxy _oldWebProxy;
        private bool _disposed;

        public string BaseUrl { get; }

        public Catalog State { get; }

        private StandInServer()
        {
            State = Catalog.Load(Path.Combine(AppContext.BaseDirectory, "catalog.json"));
            _listener = new TcpListener(IPAddress.Loopback, 0);
            _listener.Start();
            BaseUrl = "http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port;
            _router = new Router(State);
            lock (s_caLock)
            {
                s_ca ??= CreateCa();
                if (s_instances++ == 0)
                {
                    using var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
                    store.Open(OpenFlags.ReadWrite);
                    store.Add(X509CertificateLoader.LoadCertificate(s_ca.RawData));
                }
            }
            _oldProxy = HttpClient.DefaultProxy;
            _oldWebProxy = WebRequest.DefaultWebProxy;
            var proxy = new WebProxy(BaseUrl);
            HttpClient.DefaultProxy = proxy;
            WebRequest.DefaultWebProxy = proxy;
            _ = AcceptLoop();
        }

        public static StandInServer Start()
        {
            return new StandInServer();
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            _stop.Cancel();
            _listener.Stop();
            foreach (var client in _clients.Keys)
            {
                client.Dispose();
            }
            HttpClient.DefaultProxy = _oldProxy;
            WebRequest.DefaultWebProxy = _oldWebProxy;
            lock (s_caLock)
            {
                if (--s_instances == 0)
                {
                    using var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
                    store.Open(OpenFlags.ReadWrite);
                    store.Remove(s_ca);
                }
            }
        }

        private static X509Certificate2 CreateCa()
        {
            var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var req = new CertificateRequest("CN=Perfect Tube Stand-in CA", key, HashAlgorithmName.SHA256);
            req.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
            req.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(req.PublicKey, false));
            return req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
        }

        private X509Certificate2 CertFor(string host)
        {
            return _certs.GetOrAdd(host, h =>
            {
                var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
                var req = new CertificateRequest("CN=" + h, key, HashAlgorithmName.SHA256);
                var san = new SubjectAlternativeNameBuilder();
                san.AddDnsName(h);
                req.CertificateExtensions.Add(san.Build());
                req.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
                req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                req.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(s_ca, true, false));
                var serial = new byte[12];
                RandomNumberGenerator.Fill(serial);
                serial[0] &= 0x7f;
                using var cert = req.Create(s_ca, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1), serial);
                using var withKey = cert.CopyWithPrivateKey(key);
                return X509CertificateLoader.LoadPkcs12(withKey.Export(X509ContentType.Pkcs12), null);
            });
        }

        private async Task AcceptLoop()
        {
            while (!_stop.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync(_stop.Token);
                }
                catch
                {
                    return;
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        private async Task Serve(TcpClient client)
        {
            _clients[client] = true;
            using (client)
            {
                try
                {
                    Stream stream = client.GetStream();
                    var reader = new HttpReader(stream);
                    string tunnelHost = null;
                    while (!_stop.IsCancellationRequested)
                    {
                        var req = await reader.ReadRequest(tunnelHost);
                        if (req == null)
                        {
                            return;
                        }
                        if (req.Method == "CONNECT")
                        {
                            tunnelHost = req.Host;
                            await Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
                            var ssl = new SslStream(stream);
                            await ssl.AuthenticateAsServerAsync(new SslServerAuthenticationOptions
                            {
                                ServerCertificate = CertFor(tunnelHost),
                                ApplicationProtocols = new List<SslApplicationProtocol> { SslApplicationProtocol.Http11 },
                            }, _stop.Token);
                            stream = ssl;
                            reader = new HttpReader(stream);
                            continue;
                        }
                        if (req.Expect100)
                        {
                            await Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                        }
                        await req.ReadBody(reader);
                        Response res;
                        try
                        {
                            res = _router.Handle(req);
                        }
                        catch (Exception e)
                        {
                            res = Response.Text(500, e.Message);
                        }
                        await Write(stream, res.Serialize(req.Method == "HEAD"));
                        if (req.Close)
                        {
                            return;
                        }
                    }
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is AuthenticationException || e is OperationCanceledException || e is ObjectDisposedException)
                {
                }
                finally
                {
                    _clients.TryRemove(client, out _);
                }
            }
        }

        private static async Task Write(Stream s, byte[] data)
        {
            await s.WriteAsync(data);
            await s.FlushAsync();
        }
    }

    internal sealed class HttpReader
    {
        private readonly Stream _s;
        private readonly byte[] _buf = new byte[16384];
        private int _pos;
        private int _len;

        public HttpReader(Stream s)
        {
            _s = s;
        }

        private async Task<bool> Fill()
        {
            _pos = 0;
            _len = await _s.ReadAsync(_buf, 0, _buf.Length);
            return _len > 0;
        }

        public async Task<string> ReadLine()
        {
            var sb = new StringBuilder();
            while (true)
            {
                if (_pos >= _len && !await Fill())
                {
                    return sb.Length == 0 ? null : sb.ToString();
                }
                var c = (char)_buf[_pos++];
                if (c == '\n')
                {
                    return sb.ToString().TrimEnd('\r');
                }
                sb.Append(c);
            }
        }

        public async Task<byte[]> ReadBytes(int n)
        {
            var data = new byte[n];
            var got = 0;
            while (got < n)
            {
                if (_pos >= _len && !await Fill())
                {
                    throw new IOException("connection closed");
                }
                var k = Math.Min(n - got, _len - _pos);
                Buffer.BlockCopy(_buf, _pos, data, got, k);
                _pos += k;
                got += k;
            }
            return data;
        }

        public async Task<Request> ReadRequest(string tunnelHost)
        {
            var line = await ReadLine();
            while (line == "")
            {
                line = await ReadLine();
            }
            if (line == null)
            {
                return null;
            }
            var parts = line.Split(' ');
            var req = new Request { Method = parts[0].ToUpperInvariant() };
            string h;
            while (!string.IsNullOrEmpty(h = await ReadLine()))
            {
                var i = h.IndexOf(':');
                if (i > 0)
                {
                    req.Headers[h.Substring(0, i).Trim()] = h.Substring(i + 1).Trim();
                }
            }
            var target = parts.Length > 1 ? parts[1] : "/";
            if (req.Method == "CONNECT")
            {
                req.Host = target.Split(':')[0].ToLowerInvariant();
                return req;
            }
            if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                var u = new Uri(target);
                req.Scheme = u.Scheme;
                req.Host = u.Host.ToLowerInvariant();
                target = u.PathAndQuery;
            }
            else if (tunnelHost != null)
            {
                req.Scheme = "https";
                req.Host = tunnelHost;
            }
            else
            {
                req.Scheme = "http";
                req.Direct = true;
                req.Host = (req.Header("Host") ?? "127.0.0.1").Split(':')[0].ToLowerInvariant();
            }
            req.SetTarget(target);
            return req;
        }

        public async Task<byte[]> ReadChunked()
        {
            var ms = new MemoryStream();
            while (true)
            {
                var size = Convert.ToInt32((await ReadLine()).Split(';')[0].Trim(), 16);
                if (size == 0)
                {
                    while (!string.IsNullOrEmpty(await ReadLine()))
                    {
                    }
                    return ms.ToArray();
                }
                ms.Write(await ReadBytes(size));
                await ReadLine();
            }
        }
    }

    internal sealed class Request
    {
        public string Method;
        public string Scheme;
        public string Host;
        public string Path;
        public string RawQuery = "";
        public bool Direct;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> Query = new Dictionary<string, string>();
        public byte[] Body = Array.Empty<byte>();

        public bool Expect100 => string.Equals(Header("Expect"), "100-continue", StringComparison.OrdinalIgnoreCase);

        public bool Close => string.Equals(Header("Connection"), "close", StringComparison.OrdinalIgnoreCase) || string.Equals(Header("Proxy-Connection"), "close", StringComparison.OrdinalIgnoreCase);

        public string Text => Encoding.UTF8.GetString(Body);

        public string Header(string name)
        {
            return Headers.TryGetValue(name, out var v) ? v : null;
        }

        public string Q(string key)
        {
            return Query.TryGetValue(key, out var v) ? v : null;
        }

        public void SetTarget(string target)
        {
            var q = target.IndexOf('?');
            Path = Uri.UnescapeDataString(q < 0 ? target : target.Substring(0, q));
            RawQuery = q < 0 ? "" : target.Substring(q + 1);
            Query = ParseForm(RawQuery);
        }

        public static Dictionary<string, string> ParseForm(string s)
        {
            var d = new Dictionary<string, string>();
            foreach (var pair in s.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var i = pair.IndexOf('=');
                var k = Decode(i < 0 ? pair : pair.Substring(0, i));
                if (k.StartsWith("amp;"))
                {
                    k = k.Substring(4);
                }
                d[k] = i < 0 ? "" : Decode(pair.Substring(i + 1));
            }
            return d;
        }

        private static string Decode(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        public async Task ReadBody(HttpReader reader)
        {
            if (string.Equals(Header("Transfer-Encoding"), "chunked", StringComparison.OrdinalIgnoreCase))
            {
                Body = await reader.ReadChunked();
            }
            else if (int.TryParse(Header("Content-Length"), out var n) && n > 0)
            {
                Body = await reader.ReadBytes(n);
            }
            if (string.Equals(Header("Content-Encoding"), "gzip", StringComparison.OrdinalIgnoreCase) && Body.Length > 0)
            {
                using var gz = new GZipStream(new MemoryStream(Body), CompressionMode.Decompress);
                var ms = new MemoryStream();
                gz.CopyTo(ms);
                Body = ms.ToArray();
            }
        }
    }

    internal sealed class Response
    {
        public int Status = 200;
        public string ContentType = "text/plain; charset=utf-8";
        public byte[] Body = Array.Empty<byte>();
        public List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();

        public static Response Text(int status, string text, string type = "text/plain; charset=utf-8")
        {
            return new Response { Status = status, ContentType = type, Body = Encoding.UTF8.GetBytes(text) };
        }

        public static Response Html(string html)
        {
            return Text(200, html, "text/html; charset=utf-8");
        }

        public static Response Json(string json, int status = 200)
        {
            return Text(status, json, "application/json; charset=utf-8");
        }

        public static Response NotFound()
        {
            return Text(404, "Not Found");
        }

        public static Response NoContent()
        {
            return new Response { Status = 204, ContentType = null };
        }

        public Response With(string name, string value)
        {
            Headers.Add(new KeyValuePair<string, string>(name, value));
            return this;
        }

        public byte[] Serialize(bool head)
        {
            var sb = new StringBuilder();
            sb.Append("HTTP/1.1 ").Append(Status).Append(' ').Append(Reason(Status)).Append("\r\n");
            if (ContentType != null)
            {
                sb.Append("Content-Type: ").Append(ContentType).Append("\r\n");
            }
            sb.Append("Content-Length: ").Append(Body.Length).Append("\r\n");
            foreach (var h in Headers)
            {
                sb.Append(h.Key).Append(": ").Append(h.Value).Append("\r\n");
            }
            sb.Append("\r\n");
            var head0 = Encoding.ASCII.GetBytes(sb.ToString());
            if (head || Status == 204 || Status == 304)
            {
                return head0;
            }
            var all = new byte[head0.Length + Body.Length];
            Buffer.BlockCopy(head0, 0, all, 0, head0.Length);
            Buffer.BlockCopy(Body, 0, all, head0.Length, Body.Length);
            return all;
        }

        private static string Reason(int status)
        {
            switch (status)
            {
                case 200: return "OK";
                case 204: return "No Content";
                case 206: return "Partial Content";
                case 308: return "Resume Incomplete";
                case 400: return "Bad Request";
                case 401: return "Unauthorized";
                case 403: return "Forbidden";
                case 404: return "Not Found";
                case 416: return "Range Not Satisfiable";
                default: return "Error";
            }
        }
    }
}
