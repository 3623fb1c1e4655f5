/*
 * Runs the admin pages for PAP user accounts: listing, creating, editing and deleting users,
 * adding and removing their manual grouping-code links, and connecting students to them with a
 * history log. Most actions resolve the caller with SqlUtil.GetUser and pass it to CheckForAccess,
 * which throws unless the caller is an admin; the student endpoints skip that check when callers
 * act on their own ID. Read actions flatten left-joined rows into a User whose MunicipalCode list
 * holds its grouping codes. POST actions write through SqlUtil.ExecuteSql and pass their outcome
 * to the next GET through TempData "Error" or "Success", which CheckForErrors copies into ViewBag.
 * Connecting or disconnecting a student replaces both StudentsProvider caches, then upserts a
 * PAP_Connections_log row.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using GuardianMVC.Models;
using static GuardianMVC.Settings;
using GuardianMVC.Utils;
using GuardianWeb.Providers;
using Microsoft.Data.SqlClient;
using static GuardianWeb.Providers.PAPUserProvider;

namespace GuardianWeb.Controllers
{
    public class AccountAdminController : Controller
    {
        // GET: AccountAdmin
        public ActionResult Index()
        {
            // Runs first so that a message left in TempData by a POST that redirected here is
            // shown on this page.
            CheckForErrors();
            var thisUser = SqlUtil.GetUser(this);

            ViewBag.User = thisUser;
            // Throws for a non-admin caller, so the query below never runs for such a user;
            // ViewBag.User is already set by then.
            CheckForAccess(thisUser);
            ViewBag.IsAdmin = thisUser.IsAdmin;
            ViewBag.Logo = WebSettings[0].LogoFileName;

            // Because of the left joins, each user yields one row per linked grouping code, or a
            // single row with NULL Code and Automatic if the user has no links; rows are ordered
            // by name.
            const string sql = @"
Select PAP_Users.ID, UserName, MobilePhone, Email, OldEmail, LanguageID, GivenName, SurName, Code, PAP_GroupingCodes.ID As Pap_Grouping_ID, IsAdmin, Comment
, PAP_Users_Xref_PAP_GroupingCodes.Automatic
From PAP_Users
Left Join PAP_Users_Xref_PAP_GroupingCodes on PAP_Users.ID = PAP_Users_Xref_PAP_GroupingCodes.PAP_Users_ID
Left Join PAP_GroupingCodes on PAP_GroupingCodes.ID = PAP_Users_Xref_PAP_GroupingCodes.PAP_GroupingCodes_ID
Order by GivenName, SurName, UserName
";
            var users = new List<User>();
            SqlUtil.ReadSql(sql, new { }, reader =>
            {
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // Merges the repeated rows of a user into one User. For example, user 7
                        // with codes A and B arrives as two rows: the first row creates the User,
                        // and the second finds it here and only adds B.
                        User user = users.FirstOrDefault(x => x.ID == (int)reader["ID"]);
                        if (user == null)
                        {
                            user = new User
                            {
                                Email = reader["Email"].ToString(),
                                MobilePhone = reader["MobilePhone"].ToString(),
                                Username = reader["Username"].ToString(),
                                ID = (int)reader["ID"],
                                GivenName = reader["GivenName"].ToString(),
                                SurName = reader["SurName"].ToString(),
                                Comment = reader["Comment"].ToString(),
                                IsAdmin = (bool)reader["IsAdmin"],
                                MunicipalCode = new List<GroupingCode>()
                            };
                            users.Add(user);
                        }

                        // A NULL Code marks a user with no links, so no GroupingCode is added and
                        // the list stays empty.
                        if (reader["Code"] != DBNull.Value)
                        {
                            var gc = new GroupingCode
                            {
                                Name = reader["Code"].ToString(),
                                ID = (int)reader["Pap_Grouping_ID"],
                                Automatic = (bool)reader["Automatic"]
                            };
                            user.MunicipalCode.Add(gc);
                        }
                    }
                }
            });

            return View(users);
        }

        /// <summary>
        /// Reading TempData here consumes the messages that the POST actions set before they
        /// redirected. Each message is copied only when present, so the view can test for null.
        /// </summary>
        private void CheckForErrors()
        {
            var error = TempData["Error"];
            var success = TempData["Success"];

            if (error != null)
            {
                ViewBag.ErrorMessage = error;
            }

            if (success != null)
            {
                ViewBag.SuccessMessage = success;
            }
        }

        /// <summary>
        /// Shows an empty User for the form that posts to Create(FormCollection).
        /// </summary>
        public ActionResult Create()
        {
            CheckForErrors();
            var thisUser = SqlUtil.GetUser(this);
            CheckForAccess(thisUser);

            ViewBag.User = thisUser;
            ViewBag.Logo = WebSettings[0].LogoFileName;
            return View(new User());
        }

        /// <summary>
        /// Loads one user with all of its grouping codes for the group view. Unlike Edit, it does
        /// not read pending TempData messages and does not set ViewBag.User.
        /// </summary>
        public ActionResult CreateGroup(int id)
        {
            CheckForAccess(SqlUtil.GetUser(this));

            ViewBag.Logo = WebSettings[0].LogoFileName;

            const string sql = @"
Select PAP_Users.ID, UserName, MobilePhone, Email, OldEmail, LanguageID, GivenName, SurName, Code, PAP_GroupingCodes.ID As Pap_Grouping_ID
, PAP_Users_Xref_PAP_GroupingCodes.Automatic
From PAP_Users
Left Join PAP_Users_Xref_PAP_GroupingCodes on PAP_Users.ID = PAP_Users_Xref_PAP_GroupingCodes.PAP_Users_ID
Left Join PAP_GroupingCodes on PAP_GroupingCodes.ID = PAP_Users_Xref_PAP_GroupingCodes.PAP_GroupingCodes_ID
Where
PAP_Users.ID = @Id
";
            var user = new User();
            SqlUtil.ReadSql(sql, new { Id = id }, reader =>
            {
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // MunicipalCode doubles as a first-row marker: the user's scalar columns
                        // are copied from the first row only, and every later row just adds its
                        // code. If the ID matches nothing, the view gets a User with default
                        // values.
                        if (user.MunicipalCode == null)
                        {
                            user.Email = reader["Email"].ToString();
                            user.MobilePhone = reader["MobilePhone"].ToString();
                            user.Username = reader["Username"].ToString();
                            user.ID = (int)reader["ID"];
                            user.GivenName = reader["GivenName"].ToString();
                            user.SurName = reader["SurName"].ToString();
                            user.MunicipalCode = new List<GroupingCode>();
                        }

                        if (reader["Code"] != DBNull.Value)
                        {
                            var gc = new GroupingCode
                            {
                                Name = reader["Code"].ToString(),
                                ID = (int)reader["Pap_Grouping_ID"],
                                Automatic = (bool)reader["Automatic"]
                            };
                            user.MunicipalCode.Add(gc);
                        }
                    }
                }
            });

            return View(user);
        }

        [HttpPost]
        public ActionResult Create(FormCollection collection)
        {
            CheckForAccess(SqlUtil.GetUser(this));
            try
            {
                // The Password column receives an empty string; the credential is stored only as
                // rfSalt and rfKey.
                const string sql = "INSERT INTO PAP_Users (Username, Email, MobilePhone, GivenName, SurName, rfSalt, rfKey, Password) VALUES (@UserName, @Email, @MobilePhone, @GivenName, @surName, @salt, @key, @password)";

                // Username, MobilePhone and Email are not trimmed, but the name fields are; a
                // missing GivenName or SurName field makes Trim throw, which the outer catch turns
                // into an error message.
                string username = collection["Username"];
                var mobilephone = collection["MobilePhone"];
                var givenName = collection["GivenName"].Trim();
                var surName = collection["SurName"].Trim();
                var email = collection["Email"];
                var password = collection["Password"];
                // If none of the username, email and phone number are set we throw an error
                if (string.IsNullOrWhiteSpace(username) && string.IsNullOrWhiteSpace(email) && string.IsNullOrWhiteSpace(mobilephone))
                    throw new ArgumentException($"Brugeren skal oprettes med brugernavn, email eller telefonnummer");

                // Derives key and salt from the plain password, then blanks the local so that the
                // @password parameter carries an empty string.
                var pass = PasswordUtil.GenerateKeyAndSalt(password);
                password = "";
                // Fills in a missing username, preferring the email over the phone. For example, a
                // blank username with email "x@y" and phone "1234" gives username "x@y".
                if (string.IsNullOrWhiteSpace(username) && !string.IsNullOrWhiteSpace(email))
                    username = email;
                else if (string.IsNullOrWhiteSpace(username) && !string.IsNullOrWhiteSpace(mobilephone))
                    username = mobilephone;

                // Does the reverse: a username that looks like an address (it contains "@") fills
                // in a blank email.
                if (string.IsNullOrWhiteSpace(email) && username.Contains("@"))
                    email = username;

                try
                {
                    SqlUtil.ExecuteSql(sql, new { UserName = username, Email = email, MobilePhone = mobilephone, GivenName = givenName, SurName = surName, Password = password, salt = pass.salt, key = pass.key });
                }
                catch (SqlException se) when (se.Number == 2601 || se.Number == 2627)
                {
                    TempData["Error"] = "Kunne ikke oprette brugeren, da den allerede findes.";
                    return RedirectToAction("Create");
                }

                TempData["Success"] = "Brugeren er nu blevet oprettet.";
                return RedirectToAction("Index");
            }
            catch (Exception ex)
            {
                // string.Join on a single exception gives ex.ToString(), so the error shown holds
                // the full exception text and not just Message.
                TempData["Error"] = string.Join("<br />", ex);
                return RedirectToAction("Create");
            }
        }

        // GET: AccountAdmin/Edit/5
        public ActionResult Edit(int id)
        {
            CheckForErrors();
            var thisUser = SqlUtil.GetUser(this);

            ViewBag.User = thisUser;
            CheckForAccess(thisUser);
            ViewBag.Logo = WebSettings[0].LogoFileName;

            const string sql = @"
Select PAP_Users.ID, UserName, MobilePhone, Email, OldEmail, LanguageID, GivenName, SurName, Code, PAP_GroupingCodes.ID As Pap_Grouping_ID, IsAdmin, Comment
, PAP_Users_Xref_PAP_GroupingCodes.Automatic
From PAP_Users
Left Join PAP_Users_Xref_PAP_GroupingCodes on PAP_Users.ID = PAP_Users_Xref_PAP_GroupingCodes.PAP_Users_ID
Left Join PAP_GroupingCodes on PAP_GroupingCodes.ID = PAP_Users_Xref_PAP_GroupingCodes.PAP_GroupingCodes_ID
Where
PAP_Users.ID = @Id
";
            var user = new User();
            SqlUtil.ReadSql(sql, new { Id = id }, reader =>
            {
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        if (user.MunicipalCode == null)
                        {
                            user.Email = reader["Email"].ToString();
                            user.MobilePhone = reader["MobilePhone"].ToString();
                            user.Username = reader["Username"].ToString();
                            user.ID = (int)reader["ID"];
                            user.GivenName = reader["GivenName"].ToString();
                            user.SurName = reader["SurName"].ToString();
                            user.Comment = reader["Comment"].ToString();
                            if (thisUser.IsAdmin)
                            {
                                user.IsAdmin = (bool)reader["IsAdmin"];
                            }
                            user.MunicipalCode = new List<GroupingCode>();
                        }

                        if (reader["Code"] != DBNull.Value)
                        {
                            var gc = new GroupingCode
                            {
                                Name = reader["Code"].ToString(),
                                ID = (int)reader["Pap_Grouping_ID"],
                                Automatic = (bool)reader["Automatic"]
                            };
                            user.MunicipalCode.Add(gc);
                        }
                    }
                }
            });

            return View(user);
        }

        /// <summary>
        /// The access check runs before the try, so a non-admin gets an exception rather than a
        /// redirect. The form's Password field chooses between the two UPDATE statements.
        /// </summary>
        [HttpPost]
        public ActionResult Edit(int id, bool IsAdmin, FormCollection collection)
        {
            var user = SqlUtil.GetUser(this);
            CheckForAccess(user);

            try
            {
                var password = collection["Password"];
                var updatePassword = !string.IsNullOrWhiteSpace(password);

                // A non-blank password rewrites rfKey and rfSalt and sets Password to NULL;
                // otherwise the stored credentials are left as they are.
                string sql = updatePassword
                    ? "Update PAP_Users Set Username = @UserName, Email = @Email, MobilePhone = @MobilePhone, GivenName = @GivenName, SurName = @SurName, rfKey = @key, rfSalt = @salt, Password = Null, IsAdmin = @IsAdmin, Comment = @Comment Where id = @Id"
                    : "Update PAP_Users Set Username = @UserName, Email = @Email, MobilePhone = @MobilePhone, GivenName = @GivenName, SurName = @SurName, IsAdmin = @IsAdmin, Comment = @Comment Where id = @Id";

                var username = collection["Username"];
                var mobilephone = collection["MobilePhone"];
                var givenName = collection["GivenName"].Trim();
                var surName = collection["SurName"].Trim();
                var email = collection["Email"];
                var comment = collection["Comment"].Trim();

                // The IsAdmin flag is saved only if the posted checkbox is set and the caller is
                // an admin.
                var isAdmin = user.IsAdmin && IsAdmin;

                // The statement without a password has no @key or @salt, so hashing a single space
                // only fills the parameter object; those values are ignored.
                var pass = PasswordUtil.GenerateKeyAndSalt(updatePassword ? password : " ");
                SqlUtil.ExecuteSql(sql, new { Id = id, UserName = username, Email = email, MobilePhone = mobilephone, GivenName = givenName, SurName = surName, salt = pass.salt, key = pass.key, IsAdmin = isAdmin, Comment = comment });
                TempData["Success"] = "Brugeren er nu blevet opdateret.";

                return RedirectToAction("Index");
            }
            catch (Exception ex)
            {
                // SetErrorMessage stores only ex.Message for the redirected page and logs the full
                // exception.
                SetErrorMessage(ex);
                return RedirectToAction("Edit");
            }
        }

        /// <summary>
        /// Adds a manual (Automatic = 'False') link between a user and a grouping code. It returns
        /// true only when a new row was inserted.
        /// </summary>
        [HttpPost]
        public bool UpdateGroupingCode(int id, int GroupingID)
        {
            CheckForAccess(SqlUtil.GetUser(this));
            var IsAdded = false;
            // Only manual links count as existing. A pair that already has an automatic link still
            // gets a second, manual row.
            const string sql = "Select * From PAP_Users_Xref_PAP_GroupingCodes Where PAP_Users_ID = @PapID and PAP_GroupingCodes_ID = @GroupID And Automatic = 'False'";
            SqlUtil.ReadSql(sql, new { PapID = id, GroupID = GroupingID }, reader =>
            {
                // A matching manual row means nothing is inserted and the result stays false.
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        IsAdded = false;
                        return;
                    }
                    return;
                }

                // This insert runs inside the read callback, while the reader for the SELECT is
                // still open.
                string sql2 = "INSERT INTO PAP_Users_Xref_PAP_GroupingCodes (PAP_Users_ID, PAP_GroupingCodes_ID, Automatic) VALUES (@PapID, @GroupID, 'False')";
                SqlUtil.ExecuteSql(sql2, new { PapID = id, GroupID = GroupingID });
                IsAdded = true;
            });

            return IsAdded;
        }

        /// <summary>
        /// Deletion itself, and any cleanup of related rows, is done by
        /// PAPUserProvider.DeletePAPUser; the form collection is not read.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(int id, FormCollection collection)
        {
            CheckForAccess(SqlUtil.GetUser(this));
            PAPUserProvider.DeletePAPUser(id);
            TempData["Success"] = "Brugeren er nu blevet slettet.";

            return RedirectToAction("Index");
        }
        /// <summary>
        /// Rebuilds the user's connections through PAPUserProvider.UpdatePap_connections, then
        /// reports success whatever the result.
        /// </summary>
        [HttpPost]
        public ActionResult Update(int id, FormCollection collection)
        {
            var user = SqlUtil.GetUser(this);
            CheckForAccess(user);
            PAPUserProvider.UpdatePap_connections(id);

            TempData["Success"] = "Brugeren er har fået opdateret sine kursister.";

            return RedirectToAction("Index");
        }

        /// <summary>
        /// Removes only the manual link. Automatic links for the same pair stay, and the result is
        /// false when no manual row existed.
        /// </summary>
        [HttpPost]
        public bool DeleteGroupingCode(int id, int GroupingID)
        {
            CheckForAccess(SqlUtil.GetUser(this));
            const string sql = "Delete PAP_Users_Xref_PAP_GroupingCodes Where PAP_Users_ID = @PapID and PAP_GroupingCodes_ID = @GroupID And Automatic = 'False'";
            // ExecuteSql's return value is used as the count of affected rows.
            var rows = SqlUtil.ExecuteSql(sql, new { PapID = id, GroupID = GroupingID });

            return rows > 0;
        }

        /// <summary>
        /// Loads every grouping code with only its ID and Name; Automatic keeps its default because
        /// no link table is involved.
        /// </summary>
        public static List<GroupingCode> GetGroupingCodes()
        {
            var Groupings = new List<GroupingCode>();
            const string sql = @"SELECT * FROM PAP_GroupingCodes";
            SqlUtil.ReadSql(sql, new { }, reader =>
            {
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        var gc = new GroupingCode
                        {
                            ID = (int)reader["ID"],
                            Name = reader["Code"].ToString()
                        };
                        Groupings.Add(gc);
                    }
                }
            });

            return Groupings;
        }

        // GET: AccountAdmin/Delete/5
        public ActionResult Delete(int id)
        {
            // The access check is inside this try, so a non-admin caller gets a logged error and a
            // view with no model instead of an exception.
            try
            {
                var thisUser = SqlUtil.GetUser(this);

                ViewBag.User = thisUser;
                CheckForAccess(thisUser);
                ViewBag.Logo = WebSettings[0].LogoFileName;

                const string sql = @"
Select PAP_Users.ID, UserName, MobilePhone, Email, OldEmail, LanguageID, GivenName, SurName, Code, PAP_GroupingCodes.ID As Pap_Grouping_ID
, PAP_Users_Xref_PAP_GroupingCodes.Automatic
From PAP_Users
Left Join PAP_Users_Xref_PAP_GroupingCodes on PAP_Users.ID = PAP_Users_Xref_PAP_GroupingCodes.PAP_Users_ID
Left Join PAP_GroupingCodes on PAP_GroupingCodes.ID = PAP_Users_Xref_PAP_GroupingCodes.PAP_GroupingCodes_ID
Where
PAP_Users.ID = @Id
";
                var user = new User();
                SqlUtil.ReadSql(sql, new { Id = id }, reader =>
               {
                   if (reader.HasRows)
                   {
                       while (reader.Read())
                       {
                           // Same first-row marker as in Edit, but only contact fields and ID are
                           // copied; the name and comment fields stay unset on this confirmation
                           // view.
                           if (user.MunicipalCode == null)
                           {
                               user.Email = reader["Email"]?.ToString();
                               user.MobilePhone = reader["MobilePhone"]?.ToString();
                               user.Username = reader["Username"]?.ToString();
                               user.ID = (int)reader["ID"];
                               user.MunicipalCode = new List<GroupingCode>();
                           }

                           if (reader["Code"] != DBNull.Value)
                           {
                               var gc = new GroupingCode
                               {
                                   Name = reader["Code"].ToString(),
                                   ID = (int)reader["Pap_Grouping_ID"],
                                   Automatic = (bool)reader["Automatic"]
                               };
                               user.MunicipalCode.Add(gc);
                           }
                       }
                   }
               });
                return View(user);
            }
            catch (Exception ex)
            {
                // string.Join on one exception logs ex.ToString(), which includes the stack trace.
                LogUtil.Write2Log(string.Join(",", ex), EventLogEntryType.Error);
                return View();
            }

        }
        // GET: AccountAdmin/Update/5
        public ActionResult Update(int id)
        {
            // Like the Delete GET, this loads the user and its codes inside a try, so access or
            // query errors are logged and a view with no model is returned.
            try
            {
                var thisUser = SqlUtil.GetUser(this);

                ViewBag.User = thisUser;
                CheckForAccess(thisUser);
                ViewBag.Logo = WebSettings[0].LogoFileName;

                const string sql = @"
Select PAP_Users.ID, UserName, MobilePhone, Email, OldEmail, LanguageID, GivenName, SurName, Code, PAP_GroupingCodes.ID As Pap_Grouping_ID, Comment
, PAP_Users_Xref_PAP_GroupingCodes.Automatic
From PAP_Users
Left Join PAP_Users_Xref_PAP_GroupingCodes on PAP_Users.ID = PAP_Users_Xref_PAP_GroupingCodes.PAP_Users_ID
Left Join PAP_GroupingCodes on PAP_GroupingCodes.ID = PAP_Users_Xref_PAP_GroupingCodes.PAP_GroupingCodes_ID
Where
PAP_Users.ID = @Id
";
                var user = new User();
                SqlUtil.ReadSql(sql, new { Id = id }, reader =>
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            if (user.MunicipalCode == null)
                            {
                                user.Email = reader["Email"]?.ToString();
                                user.MobilePhone = reader["MobilePhone"]?.ToString();
                                user.Username = reader["Username"]?.ToString();
                                user.ID = (int)reader["ID"];
                                user.MunicipalCode = new List<GroupingCode>();
                                // Comment is read with ToString without the null-conditional used
                                // just above, unlike the contact fields.
                                user.Comment = reader["Comment"].ToString();
                            }

                            if (reader["Code"] != DBNull.Value)
                            {
                                var gc = new GroupingCode
                                {
                                    Name = reader["Code"].ToString(),
                                    ID = (int)reader["Pap_Grouping_ID"],
                                    Automatic = (bool)reader["Automatic"]
                                };
                                user.MunicipalCode.Add(gc);
                            }
                        }
                    }
                });
                return View(user);
            }
            catch (Exception ex)
            {
                LogUtil.Write2Log(string.Join(",", ex), EventLogEntryType.Error);
                return View();
            }
        }

        /// <summary>
        /// Callers may list their own connected students; only a request for another PAP user's
        /// students requires admin rights.
        /// </summary>
        [HttpGet]
        [Authorize]
        public JsonResult GetConnectedStudents(int PAP_UserID)
        {
            var user = SqlUtil.GetUser(this);
            if (user.ID != PAP_UserID) CheckForAccess(user);
            IEnumerable<Student> students = PAPUserProvider.GetConnectedStudents(PAP_UserID);
            return Json(new { Succes = true, data = students }, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [Authorize]
        public JsonResult ConnectStudentToPAP_User(string SLI_ID, int PAP_UserID)
        {
            var user = SqlUtil.GetUser(this);
            if (user.ID != PAP_UserID) CheckForAccess(user);

            // ConnectStudentToPAPUser comes from the static import of PAPUserProvider; its result
            // is used as a count, where greater than zero means a connection was made.
            int i = ConnectStudentToPAPUser(SLI_ID, PAP_UserID);

            // We reset both the students caches so any new connections will automatically become part of the caches

            StudentsProvider.studentsCacheNoAbs = new SimpleMemoryCache<List<Student>>();
            StudentsProvider.studentsCache = new SimpleMemoryCache<List<Student>>();

            // Both caches are replaced before this test, so they are reset even when no connection
            // was made.
            if (i > 0)
            {
                // PapUser looks up the username for PAP_UserID, so the log row stores the
                // connected PAP user's contact details, not the caller's.
                CreateUpdateLog(PapUser(PAP_UserID), SLI_ID);
                return Json(new { Succes = true }, JsonRequestBehavior.AllowGet);
            }

            // On failure the JSON reports Succes as the number 0, not false.
            return Json(new { Succes = 0 }, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [Authorize]
        public JsonResult DeleteConnectedStudent(int PAP_UserID, int SLI_ID)
        {
            var user = SqlUtil.GetUser(this);
            if (user.ID != PAP_UserID) CheckForAccess(user);

            // The student ID is an int here but a string in ConnectStudentToPAP_User; both are
            // sent to SQL as @SLI_ID.
            int i = PAPUserProvider.DeleteConnectedStudent(PAP_UserID, SLI_ID);

            // We reset both the students caches so any new connections will automatically become part of the caches

            StudentsProvider.studentsCacheNoAbs = new SimpleMemoryCache<List<Student>>();
            StudentsProvider.studentsCache = new SimpleMemoryCache<List<Student>>();

            if (i > 0)
            {
                // Closes the open log row for this student and PAP user by setting EndDate.
                SetEnddateLog(PapUser(PAP_UserID), SLI_ID);
                return Json(new { Succes = true }, JsonRequestBehavior.AllowGet);
            }

            return Json(new { Succes = false }, JsonRequestBehavior.AllowGet);
        }

        [Authorize]
        public JsonResult SearchStudent(int Pap_UserID)
        {
            var user = SqlUtil.GetUser(this);
            if (user.ID != Pap_UserID) CheckForAccess(user);
            try
            {
                var students = new List<Student>();

                // Reads the first filter value that the client grid sends in the query string; an
                // empty search returns null, which MVC renders as an empty response.
                string Search = Request.QueryString["filter[filters][0][value]"];
                if (string.IsNullOrEmpty(Search))
                {
                    return null;
                }

                // StudentsProvider.GetStudentsFromSLI receives the PAP user ID along with the
                // search text.
                students = StudentsProvider.GetStudentsFromSLI(Search, Pap_UserID).ToList();

                return Json(students, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                SetErrorMessage(ex);
                // The exception is logged and stored in TempData, then rethrown, so the JSON
                // caller still sees a failed request.
                throw;
            }
        }

        /// <summary>
        /// Throws a plain Exception, so a non-admin request fails with an error instead of a
        /// redirect, unless the calling action catches it.
        /// </summary>
        private void CheckForAccess(User user)
        {
            if (!user.IsAdmin) { throw new Exception("User not allowed!"); }
        }

        /// <summary>
        /// Puts only the short message in TempData for display, but writes the full exception text
        /// to the event log as an error.
        /// </summary>
        private void SetErrorMessage(Exception ex)
        {
            TempData["Error"] = ex.Message;
            LogUtil.Write2Log(string.Join(",", ex), EventLogEntryType.Error);
        }

        /// <summary>The PAP user with the ID, whom the log of his connections names.</summary>
        private User PapUser(int id) => SqlUtil.GetUser(this, SqlUtil.ReadSql("Select UserName From PAP_Users Where ID = @ID", new { ID = id }, reader => reader.Read() ? reader["UserName"].ToString() : null));

        /// <summary>
        /// Opens or refreshes the log entry for a student's connection to a PAP user, taking
        /// contact details from the given user.
        /// </summary>
        private void CreateUpdateLog(User user, string SLI_ID)
        {
            // The CTE limits MERGE to open rows (EndDate NULL) for this student and user. A match
            // refreshes the snapshot and LastUpdated; otherwise a new open row is inserted.
            // CategoryCode is taken from one PAP_Connections row for the student.
            const string sql = @"
Declare @CategoryCode nvarchar(100) = (Select TOP 1 CategoryCode From PAP_Connections Where SLI_ID = @SLI_ID)

;WITH target AS 
(
            SELECT * 
            FROM PAP_Connections_log
            Where
            SLI_ID = @SLI_ID
            And PAP_Users_ID = @PAP_Users_ID
            And EndDate is null
)
MERGE INTO target
USING (
            Select
            @SLI_ID as SLI_ID
            , @PAP_Users_ID As PAP_Users_ID
            , @GivenName As GivenName
            , @SurName As SurName
            , @CategoryCode As CategoryCode
            , @eMail As eMail
            , @PhoneNumber As PhoneNumber
) as source ON (source.SLI_ID = target.SLI_ID) AND (source.PAP_Users_ID = target.PAP_Users_ID)
WHEN MATCHED 
THEN
            Update Set 
            target.GivenName = source.GivenName
            , target.SurName = source.SurName
            , target.CategoryCode = source.CategoryCode
            , target.eMail = source.eMail
            , target.MobilePhone = source.PhoneNumber
            , target.LastUpdated = GetDate()
WHEN NOT MATCHED BY target Then
            Insert (SLI_ID, PAP_Users_ID, GivenName, SurName, CategoryCode, eMail, MobilePhone)
            VALUES (@SLI_ID, @PAP_Users_ID, @GivenName, @SurName, @CategoryCode, @eMail, @PhoneNumber);
--OUTPUT $action, Inserted.*, Deleted.*;

Select SCOPE_IDENTITY() As ID
";
            // The dataset from ReadSqlDataset, which holds the SCOPE_IDENTITY value, is discarded.
            SqlUtil.ReadSqlDataset(sql, new { PAP_Users_ID = user.ID, SLI_ID, user.GivenName, user.SurName, eMail = user.Email, PhoneNumber = user.MobilePhone });
        }

        /// <summary>
        /// Ends the open log entry for a student and PAP user when the connection is removed.
        /// </summary>
        private void SetEnddateLog(User user, int SLI_ID)
        {
            // It differs from CreateUpdateLog only in setting EndDate: an open row is closed with
            // a fresh snapshot, and when none is open a row that is already closed is inserted, so
            // every removal leaves an entry.
            const string sql = @"
Declare @CategoryCode nvarchar(100) = (Select TOP 1 CategoryCode From PAP_Connections Where SLI_ID = @SLI_ID)

;WITH target AS 
(
            SELECT * 
            FROM PAP_Connections_log
            Where
            SLI_ID = @SLI_ID
            And PAP_Users_ID = @PAP_Users_ID
            And EndDate is null
)
MERGE INTO target
USING (
            Select
            @SLI_ID as SLI_ID
            , @PAP_Users_ID As PAP_Users_ID
            , @GivenName As GivenName
            , @SurName As SurName
            , @CategoryCode As CategoryCode
            , @eMail As eMail
            , @PhoneNumber As PhoneNumber
) as source ON (source.SLI_ID = target.SLI_ID) AND (source.PAP_Users_ID = target.PAP_Users_ID)
WHEN MATCHED 
THEN
            Update Set 
            target.GivenName = source.GivenName
            , target.SurName = source.SurName
            , target.CategoryCode = source.CategoryCode
            , target.eMail = source.eMail
            , target.MobilePhone = source.PhoneNumber
            , target.EndDate = GetDate()
            , target.LastUpdated = GetDate()
WHEN NOT MATCHED BY target Then
            Insert (SLI_ID, PAP_Users_ID, GivenName, SurName, CategoryCode, eMail, MobilePhone, EndDate)
            VALUES (@SLI_ID, @PAP_Users_ID, @GivenName, @SurName, @CategoryCode, @eMail, @PhoneNumber, GetDate());
--OUTPUT $action, Inserted.*, Deleted.*;

Select SCOPE_IDENTITY() As ID
";

            // Parameter names must match the @ names in the SQL; SLI_ID, GivenName and SurName
            // take their names from the members passed in.
            SqlUtil.ReadSqlDataset(sql, new { PAP_Users_ID = user.ID, SLI_ID, user.GivenName, user.SurName, eMail = user.Email, PhoneNumber = user.MobilePhone });
        }
    }
}
