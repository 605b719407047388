/*
 * Checks the read endpoints for students, schools, terms, classes and subjects against the
 * fixture's seed. Bmp makes an image to store as a student photo. One test leaves its extra rows
 * in the shared database, so other tests match loosely. Another test deletes its rows in a finally
 * block, because other tests list every school and class.
 */
using Xunit;

namespace RestService.Tests;

[Collection("service")]
public class StudentTests(ServiceFixture service)
{
    // A white 24-bit BMP of the given size.
    static byte[] Bmp(int width, int height)
    {
        // Each pixel row is padded to a multiple of 4 bytes: width 300 gives 900, already aligned,
        // and width 5 gives 15, rounded up to 16.
        int row = (width * 3 + 3) / 4 * 4;
        var stream = new MemoryStream();
        var w = new BinaryWriter(stream);
        // 54 is the 14-byte file header plus the 40-byte info header, written as signature, file
        // size, reserved and pixel offset.
        w.Write("BM"u8.ToArray()); w.Write(54 + row * height); w.Write(0); w.Write(54);
        // Info header: its size, the width, a positive height (bottom-up rows, immaterial for
        // all-white), 1 plane, 24 bits, no compression and the image size. The 16 zero bytes cover
        // resolution and palette counts.
        w.Write(40); w.Write(width); w.Write(height); w.Write((short)1); w.Write((short)24); w.Write(0); w.Write(row * height); w.Write(new byte[16]);
        w.Write(Enumerable.Repeat((byte)255, row * height).ToArray());
        return stream.ToArray();
    }

