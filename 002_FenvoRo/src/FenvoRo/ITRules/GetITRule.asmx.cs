/*
 * Serves web methods that a logon client uses to show IT rules to a student and enforce them.
 * GetITRuleForDomainUser picks the rule to show and returns it as XML. Log2DB records each show,
 * acceptance or decline in ITRulesHistory, and an acceptance also puts the user into the rule's
 * directory group through CheckGroupMembership. Sanction and GetITRuleFooter both read the show
 * counter that Log2DB increments: the first decides on a forced logoff, the second writes the
 * footer text. Every user-specific method takes the name after the backslash and looks up the
 * student's domain itself. The domain prefix in the input is not used.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.DirectoryServices;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Services;
using System.Xml;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Helpers;
using UserManagement;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    /// <summary>
    /// Summary description for GetITRule
    /// </summary>
    [WebService(Namespace = "http://www.vendor.example/ITRules/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class GetITRule : WebService
    {
        /// <summary>
        /// Returns "logoff" only when the rule's Sanction is 1 and the user has seen it more times
        /// than allowed after the silent logons. For example, with LogonBeforeShowingRule 2, a
        /// logged count of 8 and LogonAfterShowingRule 5, the check is 8 - 2 = 6 &gt; 5, so the
        /// result is "logoff". A count of 7 gives 5, which is not greater, so the result is null. A
        /// missing history row or any exception also returns null.
        /// </summary>
        [WebMethod]
        public string Sanction(int ITRule_ID, string username)
        {
            var Domain = "";
            string UserName;
            // For "X\a\b", Split gives three parts and only "a" is kept. A name with no backslash
            // leaves Domain empty, so every query below leaves out its domain filter.
            if (username.Contains("\\"))
            {
                UserName = username.Split('\\')[1];
                Domain = Global_asax.FetchDomainFromStudents(UserName);
                if (string.IsNullOrWhiteSpace(Domain))
                {
                    // Callers get this text instead of null or "logoff", so they must treat an
                    // unknown string as "no action".
                    return "User not found in UMS or user domain is blank";
                }
            }
            else
            {
                UserName = username;
            }
            SqlDataReader objConfigurationTableReader;
            // The domain clause is added only when a domain was found, but the @Domain parameter
            // is still added below in every case.
            string NextRuleQuery = @"
Select ITRulesSettings.Sanction, ITRulesSettings.LogonAfterShowingRule, ITRulesSettings.LogonBeforeShowingRule
, ITRulesHistory.LogonTimesBeforeShowingRule
From ITRulesHistory
Join ITRulesSettings On (ITRulesHistory.ITRule_ID = ITRulesSettings.ID)
Where 
(ITRulesHistory.UserName = @Username)
And (ITRulesSettings.ID = @ITRuleID)
" + (!string.IsNullOrWhiteSpace(Domain) ? "And (ITRulesHistory.Domain = @Domain)" : "") + @"
";
            try
            {
                using (var LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                {
                    var lesCmd = new SqlCommand(NextRuleQuery, LocalSQLDBConnection);
                    lesCmd.Parameters.AddWithValue("Username", UserName);
                    lesCmd.Parameters.AddWithValue("Domain", Domain);
                    lesCmd.Parameters.AddWithValue("ITRuleID", ITRule_ID);
                    objConfigurationTableReader = lesCmd.ExecuteReader();
                    if (!objConfigurationTableReader.HasRows)
                    {
                        objConfigurationTableReader.Close();
                        return null;
                    }
                    // Only the first row is used. Without a domain filter, several history rows
                    // for the same user name can match.
                    objConfigurationTableReader.Read();
                    var Sanction = Convert.ToInt32(objConfigurationTableReader["Sanction"]);
                    var LogonAfterShowingRule = Convert.ToInt32(objConfigurationTableReader["LogonAfterShowingRule"]);
                    // Subtracts the configured number of silent logons from the logged count,
                    // which gives the number of times the rule was actually shown. The direct
                    // casts require both columns to hold non-null ints.
                    var LogonBeforeShowingRule = (int)objConfigurationTableReader["LogonTimesBeforeShowingRule"] - (int)objConfigurationTableReader["LogonBeforeShowingRule"];
                    objConfigurationTableReader.Close();
                    if ((Sanction == 1) & (LogonBeforeShowingRule > LogonAfterShowingRule))
                    {
                        return "logoff";
                    }
                    return null;
                }
            }
            catch (Exception ex)
            {
                // The error is logged with the request path and the method name. Control then
                // falls through to null, so a failure never forces a logoff.
                Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("Sanction") + ") Error \r\n" + string.Join("\r\n", ex), EventLogEntryType.Error);
            }
            return null;
        }

        /// <summary>
        /// Records a user's reaction to a rule. Actions 0 and 3 count a show, 1 records acceptance
        /// and ensures group membership, and 2 returns "logoff" without writing anything. Any other
        /// action writes nothing and returns null. The template that links this user to the rule is
        /// resolved first because the acceptance path needs it.
        /// </summary>
        [WebMethod]
        public string Log2DB(int ITRule_ID, int action, string username)
        {
            string query;
            SqlDataReader reader;
            var Domain = "";
            string UserName;
            if(username.Contains("\\"))
            {
                UserName = username.Split('\\')[1];
                Domain = Global_asax.FetchDomainFromStudents(UserName);
                if (string.IsNullOrWhiteSpace(Domain))
                {                    
                    return "User not found in UMS or user domain is blank";
                }
            }
            else
            {
                UserName = username;
            }

            // Finds the configuration template number that is both assigned to the student and
            // bound to this rule.
            query = @"
SELECT Distinct ConfigurationTable.Number
FROM 
(
Select Distinct StudieNr, TemplateNumber
From Students
Where
(Students.StudieNr = @Username)
" + (!string.IsNullOrWhiteSpace(Domain) ? "And (UserDomain = @Domain)" : "") + @"
) As Students 
Join ConfigurationTable ON Students.TemplateNumber = ConfigurationTable.Number
Join ITRulesSettings ON ConfigurationTable.ITRules_ID = ITRulesSettings.ID And ITRulesSettings.ID = @ITRuleID
";
            int TemplateNumber;
            using (var LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                try
                {
                    var hei = new SqlCommand(query, LocalSQLDBConnection);
                    hei.Parameters.AddWithValue("Username", UserName);
                    hei.Parameters.AddWithValue("Domain", Domain);
                    hei.Parameters.AddWithValue("ITRuleID", ITRule_ID);
                    // When no template links the user to the rule, ExecuteScalar returns null and
                    // Convert.ToInt32 turns it into 0. The method then goes on with TemplateNumber
                    // 0.
                    TemplateNumber = Convert.ToInt32(hei.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("Log2DB") + ") Error \r\n" + string.Join("\r\n", ex), EventLogEntryType.Error);
                    // A failed lookup stops the method before any history row is written.
                    return null;
                }

                switch (action)
                {
                    case 0:
                    case 3:
                        // Uses update-then-insert. If no history row matched, @@ROWCOUNT is 0 and
                        // a row is inserted with a count of 1. The timestamp is the current UTC
                        // time shifted by the offset string from DateTimeHelper and stored as
                        // DateTime. The insert writes Domain as given, which is an empty string
                        // when no domain was resolved.
                        query = @"
Declare @GetDate As DateTime = " + "SWITCHOFFSET(Convert(DatetimeOffset, GetUTCDate()), '" + DateTimeHelper.GetTimeZoneOffsetAsString() + @"')

UPDATE ITRulesHistory SET WebPageLastShown = @GetDate, LogonTimesBeforeShowingRule = LogonTimesBeforeShowingRule + 1
WHERE
UserName = @Username
And ITRule_ID = @ITRuleID
" + (!string.IsNullOrWhiteSpace(Domain) ? "And (Domain = @Domain)" : "") + @"

If @@ROWCOUNT = 0
    INSERT INTO ITRulesHistory (ITRule_ID, UserName, Domain, LogonTimesBeforeShowingRule, WebPageLastShown) 
    VALUES (@ITRuleID, @Username, @Domain, 1, @GetDate)
";
                        var lee = new SqlCommand(query, LocalSQLDBConnection);
                        lee.Parameters.AddWithValue("Username", UserName);
                        lee.Parameters.AddWithValue("Domain", Domain);
                        lee.Parameters.AddWithValue("ITRuleID", ITRule_ID);

                        // Unlike the template lookup, failures in these writes are not caught here
                        // and reach the web service caller.
                        lee.ExecuteNonQuery();
                        break;
                    case 1:
                        // Acceptance only updates an existing row and never inserts one. An
                        // acceptance with no earlier show row leaves the history unchanged but
                        // still goes on to the group check.
                        query = @"
Declare @GetDate As DateTime = " + "SWITCHOFFSET(Convert(DatetimeOffset, GetUTCDate()), '" + DateTimeHelper.GetTimeZoneOffsetAsString() + @"')

UPDATE ITRulesHistory SET WebPageLastShown = @GetDate, AcceptedRules = 'True'
WHERE
UserName = @Username
And ITRule_ID = @ITRuleID
" + (!string.IsNullOrWhiteSpace(Domain) ? "And (Domain = @Domain)" : "") + @"
";
                        var les = new SqlCommand(query, LocalSQLDBConnection);
                        les.Parameters.AddWithValue("Username", UserName);
                        les.Parameters.AddWithValue("Domain", Domain);
                        les.Parameters.AddWithValue("ITRuleID", ITRule_ID);
                        les.ExecuteNonQuery();

                        query = @"SELECT ADGroupName FROM ITRulesSettings WHERE ID = @ITRuleID";
                        var lol = new SqlCommand(query, LocalSQLDBConnection);
                        lol.Parameters.AddWithValue("ITRuleID", ITRule_ID);
                        reader = lol.ExecuteReader();
                        // A rule ID with no settings row ends here without touching group
                        // membership.
                        if (!reader.HasRows)
                        {
                            reader.Close();
                            return null;
                        }
                        reader.Read();

                        // Passing true asks for the user to be added when they are not already a
                        // member. The reader stays open while CheckGroupMembership opens its own
                        // connection.
                        CheckGroupMembership(Convert.ToString(reader["ADGroupName"]), UserName, Domain, true, TemplateNumber);
                        reader.Close();
                        break;
                    case 2:
                        // A decline writes nothing and only tells the client to log off.
                        return "logoff";
                }
            }
            return null;
        }

        public void CheckGroupMembership(string GroupName, string UserName, string Domain, bool Join, int TemplateNumber)
        {
            if (string.IsNullOrWhiteSpace(UserName))
            {
                throw new ArgumentException("Username can't be nothing");
            }

            // Matches domains by lowercasing both sides and comparing them ordinally. For example,
            // "CORP" and "corp" pick the same account.
            var _da = Global_asax.domainAccounts.FirstOrDefault(x => String.Equals((x.Domain.ToLower() ?? ""), (Domain.ToLower() ?? ""), StringComparison.Ordinal));
            if (_da == null)
            {
                return;
            }

            var StudentGroupsDirectoryEntry = new DirectoryEntry("LDAP://" + Domain, _da.Username, _da.Password);
            var Member = false;
            string controller;
            var groups = Global_asax.AD_WEB.GetMemberOfGroups(UserName, StudentGroupsDirectoryEntry);
            var LDAPString = "LDAP://" + Domain + "/CN=" + GroupName;

            foreach (var CurrentGroup in groups)
            {
                if (CurrentGroup.ToLower().Contains(LDAPString.ToLower()))
                {
                    Member = true;
                    break;
                }                
            }

            if (Join & (!Member))
            {
                using (var LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                {
                    // Builds the container for the new group. For example, SecurityGroupOUAddUser
                    // "Groups" and ADStringAddUser "DC=corp,DC=local" give
                    // "OU=Groups,DC=corp,DC=local". An empty OU value uses ADStringAddUser alone.
                    var cmdLesSQL = new SqlCommand("select ADStringAddUser, SecurityGroupOUAddUser from ConfigurationTable where Number = @TemplateNumber", LocalSQLDBConnection);
                    cmdLesSQL.Parameters.AddWithValue("TemplateNumber", TemplateNumber);
                    var rdrLes = cmdLesSQL.ExecuteReader();
                    rdrLes.Read();
                    if (rdrLes["SecurityGroupOUAddUser"].ToString() != "")
                        controller = "OU=" + rdrLes["SecurityGroupOUAddUser"] + "," + rdrLes["ADStringAddUser"];
                    else
                        controller = Convert.ToString(rdrLes["ADStringAddUser"]);
                    rdrLes.Close();
                }

                // The group is created before the user is added to it. GroupName is passed for
                // both name arguments and the description is empty.
                Global_asax.AD_WEB.CreateSecurityGroupNoErrorHandling(GroupName, GroupName, controller, "", StudentGroupsDirectoryEntry);
                Global_asax.AD_WEB.AddUser2GroupNoErrorHandling(GroupName, UserName, StudentGroupsDirectoryEntry);

                return;
            }
        }

        /// <summary>
        /// Returns a RuleSettings XML document that describes which rule the client should show. It
        /// first collects the active rule IDs for the student's templates, then the user's history
        /// for those rules. If there is no history, or some rule is not yet accepted, it picks one
        /// rule and writes its ID and button texts. It adds the rule body only once the show
        /// counter has reached LogonBeforeShowingRule. In every other outcome an ITRuleXML element
        /// holding "No rule" is written.
        /// </summary>
        [WebMethod]
        public async Task<string> GetITRuleForDomainUser(int languageID, string UserName, bool CheckOnly)
        {
            var Rules = new Dictionary<int, bool>();
            var Domain = "";
            var User = "";
            var sb = new StringBuilder();
            SqlDataReader reader;
            var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(), Indent = true, IndentChars = "\t", NewLineChars = "\n" };
            var writer = XmlWriter.Create(sb, settings);
            writer.WriteStartElement("RuleSettings");

            // Same name splitting as the other methods. An unknown domain is reported inside the
            // XML rather than as a plain string.
            if (UserName.Contains("\\"))
            {
                User = UserName.Split('\\')[1];
                Domain = Global_asax.FetchDomainFromStudents(User);
                if (string.IsNullOrWhiteSpace(Domain))
                {
                    writer.WriteElementString("ITRuleXML", "User not found in UMS or user domain is blank");
                    writer.WriteEndElement();
                    writer.Close();
                    return sb.ToString();
                }
            }
            else
            {
                User = UserName;
            }
            using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // The batch returns two result sets: table 0 holds the active rule IDs and table 1
                // holds the user's history rows for them. The temp table is dropped first if it
                // already exists on this connection. When table 0 is empty, @@RowCount is 0 and
                // the second SELECT does not run, so table 1 exists only in the non-empty case.
                var hmm = @"
If (EXISTS(select name from tempdb.sys.tables where object_id = object_id('tempdb..#ActiveITRule_IDs'))) 
    Drop Table #ActiveITRule_IDs

Select Distinct ITRulesSettings.ID
Into #ActiveITRule_IDs
From Students
Join ConfigurationTable On ConfigurationTable.Number = Students.TemplateNumber
Join ITRulesSettings ON ConfigurationTable.ITRules_ID = ITRulesSettings.ID
Where
StudieNr = @Username
" + (!string.IsNullOrWhiteSpace(Domain) ? "And (UserDomain = @Domain)" : "") + @"

Select * From #ActiveITRule_IDs

If @@RowCount > 0
    SELECT ITRule_ID, AcceptedRules
    From ITRulesHistory
    Where
    UserName = @Username
    And (ITRule_ID In (Select ID From #ActiveITRule_IDs))
    " + (!string.IsNullOrWhiteSpace(Domain) ? "And (Domain = @Domain)" : "") + @"
    Order By ITRule_ID
";
                var cmdLesSQL = new SqlCommand(hmm, LocalSQLDBConnection);
                cmdLesSQL.Parameters.AddWithValue("Username", User);
                cmdLesSQL.Parameters.AddWithValue("Domain", Domain);
                var ds = new DataSet();
                var adapter = new SqlDataAdapter(cmdLesSQL);
                adapter.Fill(ds);

                // This return must come before any use of Tables[1], because that table is missing
                // when there are no active rules.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    writer.WriteElementString("ITRuleXML", "No rule");
                    writer.WriteEndElement();
                    writer.Close();
                    return sb.ToString();
                }
                foreach (DataRow row in ds.Tables[1].Rows)
                {
                    // Each history row must carry a distinct ITRule_ID, because Dictionary.Add
                    // throws on a repeat. Without a domain filter, rows from several domains can
                    // share one rule ID.
                    Rules.Add(Convert.ToInt32(row["ITRule_ID"]), Convert.ToBoolean(row["AcceptedRules"]));
                }
                // Key 0 from FirstOrDefault means "no unaccepted rule". For example, history {3:
                // true, 7: false} yields key 7, so rule 7 is shown next. History {3: true} yields
                // 0 and the method falls through to "No rule". An empty history shows a rule
                // without any ID filter.
                if ((ds.Tables[1].Rows.Count == 0) || (Rules.FirstOrDefault(x => x.Value == false).Key != 0 && ds.Tables[1].Rows.Count > 0))
                {
                    try
                    {
                        // Without the RuleID filter, TOP 1 has no ORDER BY, so the database
                        // decides which of the user's rules comes back. The left join gives a
                        // counter of 0 when the user has no history for that rule.
                        var Cmd = new SqlCommand(@"
SELECT Top 1 ConfigurationTable.ITRules_ID, ITRulesSettings.AcceptButtonText, ITRulesSettings.DeclineButtonText, ActivitiesWebMergeLists.ID
, ITRulesSettings.LogonBeforeShowingRule, IsNull(ITRulesHistory.LogonTimesBeforeShowingRule, 0) As LogonTimesBeforeShowingRule

FROM 
(
Select Distinct STUDIENR, TemplateNumber
From Students
Where
(Students.StudieNr = @Username)
" + (!string.IsNullOrWhiteSpace(Domain) ? "And (UserDomain = @Domain)" : "") + @"
) As Students
Join ConfigurationTable ON Students.TemplateNumber = ConfigurationTable.Number
Join ITRulesSettings ON ConfigurationTable.ITRules_ID = ITRulesSettings.ID
Join ActivitiesWebMergeLists ON ITRulesSettings.ActivitiesWebMergeListsID = ActivitiesWebMergeLists.ID
Left JOIN ITRulesHistory ON ITRulesSettings.ID = ITRulesHistory.ITRule_ID And ITRulesHistory.UserName = @Username
" + (!string.IsNullOrWhiteSpace(Domain) ? "And (ITRulesHistory.Domain = @Domain)" : "") + @"

WHERE
(ConfigurationTable.ITRules_ID IS NOT NULL)
" + (Rules.FirstOrDefault(x => x.Value == false).Key != 0 ? "And (ITRulesSettings.ID = @RuleID)" : "") + @"
", LocalSQLDBConnection);
                        Cmd.Parameters.AddWithValue("Username", User);
                        Cmd.Parameters.AddWithValue("Domain", Domain);
                        // The parameter is always added and is 0 when the filter clause was left
                        // out.
                        Cmd.Parameters.AddWithValue("RuleID", Rules.FirstOrDefault(x => x.Value == false).Key);
                        reader = await Cmd.ExecuteReaderAsync();
                        // If the query returns no row, reading the columns throws. The catch below
                        // then logs the error and answers "No rule".
                        reader.Read();
                        // This is the merge list ID, which is used below as the letter template
                        // for the rule body.
                        var ID = Convert.ToString(reader["ID"]);
                        writer.WriteElementString("ID", Convert.ToString(reader["ITRules_ID"]));
                        writer.WriteElementString("AcceptButtonText", Convert.ToString(reader["AcceptButtonText"]));
                        writer.WriteElementString("DeclineButtonText", Convert.ToString(reader["DeclineButtonText"]));
                        int LogonBeforeShowingRule = Convert.ToInt32(reader["LogonBeforeShowingRule"]);
                        int LogonTimesBeforeShowingRule = Convert.ToInt32(reader["LogonTimesBeforeShowingRule"]);
                        reader.Close();

                        // For example, with LogonBeforeShowingRule 2, counts 0 and 1 skip the
                        // body: the ID and button elements stay in the XML and "No rule" is
                        // appended at the end. A count of 2 or more shows the rule. Log2DB actions
                        // 0 and 3 raise the count.
                        if (LogonTimesBeforeShowingRule >= LogonBeforeShowingRule)
                        {
                            // With CheckOnly, the reply holds the ID and buttons but no ITRuleXML
                            // element. Callers can tell "would show" apart from the "No rule"
                            // replies by that.
                            if (!CheckOnly)
                            {
                                var MLO = new UserManagement.UserManagement.MergeLetterOptions()
                                {
                                    PrivateBinPath = AppDomain.CurrentDomain.SetupInformation.PrivateBinPath
                                };
                                // Generates the rule body for this single user from the merge list
                                // ID in the requested language, and embeds it as ITRuleXML text.
                                writer.WriteElementString("ITRuleXML", await Global_asax.userManagement.GenerateWelcomeLetterV2(new[] { User }, Convert.ToInt32(ID), "", true, false, false, false, true, languageID, "", "", ELDANOR.Common.SortOrder.StudentIDAsc, MLO));
                            }

                            writer.WriteEndElement();
                            writer.Close();
                            return sb.ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("GetITRuleForDomainUser") + ") Error \r\n" + string.Join("\r\n", ex), EventLogEntryType.Error);
                        writer.WriteElementString("ITRuleXML", "No rule");
                        writer.WriteEndElement();
                        writer.Close();
                        return sb.ToString();
                    }
                }
            }
            writer.WriteElementString("ITRuleXML", "No rule");
            writer.WriteEndElement();
            writer.Close();
            return sb.ToString();
        }

        /// <summary>
        /// Language 0 gets the Danish heading, and every other ID gets the English one.
        /// </summary>
        [WebMethod]
        public string GetITRuleHeader(int languageID)
        {
            switch (languageID)
            {
                case 0:
                    return "<span class='RuleHeader'>IT-Regler</span>";
                case 1:
                    return "<span class='RuleHeader'>IT-Rules</span>";
                default:
                    return "<span class='RuleHeader'>IT-Rules</span>";
            }
        }

        /// <summary>
        /// Reads the same history and settings row as Sanction and turns it into HTML footer text.
        /// Sanction 0 gives a "shown until accepted" notice, Sanction 1 gives a countdown, and any
        /// other value gives null. A missing history row or an error also gives null.
        /// </summary>
        [WebMethod]
        public string GetITRuleFooter(int ITRule_ID, int languageID, string Username)
        {
            var Domain = "";
            string UserName;
            if (Username.Contains("\\"))
            {
                UserName = Username.Split('\\')[1];
                Domain = Global_asax.FetchDomainFromStudents(UserName);
                if (string.IsNullOrWhiteSpace(Domain))
                {
                    return "User not found in UMS or user domain is blank";
                }
            }
            else
            {
                UserName = Username;
            }
            SqlDataReader objConfigurationTableReader;
            string NextRuleQuery = @"
Select ITRulesSettings.Sanction, ITRulesSettings.LogonAfterShowingRule, ITRulesSettings.LogonBeforeShowingRule
, ITRulesHistory.LogonTimesBeforeShowingRule
From ITRulesHistory
Join ITRulesSettings On (ITRulesHistory.ITRule_ID = ITRulesSettings.ID)
Where 
(ITRulesHistory.UserName = @Username)
And (ITRulesSettings.ID = @ITRuleID)
" + (!string.IsNullOrWhiteSpace(Domain) ? "And (ITRulesHistory.Domain = @Domain)" : "") + @"
";
            try
            {
                using (var LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                {
                    var lesCmd = new SqlCommand(NextRuleQuery, LocalSQLDBConnection);
                    lesCmd.Parameters.AddWithValue("Username", UserName);
                    lesCmd.Parameters.AddWithValue("Domain", Domain);
                    lesCmd.Parameters.AddWithValue("ITRuleID", ITRule_ID);
                    objConfigurationTableReader = lesCmd.ExecuteReader();
                    if (!objConfigurationTableReader.HasRows)
                    {
                        objConfigurationTableReader.Close();
                        return null;
                    }
                    objConfigurationTableReader.Read();
                    var Sanction = Convert.ToInt32(objConfigurationTableReader["Sanction"]);
                    var LogonAfterShowingRule = Convert.ToInt32(objConfigurationTableReader["LogonAfterShowingRule"]);
                    // Despite its name, this holds the number of real shows after the silent
                    // logons. For example, a logged count of 8 with LogonBeforeShowingRule 2 gives
                    // 6.
                    var LogonTimesBeforeShowingRule = (int)objConfigurationTableReader["LogonTimesBeforeShowingRule"] - (int)objConfigurationTableReader["LogonBeforeShowingRule"];
                    objConfigurationTableReader.Close();

                    switch (Sanction)
                    {
                        // Only language 1 gets the English notice. Language 0 and any unknown ID
                        // get the Danish one, unlike the header, which defaults to English.
                        case 0:
                            switch (languageID)
                            {
                                case 0:
                                    return "<span class='RuleFooterBody'>Disse regler vil blive vist indtil du accepterer dem!</span>";
                                case 1:
                                    return "<span class='RuleFooterBody'>You will see this nag-screen until you accept!</span>";
                                default:
                                    return "<span class='RuleFooterBody'>Disse regler vil blive vist indtil du accepterer dem!</span>";
                            }
                        case 1:
                            string Message;
                            switch (languageID)
                            {
                                case 0:
                                    // For example, 6 shows with LogonAfterShowingRule 10 reads "6
                                    // ud af 10" and leaves 4 more chances. When the difference
                                    // reaches 0 or goes below it, the warning "now" variant is
                                    // used instead. Sanction starts returning "logoff" once shows
                                    // exceed LogonAfterShowingRule.
                                    Message = "<span class='RuleFooterHeader'>Skolens it-regler er blevet vist " + LogonTimesBeforeShowingRule.ToString() + " ud af " + LogonAfterShowingRule.ToString() + " gange.</span>" + "<br>";
                                    if ((LogonAfterShowingRule - LogonTimesBeforeShowingRule) > 0)
                                    {
                                        Message = Message + "<span class='RuleFooterBody'>Såfremt du ikke acceptere betingelserne, indenfor " + (LogonAfterShowingRule - LogonTimesBeforeShowingRule).ToString() + " gange, ";
                                        Message = Message + "vil det ikke længere være muligt at logge på skolens maskiner.</span>";
                                    }
                                    else
                                    {
                                        Message = Message + "<span class='RuleFooterBodyWarning'>Såfremt du ikke acceptere betingelserne nu, ";
                                        Message = Message + "vil det ikke længere være muligt at logge på skolens maskiner.</span>";
                                    }
                                    break;
                                case 1:
                                    // Same countdown and thresholds as the Danish branch, with
                                    // English text.
                                    Message = "<span class='RuleFooterHeader'>The IT rules have been shown " + LogonTimesBeforeShowingRule.ToString() + " out of " + LogonAfterShowingRule.ToString() + " times.</span>" + "<br>";
                                    if ((LogonAfterShowingRule - LogonTimesBeforeShowingRule) > 0)
                                    {
                                        Message = Message + "<span class='RuleFooterBody'>If you do not accept the conditions, within " + (LogonAfterShowingRule - LogonTimesBeforeShowingRule).ToString() + " times, ";
                                        Message = Message + "you will no longer be able to log on the school machines.</span>";
                                    }
                                    else
                                    {
                                        Message = Message + "<span class='RuleFooterBodyWarning'>If you do not accept the conditions now, ";
                                        Message = Message + "you will no longer be able to log on the school machines.</span>";
                                    }
                                    break;
                                default:
                                    // Unknown language IDs repeat the language 0 text.
                                    Message = "<span class='RuleFooterHeader'>Skolens it-regler er blevet vist " + LogonTimesBeforeShowingRule.ToString() + " ud af " + LogonAfterShowingRule.ToString() + " gange.</span>" + "<br>";
                                    if ((LogonAfterShowingRule - LogonTimesBeforeShowingRule) > 0)
                                    {
                                        Message = Message + "<span class='RuleFooterBody'>Såfremt du ikke acceptere betingelserne, indenfor " + (LogonAfterShowingRule - LogonTimesBeforeShowingRule).ToString() + " gange, ";
                                        Message = Message + "vil det ikke længere være muligt at logge på skolens maskiner.</span>";
                                    }
                                    else
                                    {
                                        Message = Message + "<span class='RuleFooterBodyWarning'>Såfremt du ikke acceptere betingelserne nu, ";
                                        Message = Message + "vil det ikke længere være muligt at logge på skolens maskiner.</span>";
                                    }
                                    break;
                            }
                            return Message;
                        default:
                            return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("GetITRuleFooter") + ") Error \r\n" + string.Join("\r\n", ex), EventLogEntryType.Error);
                return null;
            }
        }


        /// <summary>
        /// Maps the request's Host header to a site ID and returns that site's language as an
        /// integer string. A result of -1 means the host is not configured, so a warning is logged
        /// and the global LanguageID is returned instead.
        /// </summary>
        [WebMethod]
        public string GetDefaultLanguage()
        {

            int WebSiteID = Global_asax.GetWebSiteIDFromHostHeaderName(HttpContext.Current.Request.ServerVariables["HTTP_HOST"]);
            if (WebSiteID == -1)
            {
                Global_asax.objEventLog.WriteEntry("No hostheader information in UMS for = " + HttpContext.Current.Request.ServerVariables["HTTP_HOST"], EventLogEntryType.Warning);
                return Convert.ToInt32(Global_asax.LanguageID).ToString();
            }
            return Convert.ToInt32(Global_asax.WebSiteSettings[WebSiteID].LanguageID).ToString();

        }

        /// <summary>
        /// Returns a Language XML element with two switch-button captions. Every language ID yields
        /// the same pair of captions. On an exception it returns null. The end element is written
        /// only after the try block succeeds.
        /// </summary>
        [WebMethod]
        public string GetLanguageStrings(int LanguageID, int ITRuleID)
        {
            var sb = new StringBuilder();
            var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(), Indent = true, IndentChars = "\t", NewLineChars = "\n" };
            var writer = XmlWriter.Create(sb, settings);
            try
            {
                writer.WriteStartElement("Language");
                switch (LanguageID)
                {
                    case 0:
                        writer.WriteElementString("ChangeToDK", "Skift til Dansk");
                        writer.WriteElementString("ChangeToUS", "Change to English");
                        break;
                    case 1:
                        writer.WriteElementString("ChangeToDK", "Skift til Dansk");
                        writer.WriteElementString("ChangeToUS", "Change to English");
                        break;
                    default:
                        writer.WriteElementString("ChangeToDK", "Skift til Dansk");
                        writer.WriteElementString("ChangeToUS", "Change to English");
                        break;
                }
            }
            catch (Exception ex)
            {
                Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("GetLanguageStrings") + ") Error \r\n" + string.Join("\r\n", ex), EventLogEntryType.Error);
                return null;
            }
            writer.WriteEndElement();
            writer.Close();
            return sb.ToString();
        }
    }
}
