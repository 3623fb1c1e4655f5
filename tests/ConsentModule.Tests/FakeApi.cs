using System.Net;
using System.Text;
using System.Text.Json;

namespace ConsentModule.Tests
{
    /// <summary>
    /// The server side the page talks to, in process: answers GETs from a table by path and query and
    /// records every request, with its headers and body.
    /// </summary>
    public class FakeApi : HttpMessageHandler
    {
        public Dictionary<string, object> Answers { get; } = new();
        public List<(HttpMethod Method, string PathAndQuery, HttpRequestMessage Request, string? Body)> Requests { get; } = new();

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var pathAndQuery = request.RequestUri!.PathAndQuery.TrimStart('/');
            var body = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
            Requests.Add((request.Method, pathAndQuery, request, body));

            if (request.Method == HttpMethod.Post)
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("1", Encoding.UTF8, "application/json") };
            if (!Answers.TryGetValue(pathAndQuery, out var answer))
                return new HttpResponseMessage(HttpStatusCode.NotFound);
            return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(JsonSerializer.Serialize(answer), Encoding.UTF8, "application/json") };
        }
    }
}
