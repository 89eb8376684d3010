using System.Globalization;
using System.Net.Http.Headers;
using System.Text;
using LannoDor.Settings;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace LannoDor.Client.Api.Http
{
    /// <summary>
    /// Client of the LannoDor cloud service at AppSettings.ServiceBaseAddress. A failed call
    /// throws HttpRequestException carrying the status code. The bearer token goes only to the
    /// service's own address.
    /// </summary>
    public class ApiClient
    {
        public static readonly JsonSerializerSettings JsonSettings = new()
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore
        };

        private readonly HttpClient _httpClient;

        public ApiClient(AppSettings settings, HttpClientHandler handler)
        {
            BaseAddress = new Uri(settings.ServiceBaseAddress.TrimEnd('/') + "/");
            _httpClient = new HttpClient(handler) { BaseAddress = BaseAddress };
        }

        public Uri BaseAddress { get; }

        /// <summary>
        /// Bearer token of the signed-in account; set by the account service.
        /// </summary>
        public string Token { get; set; }

        public Uri FileUrl(string fileId) => new(BaseAddress, "api/files/" + Uri.EscapeDataString(fileId));

        /// <summary>
        /// The file's url carrying the token as access_token, for downloads that send no
        /// Authorization header (the platform's background downloads).
        /// </summary>
        public Uri AuthorizedFileUrl(string fileId) => new(FileUrl(fileId) + "?access_token=" + Uri.EscapeDataString(Token ?? ""));

        public Task<T> Get<T>(string path, CancellationToken ct = default) => Send<T>(HttpMethod.Get, path, null, ct);

        /// <summary>
        /// The documents of a collection whose top-level fields equal the given values.
        /// </summary>
        public Task<List<T>> GetList<T>(string collection, CancellationToken ct, params (string Field, object Value)[] filters)
        {
            var query = string.Join("&", filters.Select(f =>
                Uri.EscapeDataString(f.Field) + "=" + Uri.EscapeDataString(Convert.ToString(f.Value, CultureInfo.InvariantCulture) ?? "")));
            return Send<List<T>>(HttpMethod.Get, $"api/{collection}" + (query.Length > 0 ? "?" + query : ""), null, ct);
        }

        public Task<T> Put<T>(string collection, string id, T entity, CancellationToken ct = default) =>
            Send<T>(HttpMethod.Put, $"api/{collection}/{Uri.EscapeDataString(id)}", entity, ct);

        public Task<T> Post<T>(string path, object body, CancellationToken ct = default) => Send<T>(HttpMethod.Post, path, body, ct);

        public Task Delete(string path, CancellationToken ct = default) => Send<object>(HttpMethod.Delete, path, null, ct);

        /// <summary>
        /// Ends the session of the given token, one other than the signed-in account's.
        /// </summary>
        public async Task EndSession(string token, CancellationToken ct = default)
        {
            using var request = new HttpRequestMessage(HttpMethod.Delete, new Uri(BaseAddress, "api/session"));
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            using var response = await _httpClient.SendAsync(request, ct);
            response.EnsureSuccessStatusCode();
        }

        public async Task PutFile(string fileId, byte[] content, CancellationToken ct = default)
        {
            using var request = CreateRequest(HttpMethod.Put, FileUrl(fileId));
            request.Content = new ByteArrayContent(content);
            using var response = await _httpClient.SendAsync(request, ct);
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Streams the url's content to a temporary file moved to filePath at the end, so a failed
        /// download leaves no partial file behind.
        /// </summary>
        public async Task DownloadFile(Uri url, string filePath, CancellationToken ct = default)
        {
            using var request = CreateRequest(HttpMethod.Get, url);
            using var response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct);
            response.EnsureSuccessStatusCode();
            Directory.CreateDirectory(Path.GetDirectoryName(filePath)!);
            var partialPath = $"{filePath}.{Guid.NewGuid():N}.part";
            try
            {
                await using (var file = File.Create(partialPath))
                {
                    await response.Content.CopyToAsync(file, ct);
                }
                File.Move(partialPath, filePath, true);
            }
            finally
            {
                File.Delete(partialPath);
            }
        }

        private async Task<T> Send<T>(HttpMethod method, string path, object body, CancellationToken ct)
        {
            using var request = CreateRequest(method, new Uri(BaseAddress, path));
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body, JsonSettings), Encoding.UTF8, "application/json");
            }

            using var response = await _httpClient.SendAsync(request, ct);
            response.EnsureSuccessStatusCode();
            var json = await response.Content.ReadAsStringAsync(ct);
            return string.IsNullOrEmpty(json) ? default : JsonConvert.DeserializeObject<T>(json, JsonSettings);
        }

        private HttpRequestMessage CreateRequest(HttpMethod method, Uri url)
        {
            var request = new HttpRequestMessage(method, url);
            if (Token != null && BaseAddress.IsBaseOf(url))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token);
            }

            return request;
        }
    }
}
