/*
 * Serves REST endpoints that list uploaded homework and recorded media, record and list scheduled
 * live classes, return a fixed term list and resolve a school code to its numeric id, plus helpers
 * for quote escaping and JPEG saving. Each database method builds SQL text by concatenation,
 * passing request values through EscapeSqlLiteral or Convert.ToDateTime. It runs that text through
 * the shared IUD object by assigning IUD.Query right before calling FetchToDataBase or Insert, so
 * each call uses whatever query was set last. The upload, post and live-class endpoints first turn
 * a ten-character SchoolId into the school's Clg_Code through the Employee table. They then filter
 * or insert with that code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Net;
using System.Drawing;
using System.Drawing.Imaging;

namespace RestService
{
    public partial class RestServiceImpl : IRestServiceImpl
    {
        #region GetAllUploadVideo_Pdf_Audio

        /// <summary>
        /// GET endpoint returning homework entries for a school in a date range, followed by
        /// recorded uploads for the same filters. ClassID and Subject of "0" switch off those
        /// filters.
        /// </summary>
        [WebInvoke(Method = "GET",
                   ResponseFormat = WebMessageFormat.Json,
                   BodyStyle = WebMessageBodyStyle.Bare,
        UriTemplate = "GetAllUploadVideo_Pdf_Audio/SchoolId={SchoolId},ClassID={ClassID},Subject={Subject},FDate={FDate},ToDate={ToDate}")]

        public A_GetAllUploadVideo_Pdf_Audio[] GetAllUploadVideo_Pdf_Audio(string SchoolId, string ClassID, string Subject,string FDate,string ToDate)
        {
            // Keeps the caller's raw SchoolId, because SchoolId itself may be replaced by a
            // Clg_Code below. The raw value is still needed for the USER_ID filters.
            string UserName = SchoolId;

            // === Get Data from DataBase ===
            DataTable dt = new DataTable();
            // Homework rows are added first, then video rows. The grouping loop's Uploads[j - 1]
            // index relies on the first loop adding exactly one entry per row to this initially
            // empty list.
            List<A_GetAllUploadVideo_Pdf_Audio> Uploads = new List<A_GetAllUploadVideo_Pdf_Audio>();

            // A ten-character SchoolId is looked up as an Employee.UserName. If no employee
            // matches, SchoolId is left unchanged and used as given.
            if (SchoolId.Length==10)
            {
                IUD.Query = "SELECT tbl_college.Clg_Code " +
                     "FROM Employee INNER JOIN tbl_college ON Employee.ClgId = tbl_college.ClgId WHERE (Employee.UserName = '"+EscapeSqlLiteral(SchoolId)+"')";

                // Only the first matching row is used when several employees share the user name.
                DataTable dtClgId = IUD.FetchToDataBase();
                if (dtClgId.Rows.Count>0)
                {
                    SchoolId = dtClgId.Rows[0]["Clg_Code"].ToString();
                }
            }

            // The WHERE clause accepts SchoolId as either the Clg_Code or the ClgId. BETWEEN
            // includes both FDate and ToDate, and only rows with Visible = 1 are returned. The
            // Status CASE yields 'Incomplete' when no submission row joins, 'Submitted' when
            // Tech_Text is null and HFleg is '1', and 'Checked' otherwise.
            string query = "SELECT DISTINCT \r\n                         HomeWork_Class_DateWise.H_W_ID, HomeWork_Class_DateWise.SchoolId, HomeWork_Class_DateWise.ClassID, HomeWork_Class_DateWise.Subject, HomeWork_Class_DateWise.Section, \r\n                         HomeWork_Class_DateWise.Type, HomeWork_Class_DateWise.Text, HomeWork_Class_DateWise.LinkUrl, HomeWork_Class_DateWise.BaseImage, HomeWork_Class_DateWise.HWDate, \r\n                         HomeWork_Class_DateWise.RectimeStam, tbl_college.ClgId, SubjectInfo.Sub_Code, SubjectInfo.SubjectName, HomeWorkSbmitStudentsWise.StuRet_H_W_ID, \r\n                         CASE WHEN Isnull(HomeWorkSbmitStudentsWise.StuRet_H_W_ID, 0) > 0 THEN CASE WHEN (HomeWorkSbmitStudentsWise.Tech_Text IS NULL) AND (HomeWorkSbmitStudentsWise.HFleg = '1') \r\n                         THEN 'Submitted' ELSE 'Checked' END ELSE 'Incomplete' END AS Status, MasterClass.Class_Name, Section.SectionName\r\n" +
                         
                            "FROM            HomeWorkSbmitStudentsWise INNER JOIN\r\n                         Section ON HomeWorkSbmitStudentsWise.Section = Section.SectionID AND HomeWorkSbmitStudentsWise.ClassID = Section.MCSID RIGHT OUTER JOIN\r\n                         HomeWork_Class_DateWise INNER JOIN\r\n                         tbl_college ON HomeWork_Class_DateWise.SchoolId = tbl_college.Clg_Code INNER JOIN\r\n                         SubjectInfo ON HomeWork_Class_DateWise.Subject = SubjectInfo.SubjectId AND HomeWork_Class_DateWise.ClassID = SubjectInfo.MCSID AND tbl_college.ClgId = SubjectInfo.ClgId INNER JOIN\r\n                         MasterClass INNER JOIN\r\n                         Master_Class_Stream ON MasterClass.Class_Code = Master_Class_Stream.Class_Code ON HomeWork_Class_DateWise.ClassID = Master_Class_Stream.Class_Stre_Code ON \r\n                         Section.ClgId = tbl_college.ClgId AND HomeWorkSbmitStudentsWise.H_W_ID = HomeWork_Class_DateWise.H_W_ID\r\n"+ 
                        " Where (HomeWork_Class_DateWise.SchoolId='"+EscapeSqlLiteral(SchoolId)+"' OR tbl_college.ClgId='" + EscapeSqlLiteral(SchoolId) + "') AND (HomeWork_Class_DateWise.HWDate Between'" + EscapeSqlLiteral(FDate) + "' And '" + EscapeSqlLiteral(ToDate) + "') AND (HomeWork_Class_DateWise.Visible = 1) ";

            // Tested on the raw UserName rather than SchoolId, since SchoolId may already hold a
            // Clg_Code of another length. A ten-character caller therefore sees only the rows it
            // created.
            if (UserName.Length == 10)
            {
                query = query + "  AND (HomeWork_Class_DateWise.USER_ID='" + EscapeSqlLiteral(UserName) + "') ";
            }
            // "0" is the wildcard for all classes. Any other value adds an exact ClassID match.
            if (ClassID != "0")
            {
                query = query + "  AND (HomeWork_Class_DateWise.ClassID='" + EscapeSqlLiteral(ClassID) + "') ";
            }
            // As with ClassID, "0" leaves Subject unfiltered.
            if (Subject != "0")
            {
                query = query + "  AND (HomeWork_Class_DateWise.Subject='" + EscapeSqlLiteral(Subject) + "') ";
            }

            // Sorting by subject name, then H_W_ID, puts the rows of one subject next to each
            // other. The PART numbering in the loop below depends on that adjacency.
            query = query + " ORDER BY SubjectInfo.SubjectName,HomeWork_Class_DateWise.H_W_ID ";
            // This query goes through the con connection directly rather than IUD.
            SqlDataAdapter da = new SqlDataAdapter(query, con);
            con.Open();
            try
            {
                da.Fill(dt);
            }
            finally
            {
                // The finally block closes the connection even when Fill throws, so the exception
                // propagates but the connection is not left open.
                con.Close();
            }

            // SubjectName holds the previous row's "Name, Sec-X" label. i counts how many
            // consecutive entries have matched it.
            string SubjectName = "";
            int i=1;

            for (int j = 0; j < dt.Rows.Count; j++)
            {
                A_GetAllUploadVideo_Pdf_Audio Fillobj = new A_GetAllUploadVideo_Pdf_Audio();
                Fillobj.H_W_ID = dt.Rows[j]["H_W_ID"].ToString().Trim();
                Fillobj.SchoolId = dt.Rows[j]["SchoolId"].ToString().Trim();
                Fillobj.Class = dt.Rows[j]["Class_Name"].ToString().Trim();
                Fillobj.SubjectId = dt.Rows[j]["Subject"].ToString().Trim();
                Fillobj.SubjectCode = dt.Rows[j]["Sub_Code"].ToString().Trim();
                // Homework entries always report the extension JPG, whatever was uploaded.
                Fillobj.Ext = "JPG";
                Fillobj.Title = dt.Rows[j]["Text"].ToString().Trim();
                Fillobj.LinkUrl = dt.Rows[j]["LinkUrl"].ToString().Trim();
                // FileUrl is set only when the row has BaseImage data. The URL is built from the
                // H_W_ID plus ".jpg". Rows without an image leave FileUrl unassigned.
                if (!string.IsNullOrEmpty(dt.Rows[j]["BaseImage"].ToString()))
                {
                    try
                    {
                        Fillobj.FileUrl = "http://login.school-portal.example/Homework/" + dt.Rows[j]["H_W_ID"].ToString() + ".jpg";
                    }
                    catch
                    {
                        Fillobj.FileUrl = "http://login.school-portal.example/Homework/NoDoc.png";
                    }
                }

                // The first row has no previous label to compare with, so it always gets the plain
                // "Subject, Sec-X" form.
                if (j==0)
                {
                    Fillobj.SubjectName = dt.Rows[j]["SubjectName"].ToString().Trim() + ", Sec-"+ dt.Rows[j]["SectionName"].ToString().Trim();
                }
                else if (SubjectName == dt.Rows[j]["SubjectName"].ToString().Trim())
                {
                    // Only the first repeat in a run rewrites the preceding entry. Later repeats
                    // leave it alone because i is above 1 by then.
                    if (i ==1)
                    {
                        Uploads[j - 1].SubjectName = Uploads[j - 1].SubjectName + " PART-" + i.ToString() + ", Sec-" + dt.Rows[j]["SectionName"].ToString().Trim();
                    }
                    Fillobj.SubjectName = dt.Rows[j]["SubjectName"].ToString().Trim() + "  PART-" + (i+1).ToString() + ", Sec-" + dt.Rows[j]["SectionName"].ToString().Trim();
                    i=i + 1;
                }
                else
                {
                    // A non-matching row restarts the part counter. The next run of matches
                    // therefore begins again at PART-1.
                    i = 1;
                    Fillobj.SubjectName = dt.Rows[j]["SubjectName"].ToString().Trim() + ", Sec-" + dt.Rows[j]["SectionName"].ToString().Trim();
                }
                // Stored after the branch so the next iteration compares against this row's label.
                SubjectName = dt.Rows[j]["SubjectName"].ToString().Trim() + ", Sec-" + dt.Rows[j]["SectionName"].ToString().Trim();
                Uploads.Add(Fillobj);
            }


            // Recorded uploads get H_W_ID prefixed with 'V' so their ids stay distinct from
            // homework ids in the merged array. Unlike the homework query, this one matches
            // SchoolId only against Clg_Code. It needs Visibility = 'True'. The dates are reparsed
            // with Convert.ToDateTime, which throws on unparseable text, and nothing here catches
            // that.
            IUD.Query = "SELECT   'V' + CAST(UploadVideoByApp.VH_W_ID AS varchar) AS H_W_ID, UploadVideoByApp.SchoolId, UploadVideoByApp.ClassID, UploadVideoByApp.Section, UploadVideoByApp.Subject, SubjectInfo.Sub_Code, \r\n                         UploadVideoByApp.VHWDate, UploadVideoByApp.FileName, UploadVideoByApp.FileEXT, UploadVideoByApp.Hyperlink, UploadVideoByApp.Title, SubjectInfo.SubjectName, MasterClass.Class_Name, \r\n                         Master_Class_Stream.Class_Stre_Code\r\n"+
                        "FROM            MasterClass INNER JOIN\r\n                         Master_Class_Stream ON MasterClass.Class_Code = Master_Class_Stream.Class_Code INNER JOIN\r\n                         UploadVideoByApp INNER JOIN\r\n                         SubjectInfo ON UploadVideoByApp.Subject = SubjectInfo.SubjectId AND UploadVideoByApp.ClassID = SubjectInfo.MCSID INNER JOIN\r\n                         tbl_college ON UploadVideoByApp.SchoolId = tbl_college.Clg_Code AND SubjectInfo.ClgId = tbl_college.ClgId ON Master_Class_Stream.Class_Stre_Code = UploadVideoByApp.ClassID" +
                        " WHERE  (UploadVideoByApp.SchoolId = '"+EscapeSqlLiteral(SchoolId)+"') And (UploadVideoByApp.Visibility = 'True') And (UploadVideoByApp.VHWDate Between '"+Convert.ToDateTime(FDate).ToString("dd-MMM-yyyy")+"' And '"+Convert.ToDateTime(ToDate).ToString("dd-MMM-yyyy")+"') ";
            // The same USER_ID, ClassID and Subject filters as the homework query, appended to
            // IUD.Query in place.
            if (UserName.Length == 10)
            {
                IUD.Query = IUD.Query + "  AND (UploadVideoByApp.USER_ID='" + EscapeSqlLiteral(UserName) + "') ";
            }
            if (ClassID != "0")
            {
                IUD.Query = IUD.Query + "   AND (UploadVideoByApp.ClassID = '" + EscapeSqlLiteral(ClassID) + "') ";
            }
            if (Subject != "0")
            {
                IUD.Query = IUD.Query + "  AND (UploadVideoByApp.Subject='" + EscapeSqlLiteral(Subject) + "') ";
            }
            IUD.Query = IUD.Query + "  ORDER BY SubjectInfo.SubjectName ";
            // Video rows are appended after all homework rows, sorted by subject name only. The
            // two groups are not interleaved.
            DataTable dtVideoRecorded = IUD.FetchToDataBase();
            for (int j = 0; j < dtVideoRecorded.Rows.Count; j++)
            {
                A_GetAllUploadVideo_Pdf_Audio Fillobj = new A_GetAllUploadVideo_Pdf_Audio();
                Fillobj.H_W_ID = dtVideoRecorded.Rows[j]["H_W_ID"].ToString().Trim();
                Fillobj.SchoolId = dtVideoRecorded.Rows[j]["SchoolId"].ToString().Trim();
                Fillobj.Title = dtVideoRecorded.Rows[j]["Title"].ToString().Trim();
                Fillobj.Class = dtVideoRecorded.Rows[j]["Class_Name"].ToString().Trim();
                Fillobj.SubjectId = dtVideoRecorded.Rows[j]["Subject"].ToString().Trim();
                Fillobj.SubjectCode = dtVideoRecorded.Rows[j]["Sub_Code"].ToString().Trim();
                // The extension is stripped of dots and upper-cased into the label. A FileEXT of
                // ".mp4" on subject "Science" gives "Science (MP4)" and Ext "MP4".
                Fillobj.SubjectName = dtVideoRecorded.Rows[j]["SubjectName"].ToString().Trim()+" ("+dtVideoRecorded.Rows[j]["FileEXT"].ToString().Replace(".","").ToUpper()+")";
                Fillobj.Ext = dtVideoRecorded.Rows[j]["FileEXT"].ToString().Replace(".", "").ToUpper();
                Fillobj.LinkUrl = dtVideoRecorded.Rows[j]["Hyperlink"].ToString().Trim();
                // Rows with an empty FileName point at the shared placeholder image instead of an
                // upload path.
                if (!string.IsNullOrEmpty(dtVideoRecorded.Rows[j]["FileName"].ToString()))
                {
                    Fillobj.FileUrl = "http://login.school-portal.example/UploadVideoByApp/" + dtVideoRecorded.Rows[j]["FileName"].ToString().Trim();
                }
                else
                {
                    Fillobj.FileUrl = "http://login.school-portal.example/Homework/NoDoc.png";
                }
                Uploads.Add(Fillobj);
            }


            return Uploads.ToArray();
        }
        #endregion

        #region PostLiveStream 
        /// <summary>
        /// POST endpoint that creates OnlineLiveStream rows for a live class. It writes one row per
        /// target section, or per class, section and subject, depending on how ClassID and Section
        /// are given. The request's VERSION, USER_ID, PHONE_NO, PASSWORD and User-Agent headers are
        /// stored with every row.
        /// </summary>
        [WebInvoke(UriTemplate = "PostLiveStream",
           BodyStyle = WebMessageBodyStyle.Bare,
           ResponseFormat = WebMessageFormat.Json,
           RequestFormat = WebMessageFormat.Json,
           Method = "POST")]
        public Success PostLiveStream(A_GetStudentWiseLiveStream StudentWiseLiveStream)
        {
            Success msg = new Success();

            // Header values are read from the current WCF web operation context. This method only
            // works while handling a live request.
            System.Net.WebHeaderCollection myWebHeaderCollection = System.ServiceModel.Web.WebOperationContext.Current.IncomingRequest.Headers;
            string VERSION = "";
            string USER_ID = "";
            string PHONE_NO = "";
            string PASSWORD = "";
            string User_Agent = "";
            // The outer try turns failures in header reading or the school lookup into a failure
            // Success object instead of a fault.
            try
            {
                VERSION = EscapeSqlLiteral(myWebHeaderCollection["VERSION"]);
                USER_ID = EscapeSqlLiteral(myWebHeaderCollection["USER_ID"]);
                PHONE_NO = EscapeSqlLiteral(myWebHeaderCollection["PHONE_NO"]);
                // PASSWORD is passed through PasswordHash first, and the escaped result of that
                // call is what gets stored.
                PASSWORD = EscapeSqlLiteral(PasswordHash(myWebHeaderCollection["PASSWORD"]));
                User_Agent = EscapeSqlLiteral(myWebHeaderCollection["User-Agent"]);

                System.ServiceModel.Channels.HttpRequestMessageProperty httpRequest = OperationContext.Current.IncomingMessageProperties[System.ServiceModel.Channels.HttpRequestMessageProperty.Name] as System.ServiceModel.Channels.HttpRequestMessageProperty;

                int count = httpRequest.Headers.Count;
                int size = int.Parse(httpRequest.Headers["Content-Length"] ?? "0");

                // Same ten-character rule as the GET endpoints. A matching employee's Clg_Code
                // replaces SchoolId for all inserts below. StaffID is selected but not read.
                if (StudentWiseLiveStream.SchoolId.Length == 10)
                {
                    IUD.Query = "SELECT Employee.StaffID, tbl_college.Clg_Code " +
                         "FROM Employee INNER JOIN tbl_college ON Employee.ClgId = tbl_college.ClgId WHERE (Employee.UserName = '" + EscapeSqlLiteral(StudentWiseLiveStream.SchoolId) + "')";

                    DataTable dtClgId = IUD.FetchToDataBase();
                    if (dtClgId.Rows.Count > 0)
                    {
                        StudentWiseLiveStream.SchoolId = dtClgId.Rows[0]["Clg_Code"].ToString();
                    }
                }

                try
                {
                    // Section "0" with a single class means every section that currently has
                    // students in that class. The sections are read from Student joined to
                    // Section, and one row is inserted per distinct SectionID. If the class has no
                    // students, nothing is inserted and success is still reported.
                    if (StudentWiseLiveStream.Section == "0" && !StudentWiseLiveStream.Section.Contains("::") && !StudentWiseLiveStream.ClassID.Contains("::"))
                    {
                        IUD.Query = "SELECT DISTINCT Section.SectionName, Section.SectionID " +
                                    "FROM tbl_college INNER JOIN Student ON tbl_college.ClgId = Student.ClgId INNER JOIN  Section ON Student.MCSID = Section.MCSID AND Student.Section = Section.SectionID " +
                                    "WHERE (tbl_college.Clg_Code = '" + EscapeSqlLiteral(StudentWiseLiveStream.SchoolId) + "') AND (Student.MCSID = '" + EscapeSqlLiteral(StudentWiseLiveStream.ClassID) + "')";

                        DataTable dt = IUD.FetchToDataBase();

                        for(int k=0; k < dt.Rows.Count; k++)
                        {
                            // SectionID comes from the database and is placed unquoted. HWDate is
                            // reformatted to dd-MMM-yyyy through Convert.ToDateTime, which throws
                            // on unparseable input; the inner catch reports that.
                            IUD.Query = "INSERT INTO OnlineLiveStream (SchoolId, ClassID, Section, Subject, Live_Class_Date, Title, Stram_Url, StaffID, StartTime, EndTime,VERSION,USER_ID,PHONE_NO,PASSWORD,User_Agent) " +
                            "VALUES ('" + EscapeSqlLiteral(StudentWiseLiveStream.SchoolId) + "','" + EscapeSqlLiteral(StudentWiseLiveStream.ClassID) + "'," + dt.Rows[k]["SectionID"].ToString() + ",'" + EscapeSqlLiteral(StudentWiseLiveStream.Subject) + "','" + Convert.ToDateTime(StudentWiseLiveStream.HWDate).ToString("dd-MMM-yyyy") + "'," +
                             "'" + EscapeSqlLiteral(StudentWiseLiveStream.Text) + "','" + EscapeSqlLiteral(StudentWiseLiveStream.Hyperlink) + "','" + EscapeSqlLiteral(StudentWiseLiveStream.StaffID) + "','" + EscapeSqlLiteral(StudentWiseLiveStream.StartTime) + "','" + EscapeSqlLiteral(StudentWiseLiveStream.EndTime) + "','" + VERSION + "','" + USER_ID + "','" + PHONE_NO + "','" + PASSWORD + "','" + User_Agent + "')";
                            IUD.Insert();
                        }
                    }
                    else if (StudentWiseLiveStream.Section.Contains("::") && !StudentWiseLiveStream.ClassID.Contains("::"))
                    {
                        // "::" is first collapsed to ":" so a single Split works. "3::5::7"
                        // becomes "3:5:7", then {"3","5","7"}. A lone ":" in the input also
                        // splits.
                        string[] SplitSection = StudentWiseLiveStream.Section.Replace("::", ":").Split(':');
                        for (int k = 0; k < SplitSection.Length; k++)
                        {
                            IUD.Query = "INSERT INTO OnlineLiveStream (SchoolId, ClassID, Section, Subject, Live_Class_Date, Title, Stram_Url, StaffID, StartTime, EndTime,VERSION,USER_ID,PHONE_NO,PASSWORD,User_Agent) " +
                            "VALUES ('" + EscapeSqlLiteral(StudentWiseLiveStream.SchoolId) + "','" + EscapeSqlLiteral(StudentWiseLiveStream.ClassID) + "','" + EscapeSqlLiteral(SplitSection[k]) + "','" + EscapeSqlLiteral(StudentWiseLiveStream.Subject) + "','" + Convert.ToDateTime(StudentWiseLiveStream.HWDate).ToString("dd-MMM-yyyy") + "'," +
                             "'" + EscapeSqlLiteral(StudentWiseLiveStream.Text) + "','" + EscapeSqlLiteral(StudentWiseLiveStream.Hyperlink) + "','" + EscapeSqlLiteral(StudentWiseLiveStream.StaffID) + "','" + EscapeSqlLiteral(StudentWiseLiveStream.StartTime) + "','" + EscapeSqlLiteral(StudentWiseLiveStream.EndTime) + "','" + VERSION + "','" + USER_ID + "','" + PHONE_NO + "','" + PASSWORD + "','" + User_Agent + "')";
                            IUD.Insert();
                        }
                    }
                    else if (StudentWiseLiveStream.ClassID.Contains("::"))
                    {
                        // "::" becomes "," before splitting, so commas already in the input also
                        // act as separators. "12::13" gives {"12","13"}.
                        string[] SplitClass = StudentWiseLiveStream.ClassID.Replace("::", ",").Split(',');
                        for (int k = 0; k < SplitClass.Length; k++)
                        {
                            if (k == 0)
                            {
                                // ClassID is overwritten with the quoted list. "12::13" ends up as
                                // "'12','13'", ready to drop into the IN clause below.
                                StudentWiseLiveStream.ClassID = "'" + EscapeSqlLiteral(SplitClass[k]) + "'";
                            }
                            else
                            {
                                StudentWiseLiveStream.ClassID = StudentWiseLiveStream.ClassID + ",'" + EscapeSqlLiteral(SplitClass[k]) + "'";
                            }
                        }

                        // Section is rebuilt the same way. A Section of "0" becomes "'0'", which
                        // the check below treats as all sections.
                        string[] SplitSection = StudentWiseLiveStream.Section.Replace("::", ",").Split(',');
                        for (int k = 0; k < SplitSection.Length; k++)
                        {
                            if (k == 0)
                            {
                                StudentWiseLiveStream.Section = "'" + EscapeSqlLiteral(SplitSection[k]) + "'";
                            }
                            else
                            {
                                StudentWiseLiveStream.Section = StudentWiseLiveStream.Section + ",'" + EscapeSqlLiteral(SplitSection[k]) + "'";
                            }
                        }
                        // Subject is matched against SubjectInfo.Sub_Code here, while the insert
                        // stores the SubjectId found. Only combinations with at least one enrolled
                        // student are returned, so a listed class or section with no students gets
                        // no row.
                        IUD.Query = "SELECT DISTINCT Student.MCSID, Section.SectionID, SubjectInfo.SubjectId, SubjectInfo.Sub_Code FROM MasterClass INNER JOIN\r\n                         Master_Class_Stream ON MasterClass.Class_Code = Master_Class_Stream.Class_Code INNER JOIN\r\n                         MasterStream ON Master_Class_Stream.Stre_Code = MasterStream.Stre_Code INNER JOIN\r\n                         tbl_college INNER JOIN\r\n                         Student ON tbl_college.ClgId = Student.ClgId INNER JOIN\r\n                         Section ON Student.MCSID = Section.MCSID AND Student.Section = Section.SectionID ON Master_Class_Stream.Class_Stre_Code = Student.MCSID INNER JOIN\r\n                         SubjectInfo ON Student.MCSID = SubjectInfo.MCSID AND Student.ClgId = SubjectInfo.ClgId\r\n" +
                        "                         WHERE  (tbl_college.Clg_Code = '" + EscapeSqlLiteral(StudentWiseLiveStream.SchoolId) + "') AND (Student.MCSID IN (" + StudentWiseLiveStream.ClassID + ")) AND (SubjectInfo.Sub_Code = '" + EscapeSqlLiteral(StudentWiseLiveStream.Subject) + "')";

                        // Compared with the quoted form, because Section was rebuilt above. Only
                        // an unquoted input of exactly "0" skips the section filter.
                        if (StudentWiseLiveStream.Section != "'0'")
                        {
                            IUD.Query = IUD.Query + " AND (Section.SectionID IN (" + StudentWiseLiveStream.Section + ")) ";
                        }

                        DataTable dt = IUD.FetchToDataBase();
                        for (int k = 0; k < dt.Rows.Count; k++)
                        {
                            // MCSID, SectionID and SubjectId are taken from each looked-up row
                            // instead of the request. This produces one insert per distinct
                            // combination.
                            IUD.Query = "INSERT INTO OnlineLiveStream (SchoolId, ClassID, Section, Subject, Live_Class_Date, Title, Stram_Url, StaffID, StartTime, EndTime,VERSION,USER_ID,PHONE_NO,PASSWORD,User_Agent) " +
                            "VALUES ('" + EscapeSqlLiteral(StudentWiseLiveStream.SchoolId) + "','" + dt.Rows[k]["MCSID"].ToString() + "'," + dt.Rows[k]["SectionID"].ToString() + ",'" + dt.Rows[k]["SubjectId"].ToString() + "','" + Convert.ToDateTime(StudentWiseLiveStream.HWDate).ToString("dd-MMM-yyyy") + "'," +
                             "'" + EscapeSqlLiteral(StudentWiseLiveStream.Text) + "','" + EscapeSqlLiteral(StudentWiseLiveStream.Hyperlink) + "','" + EscapeSqlLiteral(StudentWiseLiveStream.StaffID) + "','" + EscapeSqlLiteral(StudentWiseLiveStream.StartTime) + "','" + EscapeSqlLiteral(StudentWiseLiveStream.EndTime) + "','" + VERSION + "','" + USER_ID + "','" + PHONE_NO + "','" + PASSWORD + "','" + User_Agent + "')";
                            IUD.Insert();
                        }
                    }
                    else
                    {
                        // Fallback for one class with a specific single section. ClassID, Section
                        // and Subject are inserted as received.
                        IUD.Query = "INSERT INTO OnlineLiveStream (SchoolId, ClassID, Section, Subject, Live_Class_Date, Title, Stram_Url, StaffID, StartTime, EndTime,VERSION,USER_ID,PHONE_NO,PASSWORD,User_Agent) " +
                        "VALUES ('" + EscapeSqlLiteral(StudentWiseLiveStream.SchoolId) + "','" + EscapeSqlLiteral(StudentWiseLiveStream.ClassID) + "','" + EscapeSqlLiteral(StudentWiseLiveStream.Section) + "','" + EscapeSqlLiteral(StudentWiseLiveStream.Subject) + "','" + Convert.ToDateTime(StudentWiseLiveStream.HWDate).ToString("dd-MMM-yyyy") + "'," +
                         "'" + EscapeSqlLiteral(StudentWiseLiveStream.Text) + "','" + EscapeSqlLiteral(StudentWiseLiveStream.Hyperlink) + "','" + EscapeSqlLiteral(StudentWiseLiveStream.StaffID) + "','" + EscapeSqlLiteral(StudentWiseLiveStream.StartTime) + "','" + EscapeSqlLiteral(StudentWiseLiveStream.EndTime) + "','" + VERSION + "','" + USER_ID + "','" + PHONE_NO + "','" + PASSWORD + "','" + User_Agent + "')";
                        IUD.Insert();
                    }

                    
                    // Reported after all inserts finish. Each Insert is a separate call, so if one
                    // throws, the rows already written remain.
                    msg.Status = "Success";
                    msg.Message = "Update Marks Successfully";
                    return msg;
                }
                catch(Exception ex)
                {
                    // Failures inside the insert logic return the exception message rather than
                    // throwing to the client.
                    msg.Status = "Faild";
                    msg.Message = ex.Message;
                    return msg;
                }
            }
            catch(Exception ex)
            {
                msg.Status = "Faild";
                msg.Message = ex.Message;
                return msg;
            }
        }
        #endregion

        #region GetStudentWiseLiveStream
        /// <summary>
        /// GET endpoint listing live classes for one date at a school. The list covers either one
        /// student's class and section or, with StudentId "0", every scheduled class. Each entry
        /// gets a time-based Status.
        /// </summary>
        [WebInvoke(Method = "GET",
                 ResponseFormat = WebMessageFormat.Json,
                 BodyStyle = WebMessageBodyStyle.Bare,
                 UriTemplate = "GetStudentWiseLiveStream/SchoolId={SchoolId},StudentId={StudentId},Date={Date}")]
        public A_GetStudentWiseLiveStream[] GetStudentWiseLiveStream(string SchoolId, string StudentId,string Date)
        { 
            // === Get Data from DataBase ===
            DataTable dt = new DataTable();
            List<A_GetStudentWiseLiveStream> LiveStreams = new List<A_GetStudentWiseLiveStream>();

            // Same ten-character Employee lookup as the other endpoints. Unmatched values pass
            // through unchanged.
            if (SchoolId.Length == 10)
            {
                IUD.Query = "SELECT tbl_college.Clg_Code " +
                     "FROM Employee INNER JOIN tbl_college ON Employee.ClgId = tbl_college.ClgId WHERE (Employee.UserName = '" + EscapeSqlLiteral(SchoolId) + "')";

                DataTable dtClgId = IUD.FetchToDataBase();
                if (dtClgId.Rows.Count > 0)
                {
                    SchoolId = dtClgId.Rows[0]["Clg_Code"].ToString();
                }
            }

            // Student is joined on school, class and section so streams are matched to enrolled
            // students. No student columns are selected, so DISTINCT collapses the duplicates that
            // several students in one section would produce.
            IUD.Query = "SELECT DISTINCT " +
                        "OnlineLiveStream.Live_ID, OnlineLiveStream.SchoolId, OnlineLiveStream.ClassID, OnlineLiveStream.Subject, OnlineLiveStream.Section, OnlineLiveStream.Title, OnlineLiveStream.Stram_Url, " +
                        "OnlineLiveStream.Live_Class_Date, OnlineLiveStream.StaffID, tbl_college.ClgId, SubjectInfo.Sub_Code, SubjectInfo.SubjectName, MasterClass.Class_Name, Section.SectionName, " +
                        "Employee.StaffName, OnlineLiveStream.StartTime, OnlineLiveStream.EndTime, OnlineLiveStream.Status\r\n" +
                        "FROM            Student INNER JOIN\r\n                         OnlineLiveStream INNER JOIN\r\n                         tbl_college ON OnlineLiveStream.SchoolId = tbl_college.Clg_Code INNER JOIN\r\n                         SubjectInfo ON OnlineLiveStream.Subject = SubjectInfo.SubjectId AND OnlineLiveStream.ClassID = SubjectInfo.MCSID AND tbl_college.ClgId = SubjectInfo.ClgId INNER JOIN\r\n" +
                        "                         MasterClass INNER JOIN\r\n                         Master_Class_Stream ON MasterClass.Class_Code = Master_Class_Stream.Class_Code ON SubjectInfo.MCSID = Master_Class_Stream.Class_Stre_Code ON Student.ClgId = tbl_college.ClgId AND \r\n                         Student.MCSID = OnlineLiveStream.ClassID AND Student.Section = OnlineLiveStream.Section INNER JOIN\r\n                         Section ON Student.Section = Section.SectionID AND Student.MCSID = Section.MCSID AND Student.ClgId = Section.ClgId INNER JOIN\r\n" +
                        "                         Employee ON OnlineLiveStream.StaffID = Employee.StaffID ";
            // A specific StudentId restricts results to that student's class and section. "0"
            // keeps only the date and school filters. Both accept SchoolId as Clg_Code or ClgId.
            if (StudentId != "0")
            {
                IUD.Query = IUD.Query + " WHERE (Student.StudentId = '"+EscapeSqlLiteral(StudentId)+"') AND (OnlineLiveStream.Live_Class_Date = '"+ Convert.ToDateTime(Date).ToString("dd-MMM-yyyy") + "') AND (tbl_college.Clg_Code='"+ EscapeSqlLiteral(SchoolId) + "' OR tbl_college.ClgId='" + EscapeSqlLiteral(SchoolId) + "') ORDER BY SubjectInfo.SubjectName";
            }
            else
            {
                IUD.Query = IUD.Query + " WHERE (OnlineLiveStream.Live_Class_Date = '" + Convert.ToDateTime(Date).ToString("dd-MMM-yyyy") + "') AND (tbl_college.Clg_Code='" + EscapeSqlLiteral(SchoolId) + "' OR tbl_college.ClgId='" + EscapeSqlLiteral(SchoolId) + "') ORDER BY SubjectInfo.SubjectName";
            }
            
            dt = IUD.FetchToDataBase();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                A_GetStudentWiseLiveStream Fillobj = new A_GetStudentWiseLiveStream();
                Fillobj.Live_ID = dt.Rows[i]["Live_ID"].ToString().Trim();
                // SchoolId echoes the resolved value rather than a database column. Several fields
                // below carry display names instead of ids: ClassID holds Class_Name, Subject
                // holds SubjectName, and StaffID holds StaffName.
                Fillobj.SchoolId = SchoolId;
                Fillobj.ClassID = dt.Rows[i]["Class_Name"].ToString().Trim();
                Fillobj.Section = dt.Rows[i]["SectionName"].ToString().Trim();
                Fillobj.Subject = dt.Rows[i]["SubjectName"].ToString().Trim();
                Fillobj.HWDate = dt.Rows[i]["Live_Class_Date"].ToString().Trim();
                Fillobj.StaffID = dt.Rows[i]["StaffName"].ToString().Trim();
                Fillobj.Text = dt.Rows[i]["Title"].ToString().Trim();
                Fillobj.Hyperlink = dt.Rows[i]["Stram_Url"].ToString().Trim();
                Fillobj.StartTime = dt.Rows[i]["StartTime"].ToString().Trim();
                Fillobj.EndTime = dt.Rows[i]["EndTime"].ToString().Trim();
                try
                {
                    // StartTime and EndTime are stored as text. When they hold only a time of day,
                    // Convert.ToDateTime places them on the current date, which makes the
                    // comparison against DateTime.Now a same-day check.
                    DateTime StartTime = Convert.ToDateTime(dt.Rows[i]["StartTime"].ToString());
                    DateTime EndTime = Convert.ToDateTime(dt.Rows[i]["EndTime"].ToString());
                    DateTime dtIST = DateTime.Now;

                    // Both comparisons are strict. With a 10:00–11:00 class, 10:30 is Current,
                    // 09:59 is Upcoming and 11:01 is Over. Exactly 10:00 or 11:00 falls through to
                    // the final else.
                    if (dtIST > StartTime && dtIST < EndTime)
                    {
                        Fillobj.Status = "Current";
                    }
                    else if(dtIST < StartTime)
                    {
                        Fillobj.Status = "Upcoming";
                    }
                    else if(dtIST > EndTime)
                    {
                        Fillobj.Status = "Over";
                    }
                    else
                    {
                        Fillobj.Status = "Upcomming";
                    }

                }
                catch (Exception ex)
                {

                }

                LiveStreams.Add(Fillobj);
            }
            return LiveStreams.ToArray();
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal; "O'Neil"
        /// becomes "O''Neil". Null is returned as null. It does nothing for values placed outside
        /// quotes.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Decodes image bytes and saves them as a JPEG at the given path with quality 40 on the
        /// 0–100 scale. Returns true on success. Any exception during decoding, encoding or writing
        /// yields false.
        /// </summary>
        public static bool SaveImageFile(byte[] ImageFileContent, string ImagePathWithImageName)
        {
            try
            {
                System.Drawing.Image NewImage;
                Bitmap bmpInput;

                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(ImageFileContent))
                {
                    NewImage = System.Drawing.Image.FromStream(ms);
                    // The image reads from its stream: copy it before the stream is closed.
                    bmpInput = new Bitmap(NewImage);
                    // The original image is released once the independent Bitmap copy exists. Only
                    // bmpInput is used for saving.
                    NewImage.Dispose();
                }

                // The codec comes from GetEncoder. If that returns null, the exception from Save
                // is caught and reported as false.
                ImageCodecInfo CodecInfo = GetEncoder(ImageFormat.Jpeg);
                System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;
                EncoderParameters NewEncoderParameters = new EncoderParameters(1);
                EncoderParameter NewEncoderParameter = new EncoderParameter(myEncoder, 40L);
                NewEncoderParameters.Param[0] = NewEncoderParameter;

                bmpInput.Save(ImagePathWithImageName, CodecInfo, NewEncoderParameters);
                bmpInput.Dispose();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Scans the installed image decoders for one whose FormatID equals the format's Guid.
        /// Returns the first match, or null when none matches.
        /// </summary>
        public static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
            foreach (ImageCodecInfo codec in codecs)
                if (codec.FormatID == format.Guid) return codec;
            return null;
        }
        #endregion

        #region GetAllTerm
        /// <summary>
        /// GET endpoint returning a fixed list of eight assessment terms built in code. IDs run
        /// from "1" to "8" in the order shown, and no database is read.
        /// </summary>
        [WebInvoke(Method = "GET",
                   ResponseFormat = WebMessageFormat.Json,
                   BodyStyle = WebMessageBodyStyle.Bare,
                   UriTemplate = "GetAllTerm")]

        public A_Term[] GetAllTerm()
        {
            List<A_Term> Terms = new List<A_Term>();

            A_Term Fillobj = new A_Term();
            Fillobj.TermID = "1";
            Fillobj.TermText = "I Term";
            Terms.Add(Fillobj);
            Fillobj = new A_Term();
            Fillobj.TermID = "2";
            Fillobj.TermText = "II Term";
            Terms.Add(Fillobj);
            Fillobj = new A_Term();
            Fillobj.TermID = "3";
            Fillobj.TermText = "III Term";
            Terms.Add(Fillobj);
            Fillobj = new A_Term();
            Fillobj.TermID = "4";
            Fillobj.TermText = "IV Term";
            Terms.Add(Fillobj);
            Fillobj = new A_Term();
            Fillobj.TermID = "5";
            Fillobj.TermText = "Class Test Ist";
            Terms.Add(Fillobj);
            Fillobj = new A_Term();
            Fillobj.TermID = "6";
            Fillobj.TermText = "Class Test IInd";
            Terms.Add(Fillobj);
            Fillobj = new A_Term();
            Fillobj.TermID = "7";
            Fillobj.TermText = "Unit Test Ist";
            Terms.Add(Fillobj);
            Fillobj = new A_Term();
            Fillobj.TermID = "8";
            Fillobj.TermText = "Unit Test IInd";
            Terms.Add(Fillobj);

            return Terms.ToArray();
        }
        #endregion


        #region GetSchoolID
        /// <summary>
        /// Looks up the numeric ClgId for a Clg_Code. Returns 0 when no row matches. The N prefix
        /// makes the literal a Unicode string. int.Parse throws if ClgId is not integer text.
        /// </summary>
        protected int GetSchoolID(string SchoolCode)
        {
            
            int SchoolID = 0;
            IUD.Query = "SELECT Clg_Code, ClgId FROM tbl_college WHERE (Clg_Code = N'" + EscapeSqlLiteral(SchoolCode) + "')";
            DataTable dt = IUD.FetchToDataBase();
            if (dt.Rows.Count > 0)
            {
                // Only the first matching row is used if several share the code.
                SchoolID = int.Parse(dt.Rows[0]["ClgId"].ToString());
            }
            return SchoolID;
        }
        #endregion
    }
}
