// Stands in for FirebaseStorage.net (not served here): resolves Child(..) paths against a storage root and checks the object exists.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Firebase.Storage
{
    /// <summary>
    /// Download URLs are built from FIREBASE_STORAGE_URL, or a localhost default, plus the escaped
    /// Child names, ignoring StorageBucket and adding no token. They are returned once a GET to
    /// them succeeds, instead of coming from Google's storage API.
    /// </summary>
    public class FirebaseStorage
    {
        public FirebaseStorage(string storageBucket)
        {
            StorageBucket = storageBucket;
        }

        public string StorageBucket { get; }

        public FirebaseStorageReference Child(string childRoot) => new FirebaseStorageReference(childRoot);
    }

    public class FirebaseStorageReference
    {
        private static readonly HttpClient _client = new HttpClient();
        private readonly List<string> _children = new List<string>();

        internal FirebaseStorageReference(string childRoot)
        {
            _children.Add(childRoot);
        }

        public FirebaseStorageReference Child(string name)
        {
            _children.Add(name);
            return this;
        }

        public async Task<string> GetDownloadUrlAsync()
        {
            var root = Environment.GetEnvironmentVariable("FIREBASE_STORAGE_URL");
            if (string.IsNullOrEmpty(root))
            {
                root = "http://localhost:5080/storage/";
            }

            var path = string.Join("/", _children.Select(Uri.EscapeDataString));
            var url = new Uri(new Uri(root.TrimEnd('/') + "/"), path).AbsoluteUri;
            HttpResponseMessage response;
            try
            {
                response = await _client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
            }
            catch (Exception ex)
            {
                throw new FirebaseStorageException(url, default, ex);
            }

            using (response)
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new FirebaseStorageException(url, response.StatusCode, null);
                }
            }

            return url;
        }
    }

    public class FirebaseStorageException : Exception
    {
        public FirebaseStorageException(string requestUrl, HttpStatusCode statusCode, Exception innerException)
            : base($"Firebase storage request to {requestUrl} failed ({(innerException == null ? ((int)statusCode).ToString() : "unreachable")}).", innerException)
        {
            RequestUrl = requestUrl;
            StatusCode = statusCode;
        }

        public string RequestUrl { get; }

        public HttpStatusCode StatusCode { get; }
    }
}
