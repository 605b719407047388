using Xunit;

namespace RestService.Tests;

[Collection("service")]
public class AccountTests(ServiceFixture service)
{
    [Fact]
    public void ForgetPasswordSendsThePasswordBySms()
    {
        service.Sql("INSERT INTO tblLogin VALUES ('9811111111', 'pw1', 5, 'A', '')");
        var reply = service.Post("ForgetPassword/Mob=9811111111", "{}");
        Assert.Equal("Sucess", (string)reply["Status"]);
        var sms = Assert.Single(service.Sms("9811111111"));
        Assert.Contains("पासवर्ड pw1", (string)sms["text"]);
        Assert.Equal(new[] { "ForgetPassword", "Send" }, service.Rows("SELECT Type, Status FROM SmsSend WHERE MobileNo = '9811111111'").Single());
    }
}
