/*
 * Tests the reset request store on its own, using a new instance rather than the application's
 * shared one, so no site or test collection is needed. A second request for the same user makes
 * the first one unknown, and a new request expires more than nine minutes ahead. Looking up an id
 * that no longer exists makes GetRequest throw, and ThrowsAsync demands exactly the Exception
 * type, not a subclass.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ELDANOR.Common;
using Xunit;

namespace FenvoRo.Tests.Sms
{
    // The store of password-reset requests made by SMS (Global_asax.SMS_RequestPasswordList, class SMS_ResetPassword).
    public class ResetPasswordRequestTests
    {
        [Fact]
        public async Task A_request_is_found_by_its_id_until_deleted_and_a_new_one_replaces_the_users_old_one()
        {
            var store = new SMS_ResetPassword();
            var first = await store.AddRequest("student1", "20000001", "SCHOOL", LanguageTypes.en, new List<SMSActions.RecordType> { SMSActions.RecordType.Students });
            var second = await store.AddRequest("student1", "20000001", "SCHOOL", LanguageTypes.en, new List<SMSActions.RecordType> { SMSActions.RecordType.Students });

            Assert.True(second.ExpirationDate > DateTime.Now.AddMinutes(9));
            Assert.Equal("student1", (await store.GetRequest(second.Guid)).UserName);
            await Assert.ThrowsAsync<Exception>(() => store.GetRequest(first.Guid));

            await store.DeleteRequest(second.Guid);
            await Assert.ThrowsAsync<Exception>(() => store.GetRequest(second.Guid));
        }
    }
}
