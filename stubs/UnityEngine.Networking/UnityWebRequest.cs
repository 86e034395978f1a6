// Stand-in for UnityEngine.Networking (UnityWebRequest and its handlers), written from the game's calls (real HTTP through HttpClient).
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;

        public byte[] data { get { return m_Data; } }
        public string contentType { get; set; }

        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            m_Data = data;
            contentType = "application/octet-stream";
        }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;

        public bool isDone { get; internal set; }
        public byte[] data { get { return m_Data; } }
        public string text { get { return m_Data == null ? null : HttpTransport.Text(m_Data); } }

        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public DownloadHandlerBuffer() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbCREATE = "CREATE";
        public const string kHttpVerbDELETE = "DELETE";

        private readonly List<KeyValuePair<string, string>> m_Headers = new List<KeyValuePair<string, string>>();
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private HttpResult m_Result;
        private UnityWebRequestAsyncOperation m_Operation;

        public UnityWebRequest(string url)
        {
            this.url = url;
            method = kHttpVerbGET;
        }

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public bool isDone { get { return m_Result != null; } }
        public long responseCode { get { return m_Result != null ? m_Result.Code : -1; } }
        public bool isNetworkError { get { return m_Result != null && m_Result.Error != null; } }
        public bool isHttpError { get { return m_Result != null && m_Result.Error == null && m_Result.Code >= 400; } }
        public bool isError { get { return isNetworkError; } }

        public string error
        {
            get
            {
                if (m_Result == null)
                    return null;
                if (m_Result.Error != null)
                    return m_Result.Error;
                if (m_Result.Code >= 400)
                    return HttpTransport.StatusLine(m_Result.Code, m_Result.Reason);
                return null;
            }
        }

        /// <summary>
        /// Unlike Unity, which throws once the request has been sent, this stub lets headers change
        /// after SendWebRequest; such changes never reach the request, because SendWebRequest
        /// copies the list when it sends.
        /// </summary>
        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            m_Headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            m_Headers.Add(new KeyValuePair<string, string>(name, value));
        }

        // Sends once; the operation is done when the answer reaches the frame loop.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");
            m_Operation = new UnityWebRequestAsyncOperation();
            m_Operation.webRequest = this;

            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>(m_Headers);
            byte[] body = uploadHandler != null ? uploadHandler.data : null;
            if (body != null && uploadHandler.contentType != null
                && !headers.Exists(h => string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)))
                headers.Add(new KeyValuePair<string, string>("Content-Type", uploadHandler.contentType));
            HttpTransport.Send(method, url, body, headers, m_Cancel.Token, Finish);
            return m_Operation;
        }

        private void Finish(HttpResult result)
        {
            m_Result = result;
            if (downloadHandler != null)
            {
                downloadHandler.m_Data = result.Data;
                downloadHandler.isDone = true;
            }
            m_Operation.isDone = true;
        }

        /// <summary>
        /// Unlike Unity, which by default also disposes the upload and download handlers, this only
        /// cancels a pending request and leaves both handlers as they are.
        /// </summary>
        public void Dispose()
        {
            m_Cancel.Cancel();
        }
    }
}
