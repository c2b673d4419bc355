// Stand-in for the Java class library: java.net.HttpURLConnection, over System.Net.HttpWebRequest
using System;
using System.Collections.Generic;
using System.Net;
using java.io;

namespace java.net
{
	public class HttpURLConnection : URLConnection
	{
		private int connectTimeout, readTimeout;
		private string method = "GET";
		private readonly List<KeyValuePair<string, string>> requestProperties = new List<KeyValuePair<string, string>>();
		private ByteArrayOutputStream body;
		private HttpWebResponse response;
		private int responseCode;
		private bool connected;

		internal HttpURLConnection(URL url) : base(url) { }

		public void setConnectTimeout(int timeout)
		{
			connectTimeout = timeout;
		}

		public void setReadTimeout(int timeout)
		{
			readTimeout = timeout;
		}

		// Java has no response cache installed by default, so this changes nothing.
		public void setUseCaches(bool usecaches)
		{
		}

		// The body is buffered by getOutputStream and input is always read, so these change nothing.
		public void setDoInput(bool doinput)
		{
		}

		public void setDoOutput(bool dooutput)
		{
		}

		public void setRequestMethod(string method)
		{
			this.method = method;
		}

		public void addRequestProperty(string key, string value)
		{
			requestProperties.Add(new KeyValuePair<string, string>(key, value));
		}

		public void setRequestProperty(string key, string value)
		{
			requestProperties.RemoveAll(p => string.Equals(p.Key, key, StringComparison.OrdinalIgnoreCase));
			addRequestProperty(key, value);
		}

		// The body is kept until the exchange, so it is sent without a close or flush.
		public OutputStream getOutputStream()
		{
			return body ?? (body = new ByteArrayOutputStream());
		}

		// -1 when the reply is not valid HTTP; other codes are returned, not thrown.
		public int getResponseCode()
		{
			if (!connected)
			{
				try
				{
					exchange();
				}
				catch (global::System.Exception e) when (IOException.isIO(e))
				{
					throw IOException.of(e);
				}
				connected = true;
			}
			return responseCode;
		}

		// Same-protocol redirects are followed as Java does: up to 20, and POST turns into GET except on 307.
		private void exchange()
		{
			URL target = url;
			string verb = method;
			byte[] data = body?.toByteArray();
			for (int redirects = 0; ; redirects++)
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(target.uri);
				request.AllowAutoRedirect = false;
				request.Method = verb;
				request.Timeout = connectTimeout == 0 || readTimeout == 0 ? -1 : connectTimeout + readTimeout;
				request.ReadWriteTimeout = readTimeout == 0 ? -1 : readTimeout;
				request.ServicePoint.Expect100Continue = false;
				request.ServicePoint.ConnectionLimit = int.MaxValue;
				foreach (KeyValuePair<string, string> p in requestProperties)
				{
					switch (p.Key.ToLowerInvariant())
					{
						case "content-type": request.ContentType = p.Value; break;
						case "user-agent": request.UserAgent = p.Value; break;
						case "accept": request.Accept = request.Accept == null ? p.Value : request.Accept + ", " + p.Value; break;
						case "referer": request.Referer = p.Value; break;
						case "range":
							string[] range = p.Value.Substring("bytes=".Length).Split('-');
							if (range[1].Length == 0)
								request.AddRange(long.Parse(range[0]));
							else
								request.AddRange(long.Parse(range[0]), long.Parse(range[1]));
							break;
						default: request.Headers.Add(p.Key, p.Value); break;
					}
				}
				if (data != null)
				{
					request.ContentLength = data.Length;
					using (global::System.IO.Stream s = request.GetRequestStream())
						s.Write(data, 0, data.Length);
				}
				try
				{
					response = (HttpWebResponse)request.GetResponse();
				}
				catch (WebException e) when (e.Response is HttpWebResponse r)
				{
					response = r;
				}
				catch (WebException e) when (e.Status == WebExceptionStatus.ServerProtocolViolation)
				{
					responseCode = -1;
					return;
				}
				responseCode = (int)response.StatusCode;
				string location = response.Headers["Location"];
				if (responseCode < 300 || responseCode > 307 || responseCode == 304 || responseCode == 305 || responseCode == 306 || location == null)
					return;
				URL next = new URL(target, location);
				if (next.protocol != target.protocol)
					return;
				if (redirects == 20)
					throw new IOException("Server redirected too many times (20)");
				response.Close();
				if (verb == "POST" && responseCode != 307)
				{
					verb = "GET";
					data = null;
				}
				target = next;
			}
		}

		// Throws for status >= 400; the body is then in getErrorStream().
		public InputStream getInputStream()
		{
			int code = getResponseCode();
			if (code >= 400 || response == null)
				throw new IOException("Server returned HTTP response code: " + code + " for URL: " + url);
			return new ResponseInputStream(response);
		}

		public InputStream getErrorStream()
		{
			return connected && responseCode >= 400 ? new ResponseInputStream(response) : null;
		}

		// Header names map to lists of values; the status line is under the null key.
		public java.util.Map getHeaderFields()
		{
			java.util.HashMap fields = new java.util.HashMap();
			if (response == null)
				return fields;
			fields.put(null, list("HTTP/" + response.ProtocolVersion + " " + responseCode + " " + response.StatusDescription));
			WebHeaderCollection headers = response.Headers;
			for (int i = 0; i < headers.Count; i++)
				fields.put(headers.GetKey(i), list(headers.GetValues(i)));
			return fields;
		}

		// Like Java, a failed exchange gives null here rather than an exception.
		public string getHeaderField(string name)
		{
			try
			{
				getResponseCode();
			}
			catch (IOException)
			{
				return null;
			}
			return response?.Headers[name];
		}

		public int getContentLength()
		{
			return int.TryParse(getHeaderField("Content-Length"), out int length) ? length : -1;
		}

		public string getContentType()
		{
			return getHeaderField("Content-Type");
		}

		public void disconnect()
		{
			response?.Close();
		}

		private static java.util.List list(params string[] values)
		{
			java.util.ArrayList l = new java.util.ArrayList();
			foreach (string v in values)
				l.add(v);
			return l;
		}

		private sealed class ResponseInputStream : InputStream
		{
			internal ResponseInputStream(HttpWebResponse response) : base(response.GetResponseStream()) { }
		}
	}
}