    [Fact]
    public void StudentInfoScalesThePhotoTo150AndFallsBackToThePlaceholder()
    {
        // The image goes in as hex text that PostgreSQL decodes to bytes, and only student 102
        // gets it.
        service.Sql("UPDATE Student SET Photo = decode('" + Convert.ToHexString(Bmp(300, 200)) + "', 'hex') WHERE StudentId = 102");
        var info = service.Get("STUDENTINFO/ClgId=105,StudentId=102").AsArray().Single();
        Assert.Equal("Bina", (string)info["Name"]);
        Assert.Equal("VI-None", (string)info["Class"]);
        Assert.Equal("Rampur", (string)info["Village"]);
        byte[] png = Convert.FromBase64String((string)info["Photo"]);
        // A PNG stores width and height big-endian at bytes 16 and 20, after the 8-byte signature
        // and the IHDR length and type. 300×200 scales to 150 wide and 200·150/300 = 100 high.
        Assert.Equal((150, 100), (System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20))));

        info = service.Get("STUDENTINFO/ClgId=5,StudentId=103").AsArray().Single();
        // Student 103 has no photo, so the reply carries the placeholder file's bytes unchanged.
        Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(Path.Combine(service.Root, "img/Photo.jpg"))), (string)info["Photo"]);
    }

    [Fact]
    public void GetAllTermAnswersTheEightTerms()
    {
        var terms = service.Get("GetAllTerm").AsArray();
        Assert.Equal(8, terms.Count);
        Assert.Equal("1", (string)terms[0]["TermID"]);
        Assert.Equal("I Term", (string)terms[0]["TermText"]);
        Assert.Equal("8", (string)terms[7]["TermID"]);
        Assert.Equal("Unit Test IInd", (string)terms[7]["TermText"]);
    }

    /// <summary>
    /// Reads one field from each element of a JSON array.
    /// </summary>
    static string[] Values(System.Text.Json.Nodes.JsonNode list, string key) => list.AsArray().Select(x => (string)x[key]).ToArray();

    [Fact]
    public void SchoolListsAnswerTheSchoolsOwnRows()
    {
        Assert.Equal(["105-Green School"], Values(service.Get("GETALLSchool"), "Clg_Name"));
        Assert.Equal(["VI-None"], Values(service.Get("GETALLClasses"), "CName"));
        Assert.Equal(["TEACHER"], Values(service.Get("GETALLDepartmentSchoolWise/SchoolId=5"), "DepartmentName"));
        Assert.Equal(["Rampur"], Values(service.Get("GETVillage/SchoolId=105"), "VillName"));
        // "ALL" follows the class's sections.
        Assert.Equal(["A", "B", "ALL"], Values(service.Get("School_Class_Section/SchoolId=5,LoginId=77,LoginRole=Teacher,ClassID=11"), "SectionName"));
        // Only student 101 has this contact number.
        Assert.Equal(["Asha"], Values(service.Get("GETALLSTUDENTS_SchoolWise/Mob=9876543210,ClgId=105"), "Stu_Name"));
    }

    [Fact]
    public void TenDigitTeacherIdStandsForTheTeachersSchool()
    {
        // A ten-digit id is looked up as Employee 61's user number, which resolves to school 5.
        Assert.Equal(["MATH"], Values(service.Get("GetAllSubjectClass/SchoolId=9000000001,ClassID=11"), "SubjectCode"));
        Assert.Equal(["41"], Values(service.Get("GetAllSubjectClass/SchoolId=105,ClassID=11"), "SubjectId"));
        Assert.Equal(["Meena - Mohan"], Values(service.Get("GETALLTeacher/ClgId=9000000001"), "TeacherName"));
        Assert.Contains("Meena - Mohan", Values(service.Get("GETALLTeacher/ClgId=105"), "TeacherName"));
        var students = service.Get("GetStudentsList/SchoolId=9000000001,ClassID=11,Section=21");
        // Filtered to the seeded ids because other tests may add students to section 21.
        Assert.Equal(["101", "103"], Values(students, "StudentId").Where(id => id is "101" or "103"));
        Assert.DoesNotContain("102", Values(students, "StudentId"));
        Assert.Equal("Green School", (string)students[0]["SchoolName"]);
    }

    [Fact]
    public void UrlListsSelectEveryListedItem()
    {
        service.Sql("""
            INSERT INTO Master_Class_Stream VALUES (12, 1, 1, 'VI');
            INSERT INTO Section VALUES (23, 'C', 12, 5);
            INSERT INTO MOBILE_APP_CLASS_SECTION_PERMISSION VALUES (5, 12, 23, 77, 'Teacher');
            INSERT INTO SubjectInfo (SubjectId, Sub_Code, SubjectName, MCSID, ClgId) VALUES (42, 'MATH', 'Mathematics', 12, 5), (43, 'HIN', 'Hindi', 12, 5);
            """);
        // With two classes, each name takes the form "class (section)".
        Assert.Equal(["VI (A)", "VI (B)", "VI (C)", "ALL"], Values(service.Get("School_Class_Section/SchoolId=5,LoginId=77,LoginRole=Teacher,ClassID=11,12"), "SectionName"));
        Assert.Equal(["HIN", "MATH"], Values(service.Get("GetAllSubjectClass/SchoolId=105,ClassID=11,12"), "SubjectId"));
        // A superset check, because other tests may leave more marks rows for these students.
        var marks = service.Get("GetSubjectWiseMarks/SchoolId=5,ClassID=11,Section=21,22,TermId=1,2,SubjectId=MATH")[0]["SubjectWiseStudentList"].AsArray();
        Assert.Superset(new HashSet<string> { "101/1", "101/2", "102/1", "102/2" }, marks.Select(m => $"{m["StudentId"]}/{m["TermId"]}").ToHashSet());
    }

    [Fact]
    public void StudentsListGivesEachStudentTheirOwnClass()
    {
        // Both students are in school 7 but in different classes (11 and 13), so ClassID=0 and
        // Section=0 must give each one their own class name.
        service.Sql("""
            INSERT INTO tbl_college (ClgId, Clg_Code, Clg_Name) VALUES (7, '107', 'Hill School');
            INSERT INTO MasterClass VALUES (2, 'VII');
            INSERT INTO Master_Class_Stream VALUES (13, 2, 1, 'VII');
            INSERT INTO Student (StudentId, ClgId, MCSID, Section, Student_name, Roll_No, VillAutoID) VALUES (131, 7, 11, 21, 'Gita', 1, 3), (132, 7, 13, 21, 'Hari', 2, 3);
            """);
        try
        {
            Assert.Equal(["VI", "VII"], Values(service.Get("GetStudentsList/SchoolId=107,ClassID=0,Section=0"), "ClassName"));
        }
        finally
        {
            // Other tests list every class and school: this one's go again.
            service.Sql("DELETE FROM Student WHERE ClgId = 7; DELETE FROM Master_Class_Stream WHERE Class_Stre_Code = 13; DELETE FROM MasterClass WHERE Class_Code = 2; DELETE FROM tbl_college WHERE ClgId = 7;");
        }
    }
}
