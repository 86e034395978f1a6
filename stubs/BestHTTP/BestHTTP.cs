// Stand-in for BestHTTP (HTTPRequest / HTTPResponse), written from the game's calls; real HTTP through System.Net.Http.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
	/// <summary>
	/// Only Get and Post are defined in this stub, while BestHTTP's enum also has Head, Put,
	/// Delete, Patch, Merge and Options.
	/// </summary>
	public enum HTTPMethods
	{
		Get,
		Post
	}

	/// <summary>
	/// BestHTTP also has the Queued and Aborted states, which this stub lacks, so a request here
	/// goes straight from Initial to Processing and never ends as Aborted.
	/// </summary>
	public enum HTTPRequestStates
	{
		Initial,
		Processing,
		Finished,
		Error,
		ConnectionTimedOut,
		TimedOut
	}

	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public class HTTPRequest
	{
		private static readonly HttpRequestOptionsKey<TimeSpan> ConnectTimeoutKey = new HttpRequestOptionsKey<TimeSpan>("BestHTTP.ConnectTimeout");
		private static readonly HttpClient Client = CreateClient();

		private readonly Uri uri;
		private readonly HTTPMethods methodType;
		private readonly OnRequestFinishedDelegate callback;
		private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
		private volatile HTTPRequestStates state = HTTPRequestStates.Initial;
		private volatile HTTPResponse response;

		public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
			: this(uri, HTTPMethods.Get, callback)
		{
		}

		public HTTPRequest(Uri uri, HTTPMethods methodType)
			: this(uri, methodType, null)
		{
		}

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			this.uri = uri;
			this.methodType = methodType;
			this.callback = callback;
			Timeout = TimeSpan.FromSeconds(60);
			ConnectTimeout = TimeSpan.FromSeconds(20);
		}

		/// <summary>The body to send as it is; when null the added fields are sent as a form.</summary>
		public byte[] RawData { get; set; }

		/// <summary>Time allowed for the whole request once it is sent.</summary>
		public TimeSpan Timeout { get; set; }

		/// <summary>Time allowed to open the connection.</summary>
		public TimeSpan ConnectTimeout { get; set; }

		public HTTPRequestStates State
		{
			get { return state; }
		}

		public HTTPResponse Response
		{
			get { return response; }
		}

		/// <summary>What went wrong when the state is Error, TimedOut or ConnectionTimedOut.</summary>
		public Exception Exception { get; private set; }

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
		}

		public void AddHeader(string name, string value)
		{
			headers.Add(new KeyValuePair<string, string>(name, value));
		}

		/// <summary>Starts the request on a background task; the callback runs on the frame loop.</summary>
		public HTTPRequest Send()
		{
			if (state == HTTPRequestStates.Processing)
			{
				return this;
			}
			state = HTTPRequestStates.Processing;
			response = null;
			Exception = null;
			EngineLoop.BeginWork();
			Task.Run(Run);
			return this;
		}

		private async Task Run()
		{
			Exception error = null;
			HTTPRequestStates final;
			try
			{
				// Facebook's profile pictures come from the sign-in stand-in
				byte[] picture = Facebook.Unity.FBStandIn.GraphPicture(uri);
				// BestHTTP sends to any host, but this stub reaches only loopback addresses and
				// the pictures handed out above. Any other host throws here, so the request ends
				// in Error with a null response.
				if (!(uri.IsAbsoluteUri && uri.IsLoopback) && picture == null)
				{
					throw new HttpRequestException("outside address not reached: " + uri.Host);
				}
				if (picture != null)
				{
					response = new HTTPResponse(200, picture);
					final = HTTPRequestStates.Finished;
				}
				else
				using (var message = BuildMessage())
				using (var cts = Timeout > TimeSpan.Zero ? new CancellationTokenSource(Timeout) : new CancellationTokenSource())
				{
					try
					{
						using (var answer = await Client.SendAsync(message, HttpCompletionOption.ResponseContentRead, cts.Token).ConfigureAwait(false))
						{
							byte[] data = await answer.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
							response = new HTTPResponse((int)answer.StatusCode, data);
						}
						final = HTTPRequestStates.Finished;
					}
					catch (OperationCanceledException e) when (cts.IsCancellationRequested)
					{
						error = e;
						final = HTTPRequestStates.TimedOut;
					}
				}
			}
			catch (Exception e) when (FindConnectTimeout(e))
			{
				error = e;
				final = HTTPRequestStates.ConnectionTimedOut;
			}
			catch (Exception e)
			{
				error = e;
				final = HTTPRequestStates.Error;
			}
			Exception = error;
			state = final;
			EngineLoop.Post(() => Finish(error));
			EngineLoop.EndWork();
		}

		private void Finish(Exception error)
		{
			if (error != null)
			{
				Debug.LogWarning("HTTPRequest " + uri + " ended " + state + ": " + error.Message);
			}
			if (callback != null)
			{
				callback(this, response);
			}
		}

		private HttpRequestMessage BuildMessage()
		{
			var message = new HttpRequestMessage(methodType == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, uri);
			message.Options.Set(ConnectTimeoutKey, ConnectTimeout);
			HttpContent content = null;
			if (RawData != null)
			{
				content = new ByteArrayContent(RawData);
			}
			else if (fields.Count > 0)
			{
				content = new FormUrlEncodedContent(fields);
			}
			foreach (var header in headers)
			{
				if (IsContentHeader(header.Key))
				{
					if (content != null)
					{
						content.Headers.Remove(header.Key);
						content.Headers.TryAddWithoutValidation(header.Key, header.Value);
					}
				}
				else
				{
					message.Headers.Remove(header.Key);
					message.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}
			message.Content = content;
			return message;
		}

		private static bool IsContentHeader(string name)
		{
			return name.StartsWith("Content-", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>Only this machine's loopback addresses are reached; any other host ends in Error.</summary>
		private static bool FindConnectTimeout(Exception e)
		{
			for (Exception x = e; x != null; x = x.InnerException)
			{
				if (x is ConnectTimeoutException)
				{
					return true;
				}
			}
			return false;
		}

		private static HttpClient CreateClient()
		{
			var handler = new SocketsHttpHandler
			{
				UseProxy = false,
				AllowAutoRedirect = true,
				ConnectCallback = async (context, token) =>
				{
					TimeSpan limit;
					if (!context.InitialRequestMessage.Options.TryGetValue(ConnectTimeoutKey, out limit))
					{
						limit = TimeSpan.FromSeconds(20);
					}
					using (var connectCts = CancellationTokenSource.CreateLinkedTokenSource(token))
					{
						if (limit > TimeSpan.Zero)
						{
							connectCts.CancelAfter(limit);
						}
						var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
						try
						{
							await socket.ConnectAsync(context.DnsEndPoint, connectCts.Token).ConfigureAwait(false);
							return new NetworkStream(socket, true);
						}
						catch (OperationCanceledException) when (!token.IsCancellationRequested)
						{
							socket.Dispose();
							throw new ConnectTimeoutException();
						}
						catch
						{
							socket.Dispose();
							throw;
						}
					}
				}
			};
			return new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
		}

		private sealed class ConnectTimeoutException : Exception
		{
			public ConnectTimeoutException()
				: base("connection timed out")
			{
			}
		}
	}

	public class HTTPResponse
	{
		private string text;

		internal HTTPResponse(int statusCode, byte[] data)
		{
			StatusCode = statusCode;
			Data = data ?? new byte[0];
		}

		public int StatusCode { get; private set; }

		public byte[] Data { get; private set; }

		/// <summary>2xx answers and 304.</summary>
		public bool IsSuccess
		{
			get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; }
		}

		public string DataAsText
		{
			get
			{
				if (text == null)
				{
					text = Encoding.UTF8.GetString(Data);
				}
				return text;
			}
		}

		/// <summary>The body decoded as an image (a new texture each time).</summary>
		public Texture2D DataAsTexture2D
		{
			get
			{
				var texture = new Texture2D(0, 0);
				texture.LoadImage(Data);
				return texture;
			}
		}
	}
}
