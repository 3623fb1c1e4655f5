/*
 * Loads SMS templates the current user may see and sends SMS messages to a single user or to the
 * members of an activity. LoadSMSTemplates reads the templates once and filters them by the user's
 * group membership for Absence_Stat. SendSMS checks the site's SMS license, the message text and
 * the recipients, logging to the event log and throwing on each failure. It then asks
 * userManagement to expand the request into one message per recipient. SendSMStoList sends those
 * messages through the modem, writes each outcome to the SMS log, and skips duplicates and users
 * who never receive SMS. After its first non-timeout failure it stops calling the modem for the
 * rest of the list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
using System.Linq;
using System.Web;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Absence;
using ELDANOR.Common;
using FenvoRo.Services;

namespace FenvoRo.Dallefen.SMS
{
    public class SMSHandler
    {

        /// <summary>
        /// A template with no ADGroup is returned to everyone. A template with a group is returned
        /// only when the user's group list contains the lowercased group name. For example, ADGroup
        /// "Teachers" matches only if the list holds "teachers", so the list must hold lowercase
        /// names for a match.
        /// </summary>
        public static async Task<List<SMSTemplate>> LoadSMSTemplates(UserVariables UserVariablesObject)
        {
            List<SMSTemplate> myList = new List<SMSTemplate>();
            string sqlStr = "Select * From SMSTemplates WHERE (EntryType = 0) Order By Description";
            DataSet ds = SqlUtils.ReadSqlDataset(sqlStr);

            // The group list is fetched once, before the loop, and reused for every template row.
            List<string> groups = await GroupMembershipService.GetGroupsForUser(UserVariablesObject, UMSPrograms.Absence_Stat, Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UseLoginFrom);
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                var m = new SMSTemplate
                {
                    ADGroup = Convert.ToString(dr["ADGroup"]),
                    Description = Convert.ToString(dr["Description"]),
                    ID = Convert.ToInt32(dr["ID"]),
                    Confidential = Convert.ToBoolean(dr["confidential"]),
                    TemplateText = Convert.ToString(dr["TemplateText"])
                };
                // A group name that is empty or only whitespace counts as no group, so the
                // template is shown to all users.
                if (!string.IsNullOrWhiteSpace(m.ADGroup))
                {
                    if (groups.Contains(m.ADGroup.ToString().ToLower()))
                    {
                        myList.Add(m);
                    }
                }
                else
                {
                    myList.Add(m);
                }
            }
            return myList;
        }



        /// <summary>
        /// Returns the number of messages the modem accepted, as a string. Message must not be
        /// null, since it is trimmed before the emptiness check.
        /// </summary>
        public static async Task<string> SendSMS(string Message, string UserName, string activity, bool IncludeFuture, bool confidential, bool AllowReply, UserVariables UserVariablesObject)
        {
            List<UserManagement.SMS> SMSMessages = new List<UserManagement.SMS>();
            // The single-user array is passed to GenerateSMS only in the user-name branch; the
            // activity branch passes null instead.
            string[] users = new[] { UserName };
            int SMSsendCount = 0;

            //Check if user license exist
            if (!Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSLicense)
            {
                Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("SendSMS") + ") No sms license found - from absence_stat", System.Diagnostics.EventLogEntryType.Error);
                throw new Exception("No sms license found.");
            }


            //Check if there is a message to send
            if (string.IsNullOrWhiteSpace(Message.Trim()))
            {
                Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("SendSMS") + ") Message is empty - from absence_stat", System.Diagnostics.EventLogEntryType.Error);
                throw new Exception("Message is empty.");
            }


            //Check if there is any receptient
            if (string.IsNullOrWhiteSpace(UserName) & string.IsNullOrWhiteSpace(activity))
            {
                Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("SendSMS") + ") Need aleast one receptient - from absence_stat", System.Diagnostics.EventLogEntryType.Error);
                throw new Exception("Need aleast one receptient.");
            }

            var sendSMSOptions = new UserManagement.UserManagement.GenerateSMSOptions
            {
                FutureUsers = IncludeFuture,
            };

            //Generate SMSes based up who sSMS should be sent to, activity or username
            if (string.IsNullOrWhiteSpace(UserName) & !string.IsNullOrWhiteSpace(activity))
            {
                // The sender is the current user, and placeholders in the message are replaced
                // using the site's settings before messages are generated for the activity's
                // members.
                SMSMessages.AddRange(await Global_asax.userManagement.GenerateSMS(UserVariablesObject.UserName, Global_asax.SMSReplaceWebVariables(Message, UserVariablesObject.WebSiteID), null, activity, sendSMSOptions));
            }
            else if (!string.IsNullOrWhiteSpace(UserName) & string.IsNullOrWhiteSpace(activity))
            {
                SMSMessages.AddRange(await Global_asax.userManagement.GenerateSMS(UserVariablesObject.UserName, Global_asax.SMSReplaceWebVariables(Message, UserVariablesObject.WebSiteID), users, activity, sendSMSOptions));
            }

            //Send sms
            if (SMSMessages.Count > 0)
            {
                SMSsendCount = await SendSMStoList(SMSMessages, confidential, AllowReply, UserVariablesObject);
            }

            return SMSsendCount.ToString();
        }


        /// <summary>
        /// Returns only the number of messages the modem accepted. Skipped, duplicate and failed
        /// messages are not counted.
        /// </summary>
        private static async Task<int> SendSMStoList(List<UserManagement.SMS> smsTo, bool confidential, bool AllowReply, UserVariables UserVariablesObject)
        {
            string methodName = Global_asax.userManagement.GetActualAsyncMethodName("SendSMStoList");
            var AbsolutePath = HttpContext.Current.Request.Url.AbsolutePath;

            bool smsModemError = false;
            //Uses a string array to an easy way find out if the same recipient already has been sent a message. Doesn have to be string, but int didnt seem quite right to be able to index a char in the phonenumber/message string combined.
            string[] sendSMSArr = new string[smsTo.Count + 1];
            var counter = 0;
            var sentCount = 0;
            // Without a sender user name nothing is sent or logged, and 0 is returned.
            if (string.IsNullOrEmpty(UserVariablesObject.UserName))
            {
                return 0;
            }

            foreach (var userInfo in smsTo)
            {
                //checking to see if the phone number has recieved the message or it it's empty - if any of symptoms are true the SMS won't be send
                if (userInfo.NeverReceiveSMS)
                {
                    // Users flagged as never receiving SMS are written to the event log only. They
                    // get no SMS log entry and are not added to the duplicate list.
                    Global_asax.objEventLog.WriteEntry("(" + AbsolutePath + ")(" + methodName + ") Brugere vil ikke modtage SMS\r\nUserName = " + userInfo.Username + "\r\nDomain = " + userInfo.Domain + "\r\nPhonenumber = " + userInfo.PhoneNumber + "\r\nMessage = " + userInfo.Message, System.Diagnostics.EventLogEntryType.Error);
                    continue;
                }
                // A duplicate means the same phone number and the same text. Two entries for one
                // number with text "A" send once, while "A" and "B" to the same number are both
                // sent.
                bool containsItem = sendSMSArr.Contains(userInfo.PhoneNumber + "\r\n" + userInfo.Message);
                // An entry with an empty phone number or blank text is skipped without any log
                // entry. Message.Trim requires the text to be non-null.
                if (!containsItem & !string.IsNullOrEmpty(userInfo.PhoneNumber) & !string.IsNullOrEmpty(userInfo.Message.Trim()))
                {
                    var newSMS = new ELDANOR.Common.SMS.SMS
                    {
                        SendToPhone = userInfo.PhoneNumber,
                        Message = userInfo.Message,
                        ModemType = Global_asax.SMSSettings.ModemType,
                        SendToUserName = userInfo.Username,
                        SendToDomain = userInfo.Domain,

                        //Write from user as sender
                        SendFromUserName = UserVariablesObject.UserName,
                        SendFromDomain = UserVariablesObject.Domain,

                        WhenSubmitted = DateTime.Now,
                        AllowAnswerBack = AllowReply,
                        Confidential = confidential,
                        EntryType = ELDANOR.Common.SMS.EntryTypes.AbsenceRegistration,
                        UMSWebGeneralSettings_ID = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UMSWebGeneralSettings_ID
                    };

                    //checking to see if there was any error sending to the modem already so it won't try sending to modem for each message.
                    if (!smsModemError)
                    {
                        // On success the modem's ID is stored, the entry is marked Sent with a
                        // send time, and it is written to the SMS log.
                        try
                        {
                            var smsID = await Global_asax.SMS.SendSMS2User(Global_asax.SMSSettings, newSMS);
                            newSMS.SMS_ID = smsID;
                            sentCount += 1;
                            newSMS.Status = ELDANOR.Common.SMS.SMSStatus.Sent;
                            newSMS.WhenSent = DateTime.Now;
                            await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, newSMS);
                        }
                        catch (ELDANOR.UMSException ex)
                        {
                            // A modem timeout is logged with status NoSIMCard but does not set
                            // smsModemError, so later messages still go to the modem. A non-Danish
                            // number error is ignored entirely: no event log entry, no SMS log
                            // entry, and the loop continues.
                            if (ex.ExceptionCode == ELDANOR.UMSExceptionCode.SMSModemTimeOutException)
                            {
                                Global_asax.objEventLog.WriteEntry("(" + AbsolutePath + ")(" + methodName + ") SendSMS2User Error  = " + ex.Message + "\r\nUserName = " + userInfo.Username + "\r\nDomain = " + userInfo.Domain + "\r\nPhonenumber = " + userInfo.PhoneNumber + "\r\nMessage = " + userInfo.Message, System.Diagnostics.EventLogEntryType.Error);
                                newSMS.Status = ELDANOR.Common.SMS.SMSStatus.NoSIMCard;
                                await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, newSMS);
                            }
                            else if (ex.ExceptionCode != ELDANOR.UMSExceptionCode.SMSPhoneNumberNotDanish)
                            {
                                Global_asax.objEventLog.WriteEntry("(" + AbsolutePath + ")(" + methodName + ") SendSMS2User Error  = " + ex.Message + "\r\nUserName = " + userInfo.Username + "\r\nDomain = " + userInfo.Domain + "\r\nPhonenumber = " + userInfo.PhoneNumber + "\r\nMessage = " + userInfo.Message, System.Diagnostics.EventLogEntryType.Error);
                                newSMS.Status = ELDANOR.Common.SMS.SMSStatus.UnknownError;
                                await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, newSMS);

                                // Any other UMS error sets the flag, so every later message in
                                // this call skips the modem.
                                smsModemError = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            Global_asax.objEventLog.WriteEntry("(" + AbsolutePath + ")(" + methodName + ") SendSMS2User Error  = " + ex.Message + "\r\nUserName = " + userInfo.Username + "\r\nDomain = " + userInfo.Domain + "\r\nPhonenumber = " + userInfo.PhoneNumber + "\r\nMessage = " + userInfo.Message, System.Diagnostics.EventLogEntryType.Error);
                            newSMS.Status = ELDANOR.Common.SMS.SMSStatus.UnknownError;
                            await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, newSMS);

                            // Exceptions of any other type also set the flag, in the same way as
                            // UMS errors.
                            smsModemError = true;
                        }
                    }
                    else
                    {
                        // Once the flag is set, each remaining message is written to the SMS log
                        // as UnknownError without an attempt to send it.
                        newSMS.Status = ELDANOR.Common.SMS.SMSStatus.UnknownError;
                        await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, newSMS);
                        Global_asax.objEventLog.WriteEntry("(" + AbsolutePath + ")(" + methodName + ") WriteSMS2LogManual Modem error\r\nUserName = " + userInfo.Username + "\r\nDomain = " + userInfo.Domain + "\r\nPhonenumber = " + userInfo.PhoneNumber + "\r\nMessage = " + userInfo.Message, System.Diagnostics.EventLogEntryType.Error);
                    }
                    // The key is recorded whether the message was sent, failed or was blocked by
                    // the flag, so the same text to the same number is not tried again in this
                    // call.
                    sendSMSArr[counter] = userInfo.PhoneNumber + "\r\n" + userInfo.Message;
                    counter += 1;
                }
            }
            return sentCount;
        }

    }
}
