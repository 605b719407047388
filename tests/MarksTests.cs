/*
 * Drives PostSubjectWiseMarks and GetSubjectWiseMarks through the shared service and checks the
 * MARKS2 rows they leave behind. Entry builds one student's item fixed to class 11, section 21,
 * term 1 and subject MATH. A MAUTOID of "0" adds a row, and a row's own MAUTOID updates that row
 * in place. Students 9000 and up exist only as marks rows.
 */
using Xunit;

namespace RestService.Tests;

[Collection("service")]
public class MarksTests(ServiceFixture service)
{
    /// <summary>
    /// Only the student, the obtained mark, Max_Obt and MAUTOID vary, and all practical, activity
    /// and oral figures stay zero.
    /// </summary>
    static object Entry(string studentId, int obt, int max = 100, string mautoid = "0") => new
    {
        ClassId = "11", TermId = "1", Section = "21", SubjectId = "MATH", SubjectName = "Mathematics", MAUTOID = mautoid, StudentId = studentId,
        ScholarNo = "S" + studentId, RollNo = "1", Max_Obt = max, Max_Pra = 0, Max_Act = 0, Max_Orl = 0, Obt = obt, Pra = 0, Act = 0, Orl = 0, Status = "0"
    };

    [Fact]
    public void MarksArePostedThenReadBackAndUpdated()
    {
        Assert.Equal("Success", (string)service.Post("PostSubjectWiseMarks", new { SchoolId = "5", SubjectWiseStudentList = new[] { Entry("103", 55) } })["Status"]);
        var marks = service.Get("GetSubjectWiseMarks/SchoolId=5,ClassID=11,Section=21,TermId=1,SubjectId=MATH")[0]["SubjectWiseStudentList"].AsArray();
        var chetan = marks.Single(m => (string)m["StudentId"] == "103");
        Assert.Equal(55, (int)chetan["Obt"]);
        // The maxima read back as the seeded SubjectInfo's 80 and 10, not as the posted 100 and 0.
        Assert.Equal(80, (int)chetan["Max_Obt"]);
        Assert.Equal(10, (int)chetan["Max_Pra"]);
        Assert.Equal("A", (string)chetan["SectionName"]);

        service.Post("PostSubjectWiseMarks", new { SchoolId = "5", SubjectWiseStudentList = new[] { Entry("103", 75, mautoid: (string)chetan["MAUTOID"]) } });
        // Single() shows that the second post rewrote the row instead of adding one, and 75 of 100
        // grades B1 with result 0.
        Assert.Equal(new[] { "75", "B1", "0" }, service.Rows("SELECT OBTANMARKS1, GRADE1, RESULT1 FROM MARKS2 WHERE StudentId = 103").Single());
    }

    [Fact]
    public void GradeAndResultFollowTheBands()
    {
        // Each score posts against 100 as students 9000 to 9010, then 0 of 0 as 9100 and 181 of
        // 200 as 9101.
        var scores = new[] { 91, 90, 81, 71, 61, 51, 41, 33, 32, 21, 20 };
        var entries = scores.Select((obt, i) => Entry((9000 + i).ToString(), obt)).Append(Entry("9100", 0, max: 0)).Append(Entry("9101", 181, max: 200));
        service.Post("PostSubjectWiseMarks", new { SchoolId = "5", SubjectWiseStudentList = entries });
        // ORDER BY puts 9000 to 9010 first, then 9100 and 9101. 181 of 200 is 90.5%, which gives
        // A1, so the grade is by percentage and exactly 90 is A2. 33 and 32 both grade D, but only
        // 32 gives result 1. 0 of 0 gives E2/1.
        Assert.Equal(new[] { "A1/0", "A2/0", "A2/0", "B1/0", "B2/0", "C1/0", "C2/0", "D/0", "D/1", "E1/1", "E2/1", "E2/1", "A1/0" },
            service.Rows("SELECT GRADE1 || '/' || RESULT1 FROM MARKS2 WHERE StudentId >= 9000 ORDER BY StudentId").Select(r => r[0]));
    }

    [Fact]
    public void MarksOfAnotherClassAreSavedAndAnUnsavedEntryIsReported()
    {
        // This row is for class 10, so the post for class 11 below must leave it untouched and add
        // a second row.
        service.Sql("INSERT INTO MARKS2 (StudentId, SUBCODE, CLGID, MCSID, OBTANMARKS1) VALUES (101, 'MATH', 5, 10, 40)");
        Assert.Equal("Success", (string)service.Post("PostSubjectWiseMarks", new { SchoolId = "5", SubjectWiseStudentList = new[] { Entry("101", 66) } })["Status"]);
        Assert.Equal(new[] { new[] { "10", "40" }, new[] { "11", "66" } }, service.Rows("SELECT MCSID, OBTANMARKS1 FROM MARKS2 WHERE StudentId = 101 ORDER BY MCSID"));
        // A MAUTOID that matches no row gives this status text, spelled as the service returns it.
        Assert.Equal("Faild", (string)service.Post("PostSubjectWiseMarks", new { SchoolId = "5", SubjectWiseStudentList = new[] { Entry("101", 70, mautoid: "999999") } })["Status"]);
        // TermId 0 matches no marks row, so the list comes back empty.
        Assert.Empty(service.Get("GetSubjectWiseMarks/SchoolId=5,ClassID=11,Section=21,TermId=0,SubjectId=MATH")[0]["SubjectWiseStudentList"].AsArray());
    }
}
