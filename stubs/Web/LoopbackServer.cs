// Stand-in for the outside web servers the game downloads from or posts to (bonus CSV host,
// spreadsheet export, SMS gateway, image upload): one small HTTP server on 127.0.0.1 (a free port)
// for tests and tries. It serves files from a folder and those a test puts, takes the SMS gateway's
// message call and the image upload, and records every request it receives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Stubs.Web
{
	public sealed class LoopbackRequest
	{
		public string Method;
		/// <summary>Path and query, as sent.</summary>
		public string Path;
		public Dictionary<string, string> Headers;
		public byte[] Body;

		public string Text
		{
			get { return Encoding.UTF8.GetString(Body); }
		}
	}

	public sealed class LoopbackServer : IDisposable
	{
		private static readonly Dictionary<string, string> types = new Dictionary<string, string>
		{
			{ ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".png", "image/png" }, { ".json", "application/json" }, { ".csv", "text/csv; charset=utf-8" }
		};
		private readonly HttpListener listener;
		private readonly string root;
		private readonly object gate = new object();
		private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
		private readonly Dictionary<string, (int status, string body)> failures = new Dictionary<string, (int, string)>();
		private readonly List<LoopbackRequest> requests = new List<LoopbackRequest>();
		private int uploads;

		/// <summary>Serves the files under root (none if null) and those put with Put.</summary>
		public LoopbackServer(string root = null)
		{
			this.root = root == null ? null : System.IO.Path.GetFullPath(root);
			for (int attempt = 0; listener == null; attempt++)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				HttpListener candidate = new HttpListener();
				candidate.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try
				{
					candidate.Start();
					listener = candidate;
					BaseUrl = "http://127.0.0.1:" + port + "/";
				}
				catch (HttpListenerException) when (attempt < 5)
				{
					candidate.Close();
				}
			}
			Task.Run(Serve);
		}

		/// <summary>e.g. "http://127.0.0.1:40123/".</summary>
		public string BaseUrl { get; private set; }

		/// <summary>A copy of the requests received so far, oldest first.</summary>
		public List<LoopbackRequest> Requests
		{
			get { lock (gate) return requests.ToList(); }
		}

		/// <summary>Serves the text (UTF-8) on GET of the path (a path with a query: of that path and query only), before any file of the folder.</summary>
		public void Put(string path, string text)
		{
			lock (gate) files[Key(path)] = Encoding.UTF8.GetBytes(text);
		}

		/// <summary>Answers every later request whose path starts with the prefix with this status and body; status 0 ends it.</summary>
		public void Fail(string pathPrefix, int status, string body)
		{
			lock (gate)
			{
				failures.Remove(Key(pathPrefix));
				if (status != 0)
				{
					failures[Key(pathPrefix)] = (status, body ?? string.Empty);
				}
			}
		}

		public void Dispose()
		{
			listener.Close();
		}

		private static string Key(string path)
		{
			return "/" + path.TrimStart('/');
		}

		private async Task Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Handle(context);
				}
				catch (Exception e) when (e is IOException || e is HttpListenerException || e is ObjectDisposedException)
				{
				}
			}
		}

		private void Handle(HttpListenerContext context)
		{
			HttpListenerRequest http = context.Request;
			MemoryStream body = new MemoryStream();
			http.InputStream.CopyTo(body);
			LoopbackRequest request = new LoopbackRequest
			{
				Method = http.HttpMethod,
				Path = http.Url.PathAndQuery,
				Headers = http.Headers.AllKeys.ToDictionary(k => k, k => http.Headers[k], StringComparer.OrdinalIgnoreCase),
				Body = body.ToArray()
			};
			lock (gate) requests.Add(request);
			(int status, string type, byte[] reply) = Answer(request, Uri.UnescapeDataString(http.Url.AbsolutePath));
			context.Response.StatusCode = status;
			context.Response.ContentType = type;
			context.Response.ContentLength64 = reply.Length;
			context.Response.OutputStream.Write(reply, 0, reply.Length);
			context.Response.Close();
		}

		private (int, string, byte[]) Answer(LoopbackRequest request, string path)
		{
			lock (gate)
			{
				KeyValuePair<string, (int status, string body)> failure = failures.FirstOrDefault(f => path.StartsWith(f.Key));
				if (failure.Key != null)
				{
					return Reply(failure.Value.status, failure.Value.body.StartsWith("{") ? "application/json" : "text/plain", failure.Value.body);
				}
			}
			Match message = Regex.Match(path, "^/v1/Account/([^/]+)/Message/?$");
			if (request.Method == "POST" && message.Success)
			{
				return Message(request, message.Groups[1].Value);
			}
			if (request.Method == "POST" && path == "/upload")
			{
				return Upload(request);
			}
			byte[] data = request.Method == "GET" ? Find(Uri.UnescapeDataString(request.Path)) ?? Find(path) : null;
			return data == null ? Reply(404, "text/plain", "Not found") : (200, TypeOf(path), data);
		}

		// The SMS gateway's message call: basic auth whose user is the account id, JSON {src, dst, text},
		// dst holding one or more numbers joined by '<'; one message id per number.
		private (int, string, byte[]) Message(LoopbackRequest request, string authId)
		{
			string auth, user = null;
			if (request.Headers.TryGetValue("Authorization", out auth) && auth.StartsWith("Basic "))
			{
				try
				{
					user = Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))).Split(':')[0];
				}
				catch (FormatException)
				{
				}
			}
			string apiId = Guid.NewGuid().ToString();
			if (user != authId)
			{
				return Json(401, new { api_id = apiId, error = "authentication failed" });
			}
			string[] fields = new string[3];
			try
			{
				using (JsonDocument json = JsonDocument.Parse(request.Body))
				{
					fields = new[] { "src", "dst", "text" }.Select(f => json.RootElement.TryGetProperty(f, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null).ToArray();
				}
			}
			catch (Exception e) when (e is JsonException || e is InvalidOperationException)
			{
			}
			if (fields.Any(string.IsNullOrEmpty))
			{
				return Json(400, new { api_id = apiId, error = "src, dst and text are required" });
			}
			string[] ids = fields[1].Split('<').Select(n => Guid.NewGuid().ToString()).ToArray();
			return Json(202, new { message = "message(s) queued", message_uuid = ids, api_id = apiId });
		}

		// The image upload: the first file part of a multipart form, kept and served at /i/<n><ext>;
		// the answer is its URL as plain text.
		private (int, string, byte[]) Upload(LoopbackRequest request)
		{
			string type;
			request.Headers.TryGetValue("Content-Type", out type);
			Match boundary = Regex.Match(type ?? string.Empty, "boundary=\"?([^\";]+)\"?");
			string form = Encoding.Latin1.GetString(request.Body);
			foreach (string part in boundary.Success ? form.Split("--" + boundary.Groups[1].Value) : new string[0])
			{
				int split = part.IndexOf("\r\n\r\n");
				Match file = Regex.Match(split < 0 ? string.Empty : part.Substring(0, split), "filename=\"?([^\";\r\n]+)\"?");
				if (file.Success && part.EndsWith("\r\n"))
				{
					string extension = System.IO.Path.GetExtension(file.Groups[1].Value);
					string path;
					lock (gate)
					{
						path = "/i/" + ++uploads + (extension.Length > 0 ? extension : ".jpg");
						files[path] = Encoding.Latin1.GetBytes(part.Substring(split + 4, part.Length - split - 6));
					}
					return Reply(200, "text/plain", BaseUrl + path.Substring(1));
				}
			}
			return Reply(400, "text/plain", "Expected a multipart/form-data body with a file");
		}

		private byte[] Find(string path)
		{
			lock (gate)
			{
				if (files.TryGetValue(path, out byte[] data))
				{
					return data;
				}
			}
			string file = root == null ? null : System.IO.Path.GetFullPath(System.IO.Path.Combine(root, path.TrimStart('/')));
			return file != null && file.StartsWith(root + System.IO.Path.DirectorySeparatorChar) && File.Exists(file) ? File.ReadAllBytes(file) : null;
		}

		private static string TypeOf(string path)
		{
			string type;
			return types.TryGetValue(System.IO.Path.GetExtension(path).ToLowerInvariant(), out type) ? type : "text/plain; charset=utf-8";
		}

		private static (int, string, byte[]) Json(int status, object body)
		{
			return (status, "application/json", JsonSerializer.SerializeToUtf8Bytes(body));
		}

		private static (int, string, byte[]) Reply(int status, string type, string body)
		{
			return (status, type, Encoding.UTF8.GetBytes(body));
		}
	}
}
