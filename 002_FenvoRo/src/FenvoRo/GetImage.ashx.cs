/*
 * Serves user pictures as an asynchronous HTTP handler. GetImage gives each request its own
 * ImageHandler, which queues the work on the thread pool and calls the ASP.NET callback after
 * writing the picture. The id, type, size and user values in the query string arrive encrypted and
 * are decrypted with the shared picture key. The viewer is identified from the session or, without
 * one, from a token on sites with the basic-license flag. Privacy and viewer rights then choose
 * between the real picture and a placeholder, and FindImage builds the file path and loads the
 * file under an impersonated service account.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.SessionState;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using ELDANOR.Data.Utilities;
using UserManagement;
using static FenvoRo.Global_asax;
using static ELDANOR.API.API;

namespace FenvoRo
{

    /// <summary>
    /// Summary description for GetImage
    /// </summary>
    /// 
    public class GetImage : IHttpAsyncHandler, IReadOnlySessionState
    {
        public bool IsReusable => false;

        /// <summary>
        /// The ImageHandler doubles as the IAsyncResult. Its work is queued before it is returned,
        /// and completion is reported only through the callback.
        /// </summary>
        public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData)
        {
            var handler = new ImageHandler(cb, context, extraData);
            handler.StartAsyncWork();
            return handler;
        }

        /// <summary>
        /// The response body is written by the worker before the callback fires, so there is
        /// nothing left to finish here.
        /// </summary>
        public void EndProcessRequest(IAsyncResult result)
        {
        }

        /// <summary>
        /// ASP.NET calls the Begin/End pair for an async handler, so this synchronous entry point
        /// stays empty.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
        }
    }

    internal partial class ImageHandler : IAsyncResult
    {
        AsyncCallback callback;
        HttpContext context;
        object state;
        bool _completed;
        /// <summary>
        /// Starts as the decrypted picture owner. It can be replaced by a CPR number for selfie
        /// folders, or set to null so the placeholder is served instead.
        /// </summary>
        string _id;
        PictureTypes pictureType;
        PictureSize pictureSize;
        int webSiteID;

        public ImageHandler(AsyncCallback callback, HttpContext context, object state)
        {
            this.callback = callback;
            this.context = context;
            this.state = state;
        }

        public bool IsCompleted => _completed;
        /// <summary>
        /// No wait handle is given; callers must rely on the callback.
        /// </summary>
        public WaitHandle AsyncWaitHandle => null;
        public object AsyncState => state;
        public bool CompletedSynchronously => false;

        public void StartAsyncWork()
        {
            // Queues the work so BeginProcessRequest returns without waiting for database or file
            // access.
            ThreadPool.QueueUserWorkItem(StartGuardedTask, null);
        }

        private void StartAsyncTask(Object workItemState)
        {
            // Retrieve the image id to fetch
            string id = context.Request.QueryString["id"];

            // Retrieve the type of the item to fetch
            string type = context.Request.QueryString["type"];

            // Retrieve the size of image to return
            string picturesize = context.Request.QueryString["picturesize"];

            // Retrieve the username whose picture is requested
            string username = context.Request.QueryString["username"];

            // Retrieve the indicator if there isn't a picture to return the default image of User
            string returndefault = context.Request.QueryString["returndefault"];
            // Convert.ToBoolean accepts only "true" or "false" in any letter case; any other
            // non-blank text throws FormatException.
            bool returndefaultB = !String.IsNullOrWhiteSpace(returndefault) ? Convert.ToBoolean(returndefault) : false;

            //Tjek privat bruger
            string LogonUsername = "";

            UserTypes? LogonUserType = null;

            bool ShowStudentPictures = false;
            bool ShowEmployeePictures = false;

            bool isLoggedOn = false;

            UserTypes? SelectedPictureUserType = null;

            context.Response.ContentType = "image/JPEG";
            context.Response.Cache.SetExpires(DateTime.Now.AddHours(4));
            // Private cacheability lets only the viewer's browser keep the picture, for four
            // hours.
            context.Response.Cache.SetCacheability(HttpCacheability.Private);

            // Any literal lowercase %2b left in the value is turned back into a plus sign before
            // decrypting.
            type = type.Replace("%2b", "+");
            id = id.Replace("%2b", "+");

            // Enum.Parse is called with ignoreCase false, so the decrypted type must match an enum
            // name exactly.
            pictureType = (PictureTypes)Enum.Parse(typeof(PictureTypes), PasswordCrypto.Decrypt(type, userManagement.sPicHash), false);
            _id = PasswordCrypto.Decrypt(id, userManagement.sPicHash);


            // Hvis username er her fra, er det ikke en myPage visning
            if (!String.IsNullOrEmpty(username))
            {
                username = username.Replace("%2b", "+");
                username = PasswordCrypto.Decrypt(username, userManagement.sPicHash);
            }
            // Hvis der ikke er et username her
            else
            {
                username = _id;
            }

            if (!String.IsNullOrWhiteSpace(picturesize))
            {
                picturesize = picturesize.Replace("%2b", "+");
                // Without a picturesize value the field keeps its zero default.
                pictureSize = (PictureSize)Convert.ToInt32(PasswordCrypto.Decrypt(picturesize, userManagement.sPicHash));
            }


            // With no session user, the viewer can only come from a token, and only on sites with
            // the basic-license flag.
            if (context.Session["UserName"] == null)
            {

                //Hvis der ikke allerede er et username i Sessionen
                webSiteID = GetWebSiteIDFromHostHeaderName(context.Request.ServerVariables["HTTP_HOST"]);
                if (webSiteID == -1)
                {
                    // An unknown host clears the id so the placeholder image is served.
                    _id = null;
                }
                else if (WebSiteSettings[webSiteID].AppBasicLicense)
                {
                    // The worker thread has no HttpContext.Current of its own, so it is set from
                    // the captured request before the token lookup.
                    HttpContext.Current = context;

                    using (Microsoft.Data.SqlClient.SqlConnection TokenCon = userManagement.Connect2SQLServerNoErrorHandling("UMS Web - GetImage"))
                    {
                        // isLoggedOn becomes true only here; a session-based viewer leaves it
                        // false, which affects the user-type lookup and the admin override below.
                        LogonUsername = JwtTokenHelper.GetUsername(Models.TokenManager.DecodeTokenPlainUsername(TokenCon));
                        isLoggedOn = true;
                    }
                }
            }
            else
            {
                //Hent variabler
                UserVariables UserVariables = (UserVariables)context.Session["UserVariables"];
                if (UserVariables != null)
                {
                    LogonUsername = UserVariables.UserName;
                    webSiteID = UserVariables.WebSiteID;
                    ShowStudentPictures = UserVariables.ShowStudentPictures;
                    ShowEmployeePictures = UserVariables.ShowEmployeePictures;
                }
            }//End Logon tjek

            //Find forældre til UserName og tjek privatindstillinger.
            string SQLString = @"
Select IsNull((Select Top 1 PicturePrivacySetting From ActivitiesSMSPhoneNumbers Where username = @Username), 0) As PicturePrivacySetting
, IsNull((Select top 1 UserTypes_ID From Students Where StudieNr = @Username), 1) As SelectedPictureUserTypes_ID
" + ((LogonUserType == null & isLoggedOn) ? ", IsNull((Select top 1 UserTypes_ID From Students Where StudieNr = @LogonUsername), 1) As UserTypes_ID" : "") + @"
";
            // Missing rows default to privacy setting 0 and user type 1. The third column is added
            // only for token logons, since it is read only under that same condition.
            Microsoft.Data.SqlClient.SqlConnection Con = userManagement.Connect2SQLServerNoErrorHandling("UMS Web - GetImage");
            Microsoft.Data.SqlClient.SqlDataReader Reader;

            try
            {
                Microsoft.Data.SqlClient.SqlCommand Command = new Microsoft.Data.SqlClient.SqlCommand(SQLString, Con);
                // A null id is passed as DBNull, so both lookups fall back to their defaults.
                Command.Parameters.AddWithValue("Username", (object)_id ?? DBNull.Value);
                Command.Parameters.AddWithValue("LogonUsername", LogonUsername);

                Reader = Command.ExecuteReader();
                Reader.Read();

                PicturePrivacySettings PicturePrivacySetting = (PicturePrivacySettings)Convert.ToInt32(Reader["PicturePrivacySetting"]);
                SelectedPictureUserType = (UserTypes)Convert.ToInt32(Reader["SelectedPictureUserTypes_ID"]);

                // Token viewers get their type from the query; everyone else counts as Student.
                if (LogonUserType == null && isLoggedOn)
                {
                    LogonUserType = (UserTypes)Convert.ToInt32(Reader["UserTypes_ID"]);
                }
                else if (LogonUserType == null)
                {
                    LogonUserType = UserTypes.Student;
                }

                Reader.Close();

                // A thumbnail is replaced by the placeholder when its owner limits it to their own
                // school and the viewer is someone else. This check is case-sensitive, while the
                // access check below ignores case.
                if (pictureType == PictureTypes.Thumbnail && PicturePrivacySetting == PicturePrivacySettings.OnlyYourOwnSchool && LogonUsername != _id)
                {
                    pictureType = PictureTypes.Default;
                }

                // A token viewer of type Antagelses_administration may see student pictures
                // whatever the session flags say.
                if (isLoggedOn && LogonUserType == UserTypes.Antagelses_administration)
                {
                    ShowStudentPictures = true;
                }
                //Tjek om anden bruger end den angivne har adgang og log
                if (!String.Equals(LogonUsername, _id, StringComparison.OrdinalIgnoreCase))
                {
                    // When the viewer is not the owner, a Student picture needs
                    // ShowStudentPictures and an Antagelses_administration picture needs
                    // ShowEmployeePictures; other owner types are allowed. Example: a viewer
                    // without ShowStudentPictures asking for a student's picture gets the id
                    // cleared and receives the placeholder.
                    if ((SelectedPictureUserType != UserTypes.Student) || ShowStudentPictures)
                    {
                        if ((SelectedPictureUserType != UserTypes.Antagelses_administration) || ShowEmployeePictures)
                        {
                            //Ok
                        }
                        else
                        {
                            _id = null;
                        }
                    }
                    else
                    {
                        _id = null;
                    }
                }


                Image img = null;
                // The placeholder path is also what the fallback below loads, because a failed
                // FindImage call never reassigns path.
                string path = AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + @"\..\Images\no_pict.png";
                if (String.IsNullOrWhiteSpace(_id) || pictureType == PictureTypes.Default)
                {
                    img = Image.FromFile(LocalPath(path));
                }
                else
                {
                    // A missing service account is replaced by an empty one rather than null
                    // before impersonation.
                    DomainAccount ServiceAccount = userManagement.GetDomainAccount(WebSiteSettings[webSiteID].AppSelfieDomainAccounts_ID) ?? new DomainAccount();

                    // When a site stores selfies by SSN, the id is turned into a CPR number for
                    // the folder lookup; thumbnails keep the user id.
                    if (pictureType != PictureTypes.Thumbnail && WebSiteSettings[webSiteID].SavePicturesWithSSN)
                    {
                        _id = Task.Run(async () => await GetCPR(_id)).GetAwaiter().GetResult();
                    }

                    // Tries .jpg, then .jpeg. If both fail, the placeholder is sent only when
                    // returndefault is true, otherwise nothing is written. Any other failure on
                    // the first try is logged and the method returns.
                    try
                    {
                        (path, img) = FindImage(".jpg", ServiceAccount);
                    }
                    catch (System.IO.FileNotFoundException)
                    {
                        try
                        {
                            (path, img) = FindImage(".jpeg", ServiceAccount);
                        }
                        catch (Exception)
                        {
                            if (returndefaultB == true)
                            {
                                img = Image.FromFile(LocalPath(path));
                            }
                            else
                            {
                                img = null;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        objEventLog.WriteEntry("(" + userManagement.GetActualAsyncMethodName("StartAsyncTask") + ") Could not find the image error - " + ex.Message, EventLogEntryType.Error);
                        return;
                    }
                }

                try
                {
                    if (img != null)
                    {
                        //convert the image and pass to function below
                        var imageConverter = new ImageConverter();
                        // The picture is written as raw bytes under the JPEG content type that was
                        // set earlier.
                        context.Response.BinaryWrite((byte[])imageConverter.ConvertTo(img, typeof(byte[])));
                        img.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    objEventLog.WriteEntry("(" + userManagement.GetActualAsyncMethodName("StartAsyncTask") + ") Error when converting image to bytes - " + path + "\r\n" + String.Join("\r\n", new object[] { ex }), EventLogEntryType.Error);
                    // If something happens, the picture will be returned empty
                    return;
                }

                // The flag is set before the callback so IsCompleted already reads true when
                // ASP.NET ends the request.
                _completed = true;
                callback(this);
            }
            finally
            {
                // Runs on the early returns too, so the connection is released on every path out
                // of the try block.
                Con?.Dispose();
            }

        }

        /// <summary>
        /// Thumbnails are read from Pictures beside the bin folder, in a subfolder named after the
        /// ini file if one is loaded. A non-default size adds "-" plus the size name, so a
        /// Default-size ".jpg" thumbnail for id abc is abc.jpg. Selfies are read from AppSelfieUNC
        /// plus the approved, pending or rejected folder, which means AppSelfieUNC must end with a
        /// separator.
        /// </summary>
        private (string path, Image img) FindImage(string extension, DomainAccount ServiceAccount)
        {
            string path = "";
            Image img = null;
            switch (pictureType)
            {
                case PictureTypes.Thumbnail:
                    path = AppDomain.CurrentDomain.SetupInformation.PrivateBinPath
                        + @"\..\Pictures\"
                        + (inifile == null ? "" : inifile.Name + @"\")
                        + _id
                        + ((pictureSize == PictureSize.Default) ? "" : string.Format("-{0}", pictureSize))
                        + extension;
                    break;
                case PictureTypes.Approved:
                case PictureTypes.Pending:
                case PictureTypes.Rejected:
                    string folder = "";
                    switch (pictureType)
                    {
                        case PictureTypes.Approved:
                            folder = "approved";
                            break;
                        case PictureTypes.Pending:
                            folder = "pending";
                            break;
                        case PictureTypes.Rejected:
                            folder = "rejected";
                            break;
                        default:
                            break;
                    }
                    path = WebSiteSettings[webSiteID].AppSelfieUNC + folder + @"\"
                        + _id
                        + extension;
                    break;
                default:
                    break;
            }

            try
            {
                // The NewCredentials logon type applies the service account only to outbound
                // network access, which lets UNC shares be read while local identity is unchanged.
                using (ImpersonateUser newUser = new ImpersonateUser(ServiceAccount.Username, ServiceAccount.Password, ServiceAccount.Domain, ELDANOR.Common.Impersonation.LogonType.NewCredentials))
                {
                    // Beginning impersonations actions
                    if (newUser != null) // Check to make sure impersonation succeeded.
                    {
                        img = Image.FromFile(LocalPath(path));
                    }
                }
            }
            catch (System.IO.FileNotFoundException)
            {
                // Throw it to caller method send the next extension .jpg or .jpeg 
                throw;
            }
            catch (Exception ex)
            {
                objEventLog.WriteEntry("(" + userManagement.GetActualAsyncMethodName("FindImage") + ") Error in imageHandler\r\n" + String.Join("\r\n", new object[] { ex }), EventLogEntryType.Error);
            }//End Try

            return (path, img);
        }

    }
}
