/*
 * Account tests seed rows with service.Sql, call the running service with Post or Get, and then
 * check the JSON reply, the SMS messages captured for a mobile number, and the rows that
 * service.Rows reads back as strings. Classes in the "service" collection run one after another
 * rather than in parallel. They read and write the same tables, so each test uses mobile numbers
 * of its own.
 */
using Xunit;

namespace RestService.Tests;

[Collection("service")]
public class AccountTests(ServiceFixture service)
{
    [Fact]
    public void ForgetPasswordSendsThePasswordBySms()
    {
        // tblLogin is filled by position. ErrorPathsTheCodeChecks inserts the same kind of row
        // with NULL in the third column, and there ForgetPassword answers Faild instead.
        service.Sql("INSERT INTO tblLogin VALUES ('9811111111', 'ab&cd #1', 5, 'A', '')");
        var reply = service.Post("ForgetPassword/Mob=9811111111", "{}");
        Assert.Equal("Sucess", (string)reply["Status"]);
        var sms = Assert.Single(service.Sms("9811111111"));
        // The ampersand, hash and space in the stored password reach the SMS text unchanged,
        // inside the Hindi sentence.
        Assert.Contains("पासवर्ड ab&cd #1 है", (string)sms["text"]);
        // Each message sent is also logged in SmsSend with its type and status, one row here for
        // the one SMS.
        Assert.Equal(new[] { "ForgetPassword", "Send" }, service.Rows("SELECT Type, Status FROM SmsSend WHERE MobileNo = '9811111111'").Single());
    }

    [Fact]
    public void ProfileEditUpdatesTheUser()
    {
        service.Sql("INSERT INTO MobileDirectUser (STUDENT_NAME, MOBILE_USERID, PASSWORD) VALUES ('Old', '9797979797', 'pw')");
        // PASSWORD is left out of the payload, and DOB and PHOTO are empty strings.
        var reply = service.Post("PostUserEditProfile", new { STUDENT_NAME = "New", FATHER_NAME = "F", SCHOOL_NAME = "S", SCHOOL_ADDRESS = "A", CLASS = "VI", DOB = "", ADDRESS = "Rampur", MOBILE_USERID = "9797979797", PHOTO = "" });
        Assert.Equal("Profile Update Successfully", (string)reply["Message"]);
        // The stored password stays 'pw', so an edit without a password does not blank the
        // existing one.
        Assert.Equal(new[] { "New", "Rampur", "pw" }, service.Rows("SELECT STUDENT_NAME, ADDRESS, PASSWORD FROM MobileDirectUser WHERE MOBILE_USERID = '9797979797'").Single());
    }

    [Fact]
    public void FcmKeyAndAutoUpdateAreStored()
    {
        service.Sql("INSERT INTO tblLogin VALUES ('9822222222', 'pw', 5, 'A', '')");
        // PostUpdateFcmKey spells its status Success, while MobileAutoUpdate answers Sucess; each
        // assertion compares the exact string that endpoint returns.
        Assert.Equal("Success", (string)service.Post("PostUpdateFcmKey", new { UserName = "9822222222", Fcm_Key = "key-1" })["Status"]);
        Assert.Equal("key-1", service.Rows("SELECT FcmKey FROM tblLogin WHERE UserName = '9822222222'").Single()[0]);
        Assert.Equal("Sucess", (string)service.Get("MobileAutoUpdate/AutoUpdate=True")["Status"]);
        // The flag from the GET path is stored as the text True, and only one MobAutoUpdate row
        // exists afterwards.
        Assert.Equal("True", service.Rows("SELECT AutoUpdate FROM MobAutoUpdate").Single()[0]);
    }

    [Fact]
    public void AlertsAreListedAndPostAlertsTogglesReadStatus()
    {
        service.Sql("INSERT INTO Alerts (Id, CreatedOn, AssignedTo, ReadStatus, Actionable, Title) VALUES ('a1', '2026-12-01 10:00', 'u1', false, true, 'Fee due')");
        var alert = service.Get("Alerts/UserID=u1").AsArray().Single();
        // CreatedOn comes back formatted dd-MMM-yyyy. ReadStatus and Actionable are JSON booleans,
        // and ToString gives their lowercase form.
        Assert.Equal(new[] { "a1", "01-Dec-2026", "Fee due", "false", "true" }, new[] { (string)alert["Id"], (string)alert["CreatedOn"], (string)alert["Title"], alert["ReadStatus"].ToString(), alert["Actionable"].ToString() });
        Assert.Equal("Success", (string)service.Post("PostAlerts", new { Id = "a1" })["Status"]);
        // Posting the alert's Id turns its ReadStatus from false to true.
        Assert.Equal("true", service.Get("Alerts/UserID=u1")[0]["ReadStatus"].ToString());
    }

    [Fact]
    public void ErrorPathsTheCodeChecks()
    {
        // An unknown mobile gives a reply without a Status value, so the cast yields null.
        Assert.Null((string)service.Post("ForgetPassword/Mob=9800000000", "{}")["Status"]);
        service.Sql("INSERT INTO tblLogin VALUES ('9833333333', 'pw', NULL, 'A', '')");
        Assert.Equal("Faild", (string)service.Post("ForgetPassword/Mob=9833333333", "{}")["Status"]);
        // No SMS is captured for the unknown number.
        Assert.Empty(service.Sms("9800000000"));
        Assert.Equal("Invalid Uname", (string)service.Post("PostUpdateFcmKey", new { UserName = "nobody", Fcm_Key = "k" })["Message"]);
        service.Sql("INSERT INTO MobileDirectUser (STUDENT_NAME, MOBILE_USERID) VALUES ('Taken', '9696969696')");
        var signUp = service.Post("PostSignUpUser", new { STUDENT_NAME = "Other", MOBILE_USERID = "9696969696", PASSWORD = "x" });
        // Sign-up refuses a MOBILE_USERID that already has a MobileDirectUser row.
        Assert.Equal(new[] { "Faild", "User Id Is Already Exist!" }, new[] { (string)signUp["Status"], (string)signUp["Message"] });
        // A submission with empty Text and an empty Base64 answers Faild.
        Assert.Equal("Faild", (string)service.Post("SENDASSIGNMENTDATABYSTUDENT", new { H_W_ID = "1", StudentId = "101", Text = "", Base64 = "" })["Status"]);
    }
}
