/*
 * Drives AppToken's store of app access tokens: saving one per user and device, checking a token
 * against its user, listing a user's tokens with their subscription flags, and deleting by token
 * or by id. Deleting by id checks that the token exists and that it belongs to the caller. Each
 * failed check raises a distinct ELDANORExceptionCode.
 */
using System;
using ELDANOR.Data.Controllers;
using Xunit;

namespace ELDANOR.Data.Tests
{
    public class AppTokenTests
    {
        [Fact]
        public void A_token_is_created_validated_renewed_and_deleted()
        {
            using var db = new TestDatabase();
            var expires = DateTime.Today.AddDays(30);

            AppToken.SaveAccessToken(db.Connection, "elev1", "token-1", "device-1", "Phone", expires, 1, "2.0");

            Assert.True(AppToken.CheckIfTokenExist(db.Connection, "token-1", "elev1"));
            // A token matches only the user it was saved for.
            Assert.False(AppToken.CheckIfTokenExist(db.Connection, "token-1", "elev2"));
            var item = Assert.Single(AppToken.GetAppTokens(db.Connection, "elev1"));
            Assert.Equal(expires, item.ExpirationDate);
            Assert.Equal("device-1", item.DeviceId);
            // With no SubScriptions row for the user, the news subscription reads as false.
            Assert.False(item.SubNews);
            Assert.Equal(1, item.SubTimetableHoursBefore);

            // the same device logging in again replaces its token and expiry
            AppToken.SaveAccessToken(db.Connection, "elev1", "token-2", "device-1", "Phone", expires.AddDays(30), 1);
            Assert.False(AppToken.CheckIfTokenExist(db.Connection, "token-1", "elev1"));
            Assert.Equal(expires.AddDays(30), Assert.Single(AppToken.GetAppTokens(db.Connection, "elev1")).ExpirationDate);

            AppToken.DeleteAccessToken(db.Connection, "token-2", "elev1");
            Assert.False(AppToken.CheckIfTokenExist(db.Connection, "token-2", "elev1"));
        }

        [Fact]
        public void An_expired_token_reads_back_with_its_past_expiry_and_subscriptions()
        {
            using var db = new TestDatabase();
            db.Execute("INSERT INTO SubScriptions (UserName, AppSubGrades, AppSubNews, AppSubTimeTable, AppSubTimeTableChanges, AppSubTimeTableHoursBefore) VALUES ('elev1', 'True', 'False', 'True', 'False', 3)");

            // An expiry already in the past is stored and listed as it is; GetAppTokens does not
            // filter out expired tokens.
            AppToken.SaveAccessToken(db.Connection, "elev1", "old", "device-9", "Tablet", DateTime.Today.AddDays(-1), 2);

            var item = Assert.Single(AppToken.GetAppTokens(db.Connection, "elev1"));
            Assert.True(item.ExpirationDate < DateTime.Now);
            Assert.True(item.SubGrades);
            Assert.False(item.SubNews);
            // The 3 comes from the seeded SubScriptions row.
            Assert.Equal(3, item.SubTimetableHoursBefore);
        }

        [Fact]
        public void Only_the_owner_may_delete_a_token_by_id()
        {
            using var db = new TestDatabase();
            AppToken.SaveAccessToken(db.Connection, "elev1", "t", "d", "Phone", DateTime.Today, 1);
            var id = Assert.Single(AppToken.GetAppTokens(db.Connection, "elev1")).Id;

            var notOwner = Assert.Throws<ELDANORException>(() => AppToken.DeleteAppTokenById(db.Connection, "elev2", id));
            // Only one token exists, so id + 1 names none and gives AppTokenDoesNotExist.
            var missing = Assert.Throws<ELDANORException>(() => AppToken.DeleteAppTokenById(db.Connection, "elev1", id + 1));

            Assert.Equal(ELDANORExceptionCode.AppTokenNotOwner, notOwner.ExceptionCode);
            Assert.Equal(ELDANORExceptionCode.AppTokenDoesNotExist, missing.ExceptionCode);
            // The owner's name matches regardless of case.
            AppToken.DeleteAppTokenById(db.Connection, "ELEV1", id);
            Assert.Empty(AppToken.GetAppTokens(db.Connection, "elev1"));
        }
    }
}
