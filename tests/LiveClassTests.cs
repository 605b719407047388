/*
 * Checks the live-class endpoints of the shared running service. One test inserts two classes for
 * today, one spanning now and one starting two hours ahead, and reads them back for one student
 * and for the whole school. The other test posts a class under a teacher's ten-digit user number
 * with a PASSWORD header and inspects the stored row.
 */
using Xunit;

namespace RestService.Tests;

[Collection("service")]
public class LiveClassTests(ServiceFixture service)
{
    [Fact]
    public void LiveClassInProgressIsCurrentAndALaterOneUpcomingAndTheSchoolListsEachOnce()
    {
        var now = ServiceFixture.Now;
        // Formats an hour offset from Now in the layout the rows store; at 10:30, at(-1) gives
        // today's date with 09:30:00.
        string at(double hours) => now.AddHours(hours).ToString("yyyy-MM-dd HH:mm:ss");
        service.Sql($"""
            INSERT INTO OnlineLiveStream (SchoolId, ClassID, Section, Subject, Live_Class_Date, Title, Stram_Url, StaffID, StartTime, EndTime)
              VALUES ('105', 11, 21, 41, '{now:yyyy-MM-dd}', 'running', 'http://live/1', 61, '{at(-1)}', '{at(1)}'),
                     ('105', 11, 21, 41, '{now:yyyy-MM-dd}', 'later', 'http://live/2', 61, '{at(2)}', '{at(3)}');
            """);
        var classes = service.Get($"GetStudentWiseLiveStream/SchoolId=105,StudentId=101,Date={now:yyyy-MM-dd}").AsArray();
        // The status comes from where Now falls: "running" spans it, so Current, and "later"
        // starts after it, so Upcoming.
        Assert.Equal("Current", (string)classes.Single(c => (string)c["Text"] == "running")["Status"]);
        Assert.Equal("Upcoming", (string)classes.Single(c => (string)c["Text"] == "later")["Status"]);
        // StaffID comes back as the seeded Employee 61's first name, not as the number.
        Assert.Equal("Meena", (string)classes[0]["StaffID"]);
        // StudentId=0 asks for the whole school, and Order() makes the check independent of reply
        // order while still catching a duplicate row.
        var school = service.Get($"GetStudentWiseLiveStream/SchoolId=105,StudentId=0,Date={now:yyyy-MM-dd}").AsArray();
        Assert.Equal(new[] { "later", "running" }, school.Select(c => (string)c["Text"]).Order());
    }

    [Fact]
    public void PostLiveStreamStoresTheClass()
    {
        var reply = service.Post("PostLiveStream", new { SchoolId = "9000000001", ClassID = "11", Section = "22", Subject = "41", HWDate = "2026-12-09", Text = "fractions", Hyperlink = "http://live/f", StaffID = "61", StartTime = "10:00 AM", EndTime = "11:00 AM" },
            ("PASSWORD", "secret"));
        Assert.Equal("Success", (string)reply["Status"]);
        var row = service.Rows("SELECT SchoolId, Section, to_char(Live_Class_Date, 'YYYY-MM-DD'), Stram_Url, StartTime, PASSWORD FROM OnlineLiveStream WHERE Title = 'fractions'").Single();
        Assert.Equal(new[] { "105", "22", "2026-12-09", "http://live/f", "10:00 AM" }, row[..5]);
        // The stored PASSWORD must not contain the header's plain text.
        Assert.DoesNotContain("secret", row[5]);
    }
}
