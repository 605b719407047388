/*
 * Homework tests post assignments, uploads, live streams and student submissions. They read them
 * back through the service's GETs or directly from HomeWork_Class_DateWise, UploadVideoByApp and
 * the submission tables. Pictures are compared with the files under service.Root/img, and uploaded
 * files with those under service.WorkDir. SchoolId is sent either as the school code 105 or as a
 * teacher's user id such as 9000000001, and each endpoint is called in the form it takes.
 */
using Xunit;

namespace RestService.Tests;

[Collection("service")]
public class HomeworkTests(ServiceFixture service)
{
    /// <summary>
    /// Each test starts from these defaults and changes only what it checks, through named
    /// arguments or with.
    /// </summary>
    record Homework(string Section, string Text, string SchoolId = "105", string ClassID = "11", string Subject = "41", string Type = "Text",
        string HWDate = "2026-12-09", string Base64 = "", string Hyperlink = "");

    [Fact]
    public void HomeworkPictureComesBackAndNoPictureGivesThePlaceholder()
    {
        byte[] picture = File.ReadAllBytes(Path.Combine(service.Root, "img/LiveClass.png"));
        var sent = new Homework("21", "with picture");
        // The reply's Id names the stored homework, and it is used to fetch it back.
        var id = (string)service.Post("SENDASSIGNMENTDATA", sent with { Base64 = Convert.ToBase64String(picture) })["Id"];
        var homework = service.Get("GetASSIGNMENTDATA/H_W_ID=" + id);
        Assert.Equal("with picture", (string)homework["Text"]);
        Assert.Equal("09-Dec-2026", (string)homework["HWDate"]);
        // BaseImage is the picture in URL-safe base64: + becomes - and / becomes _.
        Assert.Equal(Convert.ToBase64String(picture).Replace('+', '-').Replace('/', '_'), (string)homework["BaseImage"]);
        // The Url ends in .jpg even though a PNG was sent.
        Assert.EndsWith("/Homework/" + id + ".jpg", (string)homework["Url"]);

        id = (string)service.Post("SENDASSIGNMENTDATA", new Homework("21", "no picture"))["Id"];
        homework = service.Get("GetASSIGNMENTDATA/H_W_ID=" + id);
        // A homework without a picture returns the placeholder NoDoc.png and a Url pointing at it.
        Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(Path.Combine(service.Root, "img/NoDoc.png"))), (string)homework["BaseImage"]);
        Assert.EndsWith("/Homework/NoDoc.png", (string)homework["Url"]);
        // A picture that is not base64 is kept as none, and the post after it still succeeds.
        var reply = service.Post("SENDASSIGNMENTDATA", new Homework("21", "bad picture", Base64: "not a picture!"));
        Assert.Equal("Success", (string)reply["Status"]);
        Assert.EndsWith("/Homework/NoDoc.png", (string)service.Get("GetASSIGNMENTDATA/H_W_ID=" + reply["Id"])["Url"]);
        Assert.Equal("Success", (string)service.Post("SENDASSIGNMENTDATA", new Homework("21", "after bad picture"))["Status"]);
    }

    [Fact]
    public void HomeworkKeepsALinkWithAnApostropheAndNoPlainPassword()
    {
        // The extra tuple is sent as a PASSWORD header with the request.
        var reply = service.Post("SENDASSIGNMENTDATA", new Homework("21", "linked", Hyperlink: "http://example.org/teacher's-notes"), ("PASSWORD", "secret"));
        Assert.Equal("Success", (string)reply["Status"]);
        var row = service.Rows("SELECT LinkUrl, PASSWORD FROM HomeWork_Class_DateWise WHERE H_W_ID = " + reply["Id"]).Single();
        Assert.Equal("http://example.org/teacher's-notes", row[0]);
        // The stored password is neither empty nor the plain text sent.
        Assert.DoesNotContain("secret", row[1]);
        Assert.NotEmpty(row[1]);
    }

    [Fact]
    public void UploadsStoreTheBytesTheyWereSent()
    {
        byte[] bytes = [1, 2, 3, 0, 255, 13, 10, 45, 45];
        // Posts raw bytes as application/octet-stream and parses the JSON reply.
        System.Text.Json.Nodes.JsonNode Upload(byte[] content) => System.Text.Json.Nodes.JsonNode.Parse(service.Http.PostAsync("Upload/", new ByteArrayContent(content) { Headers = { ContentType = new("application/octet-stream") } }).Result.Content.ReadAsStringAsync().Result);
        var file = Upload(bytes);
        // A second upload must get a file of its own and not overwrite the first.
        var next = Upload([9, 8, 7]);
        Assert.Equal("Success", (string)file["Status"]);
        Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(service.WorkDir, (string)file["FilePath"])));
        Assert.Equal([9, 8, 7], File.ReadAllBytes(Path.Combine(service.WorkDir, (string)next["FilePath"])));

        var form = new MultipartFormDataContent { { new StringContent("clip"), "title" }, { new ByteArrayContent(bytes), "file", "clip.mp4" } };
        // The video's details travel as headers of the multipart request, not as form fields.
        foreach (var (name, value) in new[] { ("SchoolId", "9000000001"), ("ClassID", "11"), ("Section", "21"), ("Subject", "41"), ("VHWDate", "2026-12-09"), ("Title", "clip"), ("FEXT", "mp4"), ("PASSWORD", "secret") })
            form.Headers.Add(name, value);
        var reply = service.Http.PostAsync("PostVideoUpload", form).Result;
        Assert.Equal("{\"PostVideoUploadResult\":true}", reply.Content.ReadAsStringAsync().Result);
        var row = service.Rows("SELECT FileName, FileEXT, Section, Visibility, SchoolId, PASSWORD FROM UploadVideoByApp WHERE Title = 'clip'").Single();
        // FEXT mp4 is stored as .mp4, and the teacher's user id 9000000001 is stored as school
        // code 105, with Visibility True.
        Assert.Equal(new[] { ".mp4", "21", "True", "105" }, row[1..5]);
        Assert.DoesNotContain("secret", row[5]);
        // On Linux the backslash path is not rooted, so Path.Combine places it under WorkDir. On
        // Windows the rooted C: path would replace WorkDir.
        Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(service.WorkDir, @"C:\Solnora Com\eduindialogin\UploadVideoByApp", row[0])));
    }

    [Fact]
    public void HomeworkToAllSectionsIsSavedOncePerSection()
    {
        var reply = service.Post("SENDASSIGNMENTDATA", new Homework("0", "all sections"));
        Assert.Equal("Success", (string)reply["Status"]);
        var rows = service.Rows("SELECT H_W_ID, Section, Visible FROM HomeWork_Class_DateWise WHERE Text = 'all sections' ORDER BY Section");
        // Section 0 saves one row for each of the class's sections, 21 and 22.
        Assert.Equal(new[] { "21", "22" }, rows.Select(r => r[1]));
        Assert.All(rows, r => Assert.Equal("1", r[2]));
        // The reply's Id is the highest of the saved rows' ids.
        Assert.Equal(rows.Max(r => int.Parse(r[0])).ToString(), (string)reply["Id"]);
    }

    [Fact]
    public void HomeworkByFormDataIsSavedPerSection()
    {
        Assert.Equal("Success", (string)service.Post("SENDASSIGNMENTDATABYFORMDATA", new Homework("0", "form all"))["Status"]);
        // The form-data endpoint takes a colon list (21::22) as well as 0 and a single section.
        Assert.Equal("Success", (string)service.Post("SENDASSIGNMENTDATABYFORMDATA", new Homework("21::22", "form list"))["Status"]);
        Assert.Equal("Success", (string)service.Post("SENDASSIGNMENTDATABYFORMDATA", new Homework("22", "form one"))["Status"]);
        Assert.Equal(new[] { new[] { "form all", "21", "1" }, new[] { "form all", "22", "1" }, new[] { "form list", "21", "1" }, new[] { "form list", "22", "1" }, new[] { "form one", "22", "1" } },
            service.Rows("SELECT Text, Section, Visible FROM HomeWork_Class_DateWise WHERE Text LIKE 'form %' ORDER BY Text, Section"));
    }

    [Fact]
    public void EachStudentSubmissionAnswersSuccessWithItsOwnId()
    {
        // The helpers insert rows directly and return the generated id through RETURNING.
        string Homework() => service.Rows("INSERT INTO HomeWork_Class_DateWise (SchoolId, ClassID, Section, Subject, Type, Text, HWDate, Visible) VALUES ('105', 11, 21, 41, 'Text', 'sums', '2026-12-09', 1) RETURNING H_W_ID")[0][0];
        string Video() => service.Rows("INSERT INTO UploadVideoByApp (SchoolId, ClassID, Section, Subject, VHWDate, Title, FileName, FileEXT, Visibility) VALUES ('105', 11, 21, 41, '2026-12-09', 'video', 'v.mp4', '.mp4', true) RETURNING VH_W_ID")[0][0];
        // The submission sends no school and zeros for class, section and subject, so any of those
        // stored must come from the homework or video.
        System.Text.Json.Nodes.JsonNode Submit(string id, string student) => service.Post("SENDASSIGNMENTDATABYSTUDENT", new { H_W_ID = id, StudentId = student, SchoolId = "", ClassID = "0", Section = "0", Subject = "0", Text = "my answer", Base64 = "" });

        // The second student's submission, to the older homework, answers its own id.
        string older = Homework(), newer = Homework();
        // The newer homework is answered first, so the latest submission row is not the one the
        // second reply must name.
        Assert.Equal("Success", (string)Submit(newer, "101")["Status"]);
        var reply = Submit(older, "103");
        Assert.Equal("Success", (string)reply["Status"]);
        Assert.Equal(service.Rows("SELECT StuRet_H_W_ID FROM HomeWorkSbmitStudentsWise WHERE H_W_ID = " + older + " AND StudentId = 103").Single()[0], (string)reply["Id"]);

        older = Video();
        newer = Video();
        // A leading V marks the id as a video's, not a homework's.
        Submit("V" + newer, "101");
        reply = Submit("V" + older, "103");
        Assert.Equal("Success", (string)reply["Status"]);
        var row = service.Rows("SELECT StuRet_H_W_ID, SchoolId, ClassID, Section, Subject FROM UploadVideoByAppSubmitByStudents WHERE VH_W_ID = " + older).Single();
        // School, class, section and subject of the stored submission come from the video: 105,
        // 11, 21, 41.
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
        // SchoolId carries teacher 9000000001's user id, which limits the videos to theirs; the
        // teacher 62 row holds the other user id.
        var list = service.Get("GetAllUploadVideo_Pdf_Audio/SchoolId=9000000001,ClassID=0,Subject=0,FDate=2026-11-01,ToDate=2026-11-30").AsArray();
        // The homework comes first, listed by its Text, followed by the teacher's own video. The
        // other teacher's video is left out.
        Assert.Equal(new[] { "read chapter", "mine" }, list.Select(x => (string)x["Title"]));
        // Video entries carry ids prefixed with V.
        Assert.StartsWith("V", (string)list[1]["H_W_ID"]);
        Assert.Equal("http://example.org/ch1", (string)list[0]["LinkUrl"]);
    }

    /// <summary>
    /// Creates a homework on the date and a submission to it by the student, with HFleg 1. It
    /// returns the submission's id.
    /// </summary>
    string Submission(string date, string studentId)
    {
        string homework = service.Rows($"INSERT INTO HomeWork_Class_DateWise (SchoolId, ClassID, Section, Subject, Type, Text, HWDate, Visible) VALUES ('105', 11, 21, 41, 'Text', 'work', '{date}', 1) RETURNING H_W_ID")[0][0];
        return service.Rows($"INSERT INTO HomeWorkSbmitStudentsWise (H_W_ID, StudentId, SchoolId, ClassID, Section, Subject, Text, HWDate, HFleg) VALUES ({homework}, {studentId}, '105', 11, 21, 41, 'my work', '{date}', 1) RETURNING StuRet_H_W_ID")[0][0];
    }

    [Fact]
    public void StudentsHomeworkOfADayListsSubmittedHomeworkAndVideos()
    {
        service.Sql("""
            INSERT INTO Student (StudentId, ClgId, MCSID, Section, Student_name, Roll_No, VillAutoID) VALUES (107, 5, 11, 21, 'Esha', 7, 3);
            INSERT INTO UploadVideoByApp (SchoolId, ClassID, Section, Subject, VHWDate, Title, FileName, FileEXT, Visibility) VALUES ('105', 11, 21, 41, '2026-10-01', 'oct', 'o.mp4', '.mp4', true);
            """);
        Submission("2026-10-01", "107");
        var list = service.Get("GetASSIGNMENTDATA_AllSubject/SchoolId=5,StudentId=107,Date=2026-10-01").AsArray();
        // The homework was submitted. The video, with no submission, shows as Incomplete, with
        // (MP4) after the subject. The Replace calls turn JSON booleans into the True and False of
        // the expected strings.
        Assert.Equal(new[] { "Mathematics/Submitted/True", "Mathematics (MP4)/Incomplete/False" }, list.Select(h => $"{h["SubjectName"]}/{h["Status"]}/{h["IS_SUBMITTED"]}".Replace("true", "True").Replace("false", "False")));
    }

    [Fact]
    public void TeacherSeesSubmissionsToCheck()
    {
        string id = Submission("2026-10-02", "103");
        // The request body is an array of filters. HCheck False asks for unchecked submissions
        // between FDate and TDate.
        var check = new[] { new { SchoolId = "105", ClassID = "11", Section = "21", Subject = "41", HCheck = "False", FDate = "2026-10-02", TDate = "2026-10-02" } };
        var waiting = service.Post("StudentCheckHomework", check).AsArray().Single(h => (string)h["Stu_HW_Id"] == id);
        // IS_CHECKED is a JSON boolean, so ToString gives false.
        Assert.Equal(new[] { "Chetan", "02-Oct-2026", "false" }, new[] { (string)waiting["Student_Name"], (string)waiting["HWDate"], waiting["IS_CHECKED"].ToString() });
        var details = service.Get("StudentCheckHomeworkDetails/Stu_HW_Id=" + id);
        Assert.Equal("my work", (string)details["Check_Text"]);
        // A submission without a picture shows the placeholder image.
        Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(Path.Combine(service.Root, "img/NoDoc.png"))), (string)details["Check_BaseImage"]);
    }

    [Fact]
    public void TeacherSeesOnlyTheirOwnVideosSubmissions()
    {
        service.Sql("""
            INSERT INTO Employee VALUES (63, 5, '9000000003', 'Kiran', 'Kumar', '9333333333', '2020-04-01', 1);
            INSERT INTO UploadVideoByApp (VH_W_ID, SchoolId, ClassID, Section, Subject, VHWDate, Title, FileName, FileEXT, Visibility, USER_ID)
              VALUES (901, '105', 11, 21, 41, '2026-10-04', 'own', 'p.mp4', '.mp4', true, '9000000003'), (902, '105', 11, 21, 41, '2026-10-04', 'others', 'q.mp4', '.mp4', true, '9000000001');
            INSERT INTO UploadVideoByAppSubmitByStudents (StuRet_H_W_ID, VH_W_ID, StudentId, SchoolId, ClassID, Section, Subject, Text, HWDate, HFleg)
              VALUES (951, 901, 101, '105', 11, 21, 41, 'seen', '2026-10-04', 1), (952, 902, 101, '105', 11, 21, 41, 'seen', '2026-10-04', 1);
            """);
        var check = new[] { new { SchoolId = "9000000003", ClassID = "11", Section = "21", Subject = "41", HCheck = "False", FDate = "2026-10-04", TDate = "2026-10-04" } };
        // Only the submission to teacher 9000000003's own video 901 is listed, and its id carries
        // the V prefix.
        Assert.Equal(new[] { "V951" }, service.Post("StudentCheckHomework", check).AsArray().Select(h => (string)h["Stu_HW_Id"]));
    }

    [Fact]
    public void CheckedVideoSubmissionComesBackToTheTeacher()
    {
        service.Sql("INSERT INTO UploadVideoByAppSubmitByStudents (StuRet_H_W_ID, VH_W_ID, StudentId, SchoolId, ClassID, Section, Subject, Text, HWDate, HFleg) VALUES (961, 1, 101, '105', 11, 21, 41, 'video work', '2026-10-05', 1)");
        byte[] picture = File.ReadAllBytes(Path.Combine(service.Root, "img/LiveClass.png"));
        Assert.Equal("Success", (string)service.Post("StudentHomeworkChecked", new { Stu_HW_Id = "V961", Check_Text = "seen it", Check_BaseImage = Convert.ToBase64String(picture) })["Status"]);
        // Checking moves HFleg from 1 to 2 and stores the teacher's text.
        Assert.Equal(new[] { "2", "seen it" }, service.Rows("SELECT HFleg, Tech_Text FROM UploadVideoByAppSubmitByStudents WHERE StuRet_H_W_ID = 961").Single());
        var details = service.Get("StudentCheckHomeworkDetails/Stu_HW_Id=V961");
        Assert.Equal("seen it", (string)details["Tech_Text"]);
        // The teacher's picture comes back here in plain base64.
        Assert.Equal(Convert.ToBase64String(picture), (string)details["Tech_BaseImage"]);
    }

    [Fact]
    public void CheckedHomeworkComesBackToTheStudent()
    {
        string id = Submission("2026-10-03", "101");
        byte[] picture = File.ReadAllBytes(Path.Combine(service.Root, "img/LiveClass.png"));
        var reply = service.Post("StudentHomeworkChecked", new { Stu_HW_Id = id, Check_Text = "well done", Check_BaseImage = Convert.ToBase64String(picture) });
        Assert.Equal("Success", (string)reply["Status"]);
        // Tech_BaseImage reads back as True, a flag, not the picture itself.
        Assert.Equal(new[] { "2", "well done", "True" }, service.Rows("SELECT HFleg, Tech_Text, Tech_BaseImage FROM HomeWorkSbmitStudentsWise WHERE StuRet_H_W_ID = " + id).Single());
        var response = service.Get("HOMEWORK_RESPONSE/Stu_HW_Id=" + id);
        Assert.Equal("well done", (string)response["Check_Text"]);
        // The student's response view gives the same picture in URL-safe base64.
        Assert.Equal(Convert.ToBase64String(picture).Replace('+', '-').Replace('/', '_'), (string)response["Check_BaseImage"]);
    }

    [Fact]
    public void ColonListsPostOneRowPerSection()
    {
        service.Post("SENDASSIGNMENTDATA", new Homework("21::22", "colon homework"));
        Assert.Equal(new[] { "21", "22" }, service.Rows("SELECT Section FROM HomeWork_Class_DateWise WHERE Text = 'colon homework' ORDER BY Section").Select(r => r[0]));
        // The live stream takes the same colon list of sections as homework.
        service.Post("PostLiveStream", new { SchoolId = "105", ClassID = "11", Section = "21::22", Subject = "41", HWDate = "2026-12-09", Text = "colon live", Hyperlink = "", StaffID = "61", StartTime = "10:00 AM", EndTime = "11:00 AM" });
        Assert.Equal(new[] { "21", "22" }, service.Rows("SELECT Section FROM OnlineLiveStream WHERE Title = 'colon live' ORDER BY Section").Select(r => r[0]));
        var form = new MultipartFormDataContent { { new ByteArrayContent([7]), "file", "c.pdf" } };
        // FEXT is given here with its dot, .pdf, and the video endpoint also saves one row per
        // listed section.
        foreach (var (name, value) in new[] { ("SchoolId", "105"), ("ClassID", "11"), ("Section", "21::22"), ("Subject", "41"), ("VHWDate", "2026-12-09"), ("Title", "colon video"), ("Hyperlink", ""), ("FEXT", ".pdf") })
            form.Headers.Add(name, value);
        Assert.Equal("{\"PostVideoUploadResult\":true}", service.Http.PostAsync("PostVideoUpload", form).Result.Content.ReadAsStringAsync().Result);
        Assert.Equal(new[] { "21", "22" }, service.Rows("SELECT Section FROM UploadVideoByApp WHERE Title = 'colon video' ORDER BY Section").Select(r => r[0]));
    }
}
