/*
 * Tests the picture handlers by calling them asynchronously in process with a hand-built worker
 * request, and collecting the bytes they write. The constructor builds a unique share folder,
 * points the site's AppSelfieUNC setting at it, and seeds a pending JPEG for one student and a
 * default PNG under the share's Images folder. It also adds the share's bin folder to the domain's
 * private path, which is where the default picture is looked up. Get logs in a viewer (or none),
 * runs a handler on an address and records the status code. Address asks user management for the
 * address the site itself would write.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using FenvoRo.Tests.Sso;
using Xunit;

namespace FenvoRo.Tests.Exams
{
    // The picture handlers (/GetImage.ashx and GetImageAnonymous.ashx) driven in process: a user's picture is served as it is
    // stored (the app selfies in the AppSelfieUNC share) at the encrypted address the pages write, and another user's picture
    // only when the viewer may see it (the site's setting ShowStudentPictures); otherwise the default picture. The share is the one the
    // site's settings row names, the viewers log in through the log-in page.
    [Collection("Global_asax")]
    public class PictureHandlerTests : IDisposable
    {
        private readonly SsoSite site = new SsoSite();
        /// <summary>
        /// A unique folder for each test instance. The trailing slash lets sub-paths be joined by
        /// plain string concatenation.
        /// </summary>
        private readonly string share = Path.Combine(Path.GetTempPath(), "fenvoro-selfies-" + Guid.NewGuid().ToString("N")) + "/";
        /// <summary>
        /// The full path of the default picture, as the site resolves it.
        /// </summary>
        private readonly string noPicture;
        /// <summary>
        /// The status code of the last Get, for tests that check it.
        /// </summary>
        private int status;

        public PictureHandlerTests()
        {
            // the site's bin folder, beside which its Images folder holds the default picture
#pragma warning disable CS0618
            AppDomain.CurrentDomain.AppendPrivatePath(share + "bin");
#pragma warning restore CS0618
            // The path is built from the private bin path appended just above, so it reaches
            // no_pict.png in the share's Images folder.
            noPicture = Global_asax.LocalPath(AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + @"\..\Images\no_pict.png");
            Directory.CreateDirectory(share + "pending");
            site.Db.LoadSite("AppSelfieUNC = '" + share + "'");
            site.Db.Execute(@"INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserType, UserTypes_ID) VALUES
 (1, 'anha01', 'SCHOOL', 'Anna Hansen', 'student', 1), (2, 'bola02', 'SCHOOL', 'Bo Larsen', 'student', 1);");
            // A 4x4 JPEG waiting for approval, whose bytes a test compares with what the handler
            // serves.
            using (var bitmap = new Bitmap(4, 4)) bitmap.Save(share + "pending/anha01.jpg", ImageFormat.Jpeg);
            Directory.CreateDirectory(share + "bin");
            Directory.CreateDirectory(share + "Images");
            // The default picture is a 2x2 PNG, which a test can tell apart from the JPEGs by its
            // first bytes.
            using (var bitmap = new Bitmap(2, 2)) bitmap.Save(share + "Images/no_pict.png", ImageFormat.Png);
        }

        public void Dispose()
        {
#pragma warning disable CS0618
            // The appended private path is cleared so it does not stay on the shared application
            // domain.
            AppDomain.CurrentDomain.ClearPrivatePath();
#pragma warning restore CS0618
            Directory.Delete(share, true);
            site.Dispose();
        }

        /// <summary>The bytes the handler answers the picture address with, for the viewer logged in (or nobody).</summary>
        private byte[] Get(IHttpAsyncHandler handler, string address, UserVariables viewer)
        {
            // An address must contain '?', or the split's second element does not exist and this
            // throws. For example, "/GetImage.ashx?a=1" becomes page "GetImage.ashx" and query
            // "a=1".
            var request = new Request(address.Substring(1).Split('?')[0], address.Split('?')[1]);
            var context = new HttpContext(request);
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // A null viewer leaves the session without a logged-in user.
            if (viewer != null)
            {
                Global_asax.KeepLoggedInUser(context.Session, viewer);
            }
            HttpContext.Current = context;
            // The handler is asynchronous: its callback sets the event, and the test fails if the
            // handler has not finished within 20 seconds.
            var done = new ManualResetEvent(false);
            handler.BeginProcessRequest(context, _ => done.Set(), null);
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(20)));
            // The status is read before Flush, which sends the buffered body through
            // SendResponseFromMemory into request.Body.
            status = context.Response.StatusCode;
            context.Response.Flush();
            return request.Body.ToArray();
        }

        /// <summary>
        /// The user variables that the site's log-in gives the named user.
        /// </summary>
        private UserVariables Viewer(string userName) => site.Db.LogIn(userName);

        /// <summary>
        /// The address the site's user management writes for the picture type and user, with false
        /// as its third argument.
        /// </summary>
        private static string Address(PictureTypes type, string userName) => Global_asax.userManagement.GetImage(type, userName, false);

        [Fact]
        public void A_student_sees_his_own_selfie_waiting_for_approval()
        {
            // A student asking for his own pending selfie gets the stored file byte for byte.
            byte[] picture = Get(new GetImage(), Address(PictureTypes.Pending, "anha01"), Viewer("anha01"));

            Assert.Equal(File.ReadAllBytes(share + "pending/anha01.jpg"), picture);
        }

        [Fact]
        public void The_picture_of_a_user_the_search_and_the_class_list_link_is_his_picture_in_the_sites_pictures_folder()
        {
            Directory.CreateDirectory(share + "Pictures");
            using (var bitmap = new Bitmap(3, 3)) bitmap.Save(share + "Pictures/anha01.jpg", ImageFormat.Jpeg);
            // The settings are reloaded with ShowStudentPictures on, so a teacher may see the
            // student's picture in the share's Pictures folder.
            site.Db.LoadSite("AppSelfieUNC = '" + share + "', ShowStudentPictures = 1");

            Assert.Equal(File.ReadAllBytes(share + "Pictures/anha01.jpg"), Get(new GetImage(), Address(PictureTypes.User, "anha01"), Viewer("teacher1")));
        }

        [Fact]
        public void Another_student_s_picture_is_the_default_picture_unless_the_sites_settings_show_student_pictures()
        {
            // Another student asks while ShowStudentPictures is off and gets the default PNG.
            // After the setting is turned on, a teacher going through the anonymous handler gets
            // the JPEG.
            byte[] refused = Get(new GetImage(), Address(PictureTypes.Pending, "anha01"), Viewer("bola02"));
            site.Db.LoadSite("AppSelfieUNC = '" + share + "', ShowStudentPictures = 1");
            byte[] allowed = Get(new GetImageAnonymous(), Address(PictureTypes.Pending, "anha01"), Viewer("teacher1"));

            // The first four bytes of the PNG signature, against the two-byte JPEG start-of-image
            // marker.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, refused.AsSpanStart(4));
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, allowed.AsSpanStart(2));
        }

        [Fact]
        public void A_missing_picture_is_answered_empty_or_with_the_default_picture_when_asked_for()
        {
            // No approved picture exists for the student, so this address points at nothing.
            string address = Address(PictureTypes.Approved, "anha01");

            Assert.Empty(Get(new GetImage(), address, Viewer("anha01")));
            // Adding returndefault=true to the query turns the empty answer into the default
            // picture.
            Assert.Equal(File.ReadAllBytes(noPicture), Get(new GetImage(), address + "&returndefault=true", Viewer("anha01")));
        }

        [Fact]
        public void Without_a_log_in_or_an_app_token_only_the_default_picture_is_served()
        {
            // With the basic app licence on and nobody logged in, the pending selfie is not
            // served; the default picture is.
            site.Settings.AppBasicLicense = true;

            Assert.Equal(File.ReadAllBytes(noPicture), Get(new GetImage(), Address(PictureTypes.Pending, "anha01"), null));
        }

        [Fact]
        public void An_address_the_site_did_not_make_is_refused()
        {
            // A hand-written address that user management did not make gets an empty body and
            // status 400.
            Assert.Empty(Get(new GetImage(), "/GetImage.ashx?type=Pending&id=anha01", Viewer("anha01")));
            Assert.Equal(400, status);
        }

        /// <summary>
        /// A worker request that keeps the response body in memory and answers the Host header with
        /// the site's host name.
        /// </summary>
        private sealed class Request : System.Web.Hosting.SimpleWorkerRequest
        {
            public readonly MemoryStream Body = new MemoryStream();

            public Request(string page, string query) : base("/", Path.GetTempPath(), page, query, TextWriter.Null) { }

            public override string GetKnownRequestHeader(int index) => index == HeaderHost ? SsoSite.Host : base.GetKnownRequestHeader(index);

            public override void SendResponseFromMemory(byte[] data, int length) => Body.Write(data, 0, length);
        }
    }

    /// <summary>
    /// Bytes.AsSpanStart copies the first count bytes, or fewer when the array is shorter. An empty
    /// answer gives an empty array, so the assertion fails on the comparison instead of throwing.
    /// </summary>
    internal static class Bytes
    {
        public static byte[] AsSpanStart(this byte[] bytes, int count)
        {
            var start = new byte[Math.Min(count, bytes.Length)];
            Array.Copy(bytes, start, start.Length);
            return start;
        }
    }
}
