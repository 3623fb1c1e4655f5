using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests.Sso
{
    // The OAuth token log-in (/oauth.aspx?token=...&callersystem=3) driven in process behind the licence check: the page asks
    // Microsoft Graph (/v1.0/me) who the token belongs to; here a local stand-in answers for Graph, and the user's
    // Office 365 name is looked up in LiveAtEdu_Users.
    [Collection("Global_asax")]
    public class OAuthTests : IDisposable
    {
        private static readonly HttpListener graph = StartGraph();
        private readonly SsoSite site = new SsoSite();

        public OAuthTests()
        {
            site.Db.Execute("INSERT INTO LiveAtEdu_Users (UserName, UPN) VALUES ('teacher1', 'tina@school.test');");
        }

        public void Dispose() => site.Dispose();

        // Graph's /me of this machine: the user principal name is the bearer token after "token-for-"; any other token is refused.
        private static HttpListener StartGraph()
        {
            // Random.Next(20000) gives 0 to 19999, so the port lies between 20000 and 39999.
            int port = 20000 + new Random().Next(20000);
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // One background thread answers requests one at a time while the listener is open.
            // Being a background thread, it does not keep the test process alive.
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    var call = listener.GetContext();
                    // The token is the Authorization header with "Bearer " removed. A missing
                    // header gives an empty token, which does not start with token-for- and so
                    // gets a 401.
                    string token = (call.Request.Headers["Authorization"] ?? "").Replace("Bearer ", "");
                    call.Response.StatusCode = call.Request.Url.AbsolutePath == "/v1.0/me" && token.StartsWith("token-for-") ? 200 : 401;
                    // A body is written for a 401 too. For the token token-for-a@b, the body's
                    // userPrincipalName is a@b.
                    var body = Encoding.UTF8.GetBytes("{\"userPrincipalName\":\"" + token.Replace("token-for-", "") + "\"}");
                    call.Response.OutputStream.Write(body, 0, body.Length);
                    call.Response.Close();
                }
            }) { IsBackground = true }.Start();
            WebRequest.RegisterPrefix("https://graph.microsoft.com/", new LocalGraph { Port = port });
            return listener;
        }

        private class LocalGraph : IWebRequestCreate
        {
            public int Port;
            public WebRequest Create(Uri uri) => WebRequest.CreateHttp("http://127.0.0.1:" + Port + uri.PathAndQuery);
        }

        private HttpContext LogIn(string token)
        {
            var context = site.Request("oauth.aspx", "token=" + token + "&callersystem=3&targeturl=WebTimeTable/default.aspx");
            SsoSite.Call(SsoSite.Open<oauth>(context), "Page_Load");
            return context;
        }

        [Fact]
        public void The_owner_of_an_Office_365_token_is_logged_in_and_sent_on_to_the_target()
        {
            var context = LogIn("token-for-tina@school.test");

            Assert.Equal("teacher1", Assert.IsType<UserVariables>(context.Session["UserVariables"]).UserName);
            // The target is expected in the session one directory up and URL-encoded, while the
            // redirect itself goes to the log-in page.
            Assert.Equal(HttpUtility.UrlEncode("../WebTimeTable/default.aspx"), context.Session["FromHTTP"]);
            Assert.Contains("login/default.aspx", context.Response.RedirectLocation);
        }

        [Fact]
        public void A_token_of_someone_UMS_does_not_know_logs_no_one_in()
        {
            // A name that Graph accepts but LiveAtEdu_Users lacks throws a plain Exception. A
            // token that Graph refuses surfaces as the WebException for the 401.
            Assert.Equal("User not found in UMS.", Assert.Throws<Exception>(() => LogIn("token-for-stranger@school.test")).Message);
            Assert.Throws<WebException>(() => LogIn("a-token-Graph-refuses"));
        }

        [Fact]
        public void Without_the_SSO_licence_the_token_is_not_read()
        {
            // With the licence off, no user is set, and the first ErrorMessage entry is the string
            // 6 before the redirect to the error page.
            site.Settings.ssoLicense = false;
            var context = LogIn("token-for-tina@school.test");

            Assert.Null(context.Session["UserVariables"]);
            Assert.Equal("6", ((string[])context.Session["ErrorMessage"])[0]);
            Assert.EndsWith("/ErrorMessage.aspx", context.Response.RedirectLocation);
        }
    }
}
