using Xunit;

namespace RestService.Tests;

[Collection("service")]
public class HomeworkTests(ServiceFixture service)
{
    static object Homework(string section, string text) => new
    {
        SchoolId = "105", ClassID = "11", Section = section, Subject = "41", Type = "Text", Text = text, HWDate = "2026-12-09", Base64 = "", Hyperlink = ""
    };

    [Fact]
    public void HomeworkToAllSectionsIsSavedOncePerSection()
    {
        var reply = service.Post("SENDASSIGNMENTDATA", Homework("0", "all sections"));
        Assert.Equal("Success", (string)reply["Status"]);
        var rows = service.Rows("SELECT H_W_ID, Section, Visible FROM HomeWork_Class_DateWise WHERE Text = 'all sections' ORDER BY Section");
        Assert.Equal(new[] { "21", "22" }, rows.Select(r => r[1]));
        Assert.All(rows, r => Assert.Equal("1", r[2]));
        Assert.Equal(rows.Max(r => int.Parse(r[0])).ToString(), (string)reply["Id"]);
    }

    [Fact]
    public void HomeworkByFormDataIsSavedPerSection()
    {
        Assert.Equal("Success", (string)service.Post("SENDASSIGNMENTDATABYFORMDATA", Homework("0", "form all"))["Status"]);
        Assert.Equal("Success", (string)service.Post("SENDASSIGNMENTDATABYFORMDATA", Homework("21::22", "form list"))["Status"]);
        Assert.Equal(new[] { new[] { "form all", "21", "1" }, new[] { "form all", "22", "1" }, new[] { "form list", "21", "1" }, new[] { "form list", "22", "1" } },
            service.Rows("SELECT Text, Section, Visible FROM HomeWork_Class_DateWise WHERE Text LIKE 'form %' ORDER BY Text, Section"));
    }

    [Fact]
    public void StudentSubmissionAnswersSuccessWithItsId()
    {
        string homework = service.Rows("INSERT INTO HomeWork_Class_DateWise (SchoolId, ClassID, Section, Subject, Type, Text, HWDate, Visible) VALUES ('105', 11, 21, 41, 'Text', 'sums', '2026-12-09', 1) RETURNING H_W_ID")[0][0];
        string video = service.Rows("INSERT INTO UploadVideoByApp (SchoolId, ClassID, Section, Subject, VHWDate, Title, FileName, FileEXT, Visibility) VALUES ('105', 11, 21, 41, '2026-12-09', 'video', 'v.mp4', '.mp4', true) RETURNING VH_W_ID")[0][0];
        var reply = service.Post("SENDASSIGNMENTDATABYSTUDENT", new { H_W_ID = homework, StudentId = "101", SchoolId = "105", ClassID = "11", Section = "21", Subject = "41", Text = "my answer", Base64 = "" });
        Assert.Equal("Success", (string)reply["Status"]);
        Assert.Equal(service.Rows("SELECT StuRet_H_W_ID FROM HomeWorkSbmitStudentsWise WHERE H_W_ID = " + homework + " AND StudentId = 101").Single()[0], (string)reply["Id"]);

        reply = service.Post("SENDASSIGNMENTDATABYSTUDENT", new { H_W_ID = "V" + video, StudentId = "101", SchoolId = "", ClassID = "0", Section = "0", Subject = "0", Text = "video answer", Base64 = "" });
        Assert.Equal("Success", (string)reply["Status"]);
        var row = service.Rows("SELECT StuRet_H_W_ID, SchoolId, ClassID, Section, Subject FROM UploadVideoByAppSubmitByStudents WHERE VH_W_ID = " + video).Single();
        Assert.Equal(new[] { (string)reply["Id"], "105", "11", "21", "41" }, row);
    }

    [Fact]
    public void TeachersVideoListHoldsOnlyTheirVideosAndTheHomeworkLink()
    {
        service.Sql("""
            INSERT INTO Employee VALUES (62, 5, '9000000002', 'Ravi', 'Raj', '9222222222', '2020-04-01', 1);
            INSERT INTO HomeWork_Class_DateWise (SchoolId, ClassID, Section, Subject, Type, Text, LinkUrl, HWDate, Visible, USER_ID)
              VALUES ('105', 11, 21, 41, 'Text', 'read chapter', 'http://example.org/ch1', '2026-11-05', 1, '9000000001');
            INSERT INTO UploadVideoByApp (SchoolId, ClassID, Section, Subject, VHWDate, Title, Hyperlink, FileName, FileEXT, Visibility, USER_ID)
              VALUES ('105', 11, 21, 41, '2026-11-05', 'mine', '', 'a.mp4', '.mp4', true, '9000000001'),
                     ('105', 11, 21, 41, '2026-11-05', 'other', '', 'b.mp4', '.mp4', true, '9000000002');
            """);
        var list = service.Get("GetAllUploadVideo_Pdf_Audio/SchoolId=9000000001,ClassID=0,Subject=0,FDate=2026-11-01,ToDate=2026-11-30").AsArray();
        Assert.Equal(new[] { "read chapter", "mine" }, list.Select(x => (string)x["Title"]));
        Assert.StartsWith("V", (string)list[1]["H_W_ID"]);
        Assert.Equal("http://example.org/ch1", (string)list[0]["LinkUrl"]);
    }
}
