using Xunit;

namespace RestService.Tests;

[Collection("service")]
public class AttendanceTests(ServiceFixture service)
{
    static object Student(string id, string name, string mobile, bool present, string type) => new
    {
        ClassId = "11", ClassName = "VI", StudentId = id, StudentName = name, Mobile = mobile, IsPresent = present, Type = type
    };

    [Fact]
    public void PostAttendanceSendsTheAbsentMessageToAbsenteesOnly()
    {
        var reply = service.Post("PostAttendance", new
        {
            SchoolId = "5", SMSLanguage = "English", SMSTo = "Absent", Type = "Morning", AttendanceDate = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"),
            AttendanceData = new[] { Student("101", "Asha", "9876543210", true, "P"), Student("103", "Chetan", "9876543212", false, "A") }
        });
        Assert.Equal("Sucess", (string)reply["Status"]);
        Assert.DoesNotContain(service.Sms("9876543210"), m => ((string)m["text"]).Contains("absent"));
        var sms = Assert.Single(service.Sms("9876543212"));
        Assert.Equal("weberleads.in", (string)sms["gateway"]);
        Assert.StartsWith("Dear Parents, Your ward Chetan of Class VI is absent today.", (string)sms["text"]);
    }
}
