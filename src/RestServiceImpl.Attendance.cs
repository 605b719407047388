/*
 * Serves the school app's homework, attendance and department endpoints over WCF, with each
 * method's result returned as JSON through its WebInvoke attribute. Every method reads through the
 * shared members con (a SqlConnection opened only around an adapter Fill) and IUD, whose Query
 * property must be set before each FetchToDataBase, Update, Insert or attendance call, because
 * that call works on the text last assigned. Homework and video rows are merged into one list for
 * a student and date. The attendance roster is built from students the login may see and then
 * overlaid with recorded P/L marks. Posted attendance is saved per student, and parent SMS
 * messages are then built, gated per college, and logged.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Data.SqlClient;
using System.Data;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Net.Security;
using System.Net.NetworkInformation;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO.Compression;
using System.Data.SqlTypes;
using System.Reflection.Emit;
using System.ServiceModel.Description;
using System.ServiceModel.Web;



namespace RestService
{
    public partial class RestServiceImpl : IRestServiceImpl
    {

        /// <summary>
        /// Returns a student's homework for one date, numbering repeated subjects as parts and
        /// storing those part names back into Remark, followed by the videos posted for the
        /// student's class and section on that date.
        /// </summary>
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare,
UriTemplate = "GetASSIGNMENTDATA_AllSubject/SchoolId={SchoolId},StudentId={StudentId},Date={Date}")]
        public A_SENDASSIGNMENTDATAALLSUBJECT[] GetASSIGNMENTDATA_AllSubject(string SchoolId, string StudentId, string Date)
        {
            // A 10-character SchoolId is treated as an employee UserName and swapped for that
            // employee's college code; when no employee row matches, the value is kept as given.
            if (SchoolId.Length == 10)
            {
                IUD.Query = "SELECT        tbl_college.Clg_Code FROM            Employee INNER JOIN                         tbl_college ON Employee.ClgId = tbl_college.ClgId WHERE        (Employee.UserName = @SchoolId)";
                DataTable SchoolCode = IUD.FetchToDataBase(new SqlParameter("@SchoolId", SchoolId));
                if (SchoolCode.Rows.Count > 0)
                {
                    SchoolId = SchoolCode.Rows[0]["Clg_Code"].ToString();
                }
            }

            DataTable dt = new DataTable();
            List<A_SENDASSIGNMENTDATAALLSUBJECT> HomeworkList = new List<A_SENDASSIGNMENTDATAALLSUBJECT>();

            // Homework status comes from the submission row: no row gives Incomplete, a row with
            // null Tech_Text and HFleg '1' gives Submitted, and any other row gives Checked.
            // SchoolId may match either Clg_Code or ClgId. Ordering by subject name keeps rows of
            // one subject adjacent, which the PART numbering below depends on.
            SqlDataAdapter da = new SqlDataAdapter("SELECT   Distinct     HomeWork_Class_DateWise.H_W_ID, HomeWork_Class_DateWise.SchoolId, HomeWork_Class_DateWise.ClassID, HomeWork_Class_DateWise.Subject, HomeWork_Class_DateWise.Section, \r\n                         HomeWork_Class_DateWise.Type, HomeWork_Class_DateWise.Text, HomeWork_Class_DateWise.BaseImage, HomeWork_Class_DateWise.HWDate, HomeWork_Class_DateWise.RectimeStam, \r\n                         Student.StudentId, tbl_college.ClgId, SubjectInfo.Sub_Code, SubjectInfo.SubjectName,HomeWorkSbmitStudentsWise.StuRet_H_W_ID, \r\n                         CASE WHEN Isnull(HomeWorkSbmitStudentsWise.StuRet_H_W_ID, 0) > 0 THEN CASE WHEN (HomeWorkSbmitStudentsWise.Tech_Text IS NULL) AND (HomeWorkSbmitStudentsWise.HFleg = '1') THEN 'Submitted' ELSE 'Checked' END ELSE 'Incomplete' END AS Status\r\nFROM            HomeWork_Class_DateWise INNER JOIN\r\n                         Student ON HomeWork_Class_DateWise.ClassID = Student.MCSID AND HomeWork_Class_DateWise.Section = Student.Section INNER JOIN\r\n                         tbl_college ON HomeWork_Class_DateWise.SchoolId = tbl_college.Clg_Code INNER JOIN\r\n                         SubjectInfo ON HomeWork_Class_DateWise.Subject = SubjectInfo.SubjectId AND HomeWork_Class_DateWise.ClassID = SubjectInfo.MCSID AND tbl_college.ClgId = SubjectInfo.ClgId LEFT OUTER JOIN\r\n                         HomeWorkSbmitStudentsWise ON HomeWork_Class_DateWise.H_W_ID = HomeWorkSbmitStudentsWise.H_W_ID AND Student.StudentId = HomeWorkSbmitStudentsWise.StudentId Where (HomeWork_Class_DateWise.SchoolId=@SchoolId OR tbl_college.ClgId=@SchoolId) AND (Student.StudentId=@StudentId) AND (HomeWork_Class_DateWise.HWDate=@Date) AND (HomeWork_Class_DateWise.Visible = 1) ORDER BY SubjectInfo.SubjectName,HomeWork_Class_DateWise.H_W_ID", con);
            // Null route values become empty strings, so each parameter still carries a value and
            // the filters simply match nothing.
            da.SelectCommand.Parameters.AddWithValue("@SchoolId", SchoolId ?? "");
            da.SelectCommand.Parameters.AddWithValue("@StudentId", StudentId ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Date", Date ?? "");

            // The connection is open only for the Fill, and finally closes it even when the query
            // throws.
            con.Open();
            try
            {
                da.Fill(dt);
            }
            finally
            {
                con.Close();
            }
            // SubNm holds the previous row's trimmed subject name and Part counts how many
            // consecutive rows have shared it.
            string SubNm = "";
            int Part = 1;

            // Fetches in one row the school's earliest and latest homework dates and the
            // AttendanceID stored for the student under today's server date in dd-MMM-yyyy form.
            IUD.Query = "SELECT        '1' AS Date, (SELECT        TOP (1) HWDate FROM            HomeWork_Class_DateWise WHERE   (SchoolId = @SchoolId)  ORDER BY HWDate) AS FD, (SELECT        TOP (1) HWDate FROM            HomeWork_Class_DateWise AS HomeWork_Class_DateWise_1 WHERE (SchoolId = @SchoolId) ORDER BY HWDate DESC) AS LD, (SELECT        AttendanceID FROM            Attendance WHERE        (StudentId = @StudentId) AND (Date = '" + DateTime.Now.ToString("dd-MMM-yyyy") + "')) AS S_Att";
            DataTable d = IUD.FetchToDataBase(new SqlParameter("@SchoolId", SchoolId), new SqlParameter("@StudentId", StudentId));

            string SubjectUpdate = "";

            // HomeworkList index i always matches dt row i here, because every homework row is
            // added once and in order before any video rows; the i - 1 lookups below rely on this.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                A_SENDASSIGNMENTDATAALLSUBJECT p = new A_SENDASSIGNMENTDATAALLSUBJECT();
                p.H_W_ID = dt.Rows[i]["H_W_ID"].ToString().Trim();
                p.SchoolId = dt.Rows[i]["SchoolId"].ToString().Trim();
                p.ClassID = dt.Rows[i]["ClassID"].ToString().Trim();
                p.SubjectId = dt.Rows[i]["Subject"].ToString().Trim();
                p.SubjectCode = dt.Rows[i]["Sub_Code"].ToString().Trim();
                p.Homework_CheckedID = dt.Rows[i]["StuRet_H_W_ID"].ToString().Trim();
                p.Status = dt.Rows[i]["Status"].ToString().Trim();

                p.IS_CHECKED = false;
                p.IS_SUBMITTED = false;
                // Submitted sets only IS_SUBMITTED, Checked sets both flags, and Incomplete leaves
                // both false.
                if (dt.Rows[i]["Status"].ToString() == "Submitted")
                {
                    p.IS_SUBMITTED = true;
                }
                else if (dt.Rows[i]["Status"].ToString() == "Checked")
                {
                    p.IS_SUBMITTED = true;
                    p.IS_CHECKED = true;
                }


                // Worked example for subjects Maths, Maths, Maths, Science: row 0 is Maths; row 1
                // renames row 0 to "Maths PART-1" and becomes "Maths  PART-2"; row 2 becomes
                // "Maths  PART-3" with row 0 untouched; row 3 resets Part and stays "Science".
                if (i == 0)
                {
                    p.SubjectName = dt.Rows[i]["SubjectName"].ToString().Trim();
                }
                else if (SubNm == dt.Rows[i]["SubjectName"].ToString().Trim())
                {
                    // Only the second row of a run renames the first one, because Part is still 1
                    // at that point; later rows leave earlier entries as they are.
                    if (Part == 1)
                    {
                        HomeworkList[i - 1].SubjectName = HomeworkList[i - 1].SubjectName + " PART-" + Part.ToString();
                        // Each renamed row queues an UPDATE that writes its shown name into
                        // Remark. The batch runs once, after both loops.
                        SubjectUpdate = SubjectUpdate + "UPDATE HomeWork_Class_DateWise SET Remark = '" + HomeworkList[i - 1].SubjectName + "' WHERE (H_W_ID = " + HomeworkList[i - 1].H_W_ID + "); ";
                    }
                    // The first part gets one space before PART and later parts get two, and those
                    // exact strings are what is written to Remark.
                    p.SubjectName = dt.Rows[i]["SubjectName"].ToString().Trim() + "  PART-" + (Part + 1).ToString();
                    Part = Part + 1;
                    SubjectUpdate = SubjectUpdate + "UPDATE HomeWork_Class_DateWise SET Remark = '" + p.SubjectName + "' WHERE (H_W_ID = " + p.H_W_ID + "); ";
                }
                else
                {
                    // A new subject restarts numbering, so a later run of the same subject is
                    // numbered from PART-1 again.
                    Part = 1;
                    p.SubjectName = dt.Rows[i]["SubjectName"].ToString().Trim();
                }

                SubNm = dt.Rows[i]["SubjectName"].ToString().Trim();

                HomeworkList.Add(p);

            }

            // Video ids are prefixed with 'V' so they cannot be confused with numeric homework ids
            // in the same array. Date passes through Convert.ToDateTime, so a value it cannot
            // parse throws FormatException here, after the homework query has already run.
            IUD.Query = "SELECT  'V' + CAST(UploadVideoByApp.VH_W_ID AS varchar)  AS H_W_ID, UploadVideoByApp.SchoolId, UploadVideoByApp.ClassID, UploadVideoByApp.Section, UploadVideoByApp.Subject, SubjectInfo.Sub_Code, UploadVideoByApp.VHWDate, UploadVideoByApp.FileName, UploadVideoByApp.FileEXT, UploadVideoByApp.Title, SubjectInfo.SubjectName, Student.StudentId, Student.ClgId FROM UploadVideoByApp INNER JOIN  SubjectInfo ON UploadVideoByApp.Subject = SubjectInfo.SubjectId AND UploadVideoByApp.ClassID = SubjectInfo.MCSID INNER JOIN  tbl_college ON UploadVideoByApp.SchoolId = tbl_college.Clg_Code AND SubjectInfo.ClgId = tbl_college.ClgId INNER JOIN  Student ON tbl_college.ClgId = Student.ClgId AND UploadVideoByApp.ClassID = Student.MCSID AND UploadVideoByApp.Section = Student.Section WHERE  (UploadVideoByApp.Visibility = 'True') And (UploadVideoByApp.VHWDate = '" + Convert.ToDateTime(Date).ToString("dd-MMM-yyyy") + "') AND (Student.StudentId = @StudentId) AND (Student.ClgId = @SchoolId) ORDER BY SubjectInfo.SubjectName";
            DataTable dv = IUD.FetchToDataBase(new SqlParameter("@SchoolId", SchoolId), new SqlParameter("@StudentId", StudentId));
            for (int i = 0; i < dv.Rows.Count; i++)
            {
                A_SENDASSIGNMENTDATAALLSUBJECT p = new A_SENDASSIGNMENTDATAALLSUBJECT();
                p.H_W_ID = dv.Rows[i]["H_W_ID"].ToString().Trim();
                p.SchoolId = dv.Rows[i]["SchoolId"].ToString().Trim();
                p.ClassID = dv.Rows[i]["ClassID"].ToString().Trim();
                p.SubjectId = dv.Rows[i]["Subject"].ToString().Trim();
                p.SubjectCode = dv.Rows[i]["Sub_Code"].ToString().Trim();
                // Videos have no submission record, so they always report id "0", Incomplete and
                // both flags false.
                p.Homework_CheckedID = "0";
                p.Status = "Incomplete";

                p.IS_CHECKED = false;
                p.IS_SUBMITTED = false;

                // The file extension is shown without its dot and in upper case, so ".mp4" gives
                // "Maths (MP4)".
                p.SubjectName = dv.Rows[i]["SubjectName"].ToString().Trim() +" ("+ dv.Rows[i]["FileEXT"].ToString().Replace(".","").ToUpper() + ")";
               


                HomeworkList.Add(p);

            }

            // The Remark updates run only when some subject repeated, and only after both lists
            // are built, so a failure here throws without returning the built list.
            if (SubjectUpdate != string.Empty)
            {
                IUD.Query = SubjectUpdate;
                IUD.Update();
            }


            // Homework rows come first, ordered by subject and id, followed by video rows in
            // subject order.
            return HomeworkList.ToArray();
        }

        /// <summary>
        /// Builds the attendance sheet for the classes and sections the login is permitted to see.
        /// Every active student starts as absent (Type A), and is then marked from the P/L records
        /// stored for the date and Type.
        /// </summary>
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare,
UriTemplate = "GetAttendance/SchoolId={SchoolId},LoginId={LoginId},LoginRole={LoginRole},ClassID={ClassID},Section={Section},AttendanceDate={AttendanceDate},Type={Type},OrderBy={OrderBy}")]
        public A_Attendance GetAttendance(string SchoolId, string LoginId, string LoginRole, string ClassID, string Section, string AttendanceDate, string Type, string OrderBy)
        {
            DataTable dt = new DataTable();


            // "0" means no class filter. Otherwise the comma list is trimmed, blanks are dropped
            // and each id is single-quoted, so "5, 7," becomes "'5','7'".
            if (ClassID != "0")
            {
                string[] ClassIDS = ClassID.Split(',');
                ClassID = "";
                for (int i = 0; i < ClassIDS.Length; i++)
                {
                    if (ClassIDS[i].Trim() != "")
                    {
                        ClassID = ClassID + (ClassID == "" ? "" : ",") + "'" + ClassIDS[i].Trim() + "'";
                    }
                }
            }
            // Sections get the same treatment as classes, so "A,B" becomes "'A','B'" and "0" means
            // all sections.
            if (Section != "0")
            {
                string[] Sections = Section.Split(',');
                Section = "";
                for (int i = 0; i < Sections.Length; i++)
                {
                    if (Sections[i].Trim() != "")
                    {
                        Section = Section + (Section == "" ? "" : ",") + "'" + Sections[i].Trim() + "'";
                    }
                }
            }
            // The incoming date must be eight digits in yyyyMMdd form and is rewritten as
            // yyyy-MM-dd; any other form throws FormatException before any query runs.
            AttendanceDate = DateTime.ParseExact(AttendanceDate, "yyyyMMdd", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");

            A_Attendance Attendance = new A_Attendance();

            // Values gathers every parameter for the roster query. The InList calls below receive
            // this same list before it is turned into an array for FetchToDataBase.
            List<SqlParameter> Values = new List<SqlParameter> { new SqlParameter("@SchoolId", SchoolId), new SqlParameter("@LoginId", LoginId), new SqlParameter("@LoginRole", LoginRole) };
            // IsPresent 'False' and Type 'A' are placeholders for every student and are
            // overwritten later. The join to MOBILE_APP_CLASS_SECTION_PERMISSION limits rows to
            // class and section pairs granted to this LoginId and LoginRole, and the left join
            // keeps students who have no village.
            string query = "SELECT Student.Contact_No,Student.StudentId, 'False' AS IsPresent,'A' AS Type, Student.Student_name,  \r\n" +
                           "Student.ScholarNo,Student.Fathers_Name,MyVillage.VillName as Village, Student.DateOfAdmission, \r\n" +
                           "Student.Roll_No, Student.DOB, Student.MCSID, Student.Section, MasterClass.Class_Name AS ClassName, \r\n" +
                           "tbl_college.Clg_Name \r\n" +
                           "FROM Student \r\n\t\t\t\t\t\t\tINNER JOIN tbl_college ON Student.ClgId = tbl_college.ClgId \r\n\t\t\t\t\t\t\tINNER JOIN Master_Class_Stream ON Student.MCSID=Master_Class_Stream.Class_Stre_code \r\n\t\t\t\t\t\t\tINNER JOIN MasterClass ON MasterClass.Class_Code = Master_Class_Stream.Class_Code \r\n" +
                           "INNER JOIN  MasterStream ON Master_Class_Stream.Stre_Code = MasterStream.Stre_Code " +
                           "                            INNER JOIN dbo.MOBILE_APP_CLASS_SECTION_PERMISSION(NOLOCK) as P ON Student.MCSID = P.MCSID AND Student.ClgId=P.ClgId AND Student.Section=P.SectionID\r\n" +
                           "LEFT OUTER JOIN MyVillage ON Student.VillAutoID= MyVillage.VillAutoID\r\n" +
                           " where tbl_college.ClgId = @SchoolId AND P.LoginId = @LoginId AND P.LoginRole = @LoginRole ";

            // The base text already contains lowercase "where", so the class filter is appended
            // with "and".
            if (ClassID != "" && ClassID != "0")
            {
                if (query.Contains("where"))
                {
                    query = query + " and Student.MCSID in(" + InsertUpdateDelete.InList("@ClassID", ClassID, Values) + ")";
                }
                else
                {
                    query = query + "where Student.MCSID in(" + InsertUpdateDelete.InList("@ClassID", ClassID, Values) + ")";
                }
            }
            if (Section != "" && Section != "0")
            {
                if (query.Contains("where"))
                {
                    query = query + " and Student.Section in(" + InsertUpdateDelete.InList("@Section", Section, Values) + ")";
                }
                else
                {
                    query = query + "where Student.Section in(" + InsertUpdateDelete.InList("@Section", Section, Values) + ")";
                }
            }
            // Only students whose DeActivate value is 'P' are listed.
            query += " AND Student.DeActivate = 'P' ";
            // Only the exact value "Name" sorts alphabetically. Any other value sorts numerically
            // by roll number, with a null Roll_No treated as 0.
            if (OrderBy == "Name") //OrderBy="RollNo" OrderBy="Name" 
            {
                query += " ORDER BY Student.Student_name";
            }
            else
            {
                query += " ORDER BY CAST(ISNULL(Student.Roll_No, 0) AS int)";
            }

            IUD.Query = query;
            dt = IUD.FetchToDataBase(Values.ToArray());

            if (dt.Rows.Count > 0)
            {
                try
                {
                    // This second query uses its own parameter list, because InList is called
                    // again with AttendanceValues for the class filter.
                    List<SqlParameter> AttendanceValues = new List<SqlParameter> { new SqlParameter("@SchoolId", SchoolId), new SqlParameter("@LoginId", LoginId), new SqlParameter("@LoginRole", LoginRole), new SqlParameter("@Type", Type) };
                    // Only the day part of AttendanceDate is compared. Only P and L rows are
                    // fetched, so students with no row or an absent row keep the placeholder
                    // values.
                    IUD.Query = "SELECT Attendance.StudentId,Attendance.Status as IsPresent, tbl_college.Clg_Code,Attendance.AttendanceDate \r\n" +
                                    "FROM Attendance \r\n" +
                                    "INNER JOIN tbl_college ON Attendance.ClgId = tbl_college.ClgId \r\n" +
                                    "INNER JOIN dbo.MOBILE_APP_CLASS_SECTION_PERMISSION(NOLOCK) as P ON Attendance.Class = P.MCSID AND Attendance.ClgId=P.ClgId\r\n" +
                                    "WHERE tbl_college.ClgId = @SchoolId AND P.LoginId = @LoginId AND P.LoginRole = @LoginRole " +
                                    " AND Cast(Attendance.AttendanceDate as date)='" + Convert.ToDateTime(AttendanceDate).ToString("dd-MMM-yyyy") + "' and Attendance.type=@Type  and  ((tbl_college.ClgId = @SchoolId) OR (tbl_college.Clg_Code = @SchoolId))" + (ClassID != "" && ClassID != "0" ? " And Class in(" + InsertUpdateDelete.InList("@ClassID", ClassID, AttendanceValues) + ")" : "") + " And (Status in ('P','L'))";
                    DataTable d = IUD.FetchToDataBase(AttendanceValues.ToArray());
                    if (d.Rows.Count > 0)
                    {

                        // For each student the first matching record decides the result, and break
                        // stops the scan. P appends the recorded time, so a name becomes "name
                        // (09:15)", and sets IsPresent True; L keeps IsPresent False and sets Type
                        // to L.
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            for (int j = 0; j < d.Rows.Count; j++)
                            {
                                if (dt.Rows[i]["StudentId"].ToString() == d.Rows[j]["StudentId"].ToString() && d.Rows[j]["IsPresent"].ToString().Trim().ToUpper() == "P")
                                {
                                    dt.Rows[i]["Student_name"] = dt.Rows[i]["Student_name"].ToString() + " (" + Convert.ToDateTime(d.Rows[j]["AttendanceDate"].ToString()).ToString("HH:mm") + ")";
                                    dt.Rows[i]["IsPresent"] = "True";
                                    dt.Rows[i]["Type"] = d.Rows[j]["IsPresent"].ToString().Trim().ToUpper();
                                    break;
                                }
                                else if (dt.Rows[i]["StudentId"].ToString() == d.Rows[j]["StudentId"].ToString() && d.Rows[j]["IsPresent"].ToString().Trim().ToUpper() == "L")
                                {
                                    dt.Rows[i]["IsPresent"] = "False";
                                    dt.Rows[i]["Type"] = d.Rows[j]["IsPresent"].ToString().Trim().ToUpper();
                                    break;
                                }



                            }
                        }
                    }
                }
                catch { throw; }
            }


            Attendance.SchoolId = SchoolId;
            Attendance.Type = Type;
            // The header class and school come from the first roster row only, so with several
            // classes it shows whichever class sorts first.
            if (dt.Rows.Count > 0)
            {
                Attendance.ClassId = dt.Rows[0]["MCSID"].ToString().Trim();
                Attendance.ClassName = dt.Rows[0]["ClassName"].ToString().Trim();
                Attendance.SchoolName = dt.Rows[0]["Clg_Name"].ToString().Trim();
            }
            // SectionId echoes the quoted list form, such as "'A','B'", or "0" when no section was
            // chosen.
            Attendance.SectionId = Section;
            Attendance.AttendanceById = "";
            Attendance.AttendaceByName = "";
            try
            {
                // AttendanceDate is already yyyy-MM-dd at this point, so the result carries a
                // 00:00:00 time. The 1900 value is returned if conversion fails.
                Attendance.AttendanceDate = Convert.ToDateTime(AttendanceDate).ToString("yyyy-MM-dd HH:mm:ss");
            }
            catch (Exception ex)
            {
                Attendance.AttendanceDate = "1900-01-01 00:00:00";
            }
            Attendance.AttendanceSubjectId = "";
            Attendance.AttendanceSubjectName = "";
            Attendance.AttendanceData = new List<A_AttendanceData>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                A_AttendanceData ad = new A_AttendanceData();
                ad.ClassId = dt.Rows[i]["MCSID"].ToString().Trim();
                ad.ClassName = dt.Rows[i]["ClassName"].ToString().Trim();
                ad.StudentId = dt.Rows[i]["StudentId"].ToString().Trim();
                ad.StudentName = dt.Rows[i]["Student_name"].ToString().Trim();
                ad.FatherName = dt.Rows[i]["Fathers_Name"].ToString().Trim();
                ad.Village = dt.Rows[i]["Village"].ToString().Trim();
                ad.ScholarNo = dt.Rows[i]["ScholarNo"].ToString().Trim();
                ad.Mobile = dt.Rows[i]["Contact_No"].ToString().Trim();
                ad.RollNo = dt.Rows[i]["Roll_No"].ToString().Trim();
                ad.RegNo = dt.Rows[i]["ScholarNo"].ToString().Trim();
                // The stored flag text is compared case-insensitively, so "True" and "TRUE" both
                // mean present.
                if (dt.Rows[i]["IsPresent"].ToString().ToUpper() == "TRUE")
                {
                    ad.IsPresent = true;
                }
                else
                {
                    ad.IsPresent = false;
                }
                ad.Type = dt.Rows[i]["Type"].ToString().Trim();
                Attendance.AttendanceData.Add(ad);
            }
            return Attendance;
        }

        /// <summary>
        /// Saves each posted student's attendance by updating or inserting a record, then builds a
        /// parent SMS, sends it when allowed and logs it. The reply is Sucess only when every
        /// student's save call returned "1".
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "PostAttendance")]
        public Sucessfully PostAttendance(A_Attendance Attendance)
        {
            string Status = "";
            int Saved = 0;
            // The Content-Length header is parsed before the try block, so a non-numeric value
            // escapes as an exception instead of a Faild reply; a missing header reads as 0.
            var httpRequest = (HttpRequestMessageProperty)OperationContext.Current.IncomingMessageProperties[HttpRequestMessageProperty.Name];
            int headersCount = httpRequest.Headers.Count;
            int contentLength = int.Parse(httpRequest.Headers["Content-Length"] ?? "0");
            Sucessfully S = new Sucessfully();
            try
            {
                // The posted SchoolId is a ClgId; it is replaced by Clg_Code and SchoolName by
                // shortname. Later steps read dtx.Rows[0], so when no college matches, each
                // student's step throws inside its own try, nothing counts as saved, and the reply
                // is Faild.
                IUD.Query = "SELECT ClgId,Clg_Code,shortname From tbl_college Where ClgId=@SchoolId";
                DataTable dtx = IUD.FetchToDataBase(new SqlParameter("@SchoolId", Attendance.SchoolId));
                if (dtx.Rows.Count > 0)
                {
                    Attendance.SchoolId = dtx.Rows[0]["Clg_Code"].ToString();
                    Attendance.SchoolName = dtx.Rows[0]["shortname"].ToString();
                }

                // The posted date must be "dd/MM/yyyy HH:mm:ss". Any other form throws, and the
                // outer catch returns the exception message.
                Attendance.AttendanceDate = DateTime.ParseExact(Attendance.AttendanceDate, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd HH:mm:ss");
                for (int i = 0; i < Attendance.AttendanceData.Count; i++)
                {
                    try
                    {

                        string StatusPL = "";
                        Boolean IsSchoolSMS = false;
                        Boolean IsPresent = false;
                        Boolean IsHindi = false;

                        // The language check is case-insensitive; any value other than Hindi
                        // selects the English messages.
                        if (Attendance.SMSLanguage.ToUpper() == "HINDI")
                        {
                            IsHindi = true;

                        }
                        // A present student is always stored as "P". Otherwise the client-supplied
                        // Type, such as A or L, is stored as given.
                        StatusPL = Attendance.AttendanceData[i].Type;
                        if (Attendance.AttendanceData[i].IsPresent.ToString().ToUpper() == "TRUE")
                        {
                            StatusPL = "P";
                            IsPresent = true;
                        }
                        else
                        {
                            StatusPL = Attendance.AttendanceData[i].Type;
                            IsPresent = false;
                        }

                        // An existing record for the same student, day (time ignored), attendance
                        // Type and school code decides between update and insert.
                        IUD.Query = "SELECT Attendance.Status,tbl_college.ClgId, tbl_college.Clg_Code FROM Attendance INNER JOIN tbl_college ON Attendance.ClgId = tbl_college.ClgId where Attendance.StudentId=@StudentId and Cast(Attendance.AttendanceDate as date)='" + Convert.ToDateTime(Attendance.AttendanceDate).ToString("dd-MMM-yyyy") + "' and Attendance.type=@Type"
                        + "  and  (tbl_college.Clg_Code = @SchoolId)";
                        DataTable dss = IUD.FetchToDataBase(new SqlParameter("@StudentId", Attendance.AttendanceData[i].StudentId), new SqlParameter("@Type", Attendance.Type), new SqlParameter("@SchoolId", Attendance.SchoolId));
                        if (dss.Rows.Count > 0)
                        {
                            IsSchoolSMS = true;
                            //UPDATE statement, process:
                            Status = IUD.attandance_Update(Attendance.AttendanceData[i].ClassId, DateTime.Now.Date.ToString(), Attendance.AttendanceDate, Attendance.AttendanceData[i].StudentId, Convert.ToDateTime(Attendance.AttendanceDate).ToString("hh:mm tt"), dtx.Rows[0]["ClgId"].ToString(), Attendance.SchoolId, "SCHOOL", Attendance.Type, StatusPL);
                        }
                        else
                        {
                            Status = IUD.attandance_Insert(Attendance.AttendanceData[i].ClassId, Convert.ToDateTime(Attendance.AttendanceDate).ToString("hh:mm tt"), DateTime.Now.Date.ToString(), Attendance.AttendanceDate, Attendance.AttendanceData[i].StudentId, dtx.Rows[0]["ClgId"].ToString(), Attendance.SchoolId, "SCHOOL", Attendance.Type, StatusPL);
                            IsSchoolSMS = true;
                        }
                        // Saved counts only calls that returned "1"; a call that throws is
                        // swallowed by the per-student catch and is not counted.
                        Saved += Status == "1" ? 1 : 0;

                        // IsSchoolSMS is set in both branches, so the message step runs for every
                        // student whose save call did not throw.
                        if (IsSchoolSMS)
                        {
                            string strurl = "";
                            Boolean IsValidSMS = false;

                            // The four language and presence combinations each get their own
                            // message text and template id, so strurl is always non-empty past
                            // this block. The Hindi texts insert today's server date, not the
                            // attendance date.
                            if (IsHindi == false & IsPresent == false)
                            {
                                strurl = "http://weberleads.in/http-tokenkeyapi.php?authentic-key=YOUR_SMS_API_KEY&senderid=EVLETOR&route=2&unicode=2&number=" + Attendance.AttendanceData[i].Mobile + "&message=" +
                                "Dear Parents, Your ward " + Attendance.AttendanceData[i].StudentName.ToString() + " of Class " + Attendance.AttendanceData[i].ClassName + " is absent today. EVLETOR - " + Attendance.SchoolName + "" +
                                "&templateid=1207163170061288483";
                            }
                            else if (IsHindi == true & IsPresent == false)
                            {
                                strurl = "http://weberleads.in/http-tokenkeyapi.php?authentic-key=YOUR_SMS_API_KEY&senderid=EVLETOR&route=2&unicode=2&number=" + Attendance.AttendanceData[i].Mobile + "&message=" +
                                 "प्रिय अभिभावक, आपका बच्चा " + Attendance.AttendanceData[i].StudentName.ToString() + " कक्षा - " + Attendance.AttendanceData[i].ClassName + " आज " + DateTime.Now.ToString("dd-MMM-yyyy") + " को स्कूल में उपस्थित नहीं है | Regards-" + Attendance.SchoolName + "" +
                                "&templateid=1207163168196644561";

                            }
                            else if (IsHindi == false & IsPresent == true)
                            {
                                strurl = "http://weberleads.in/http-tokenkeyapi.php?authentic-key=YOUR_SMS_API_KEY&senderid=EVLETOR&route=2&unicode=2&number=" + Attendance.AttendanceData[i].Mobile + "&message=" +
                               "Dear Parents, Your ward " + Attendance.AttendanceData[i].StudentName.ToString() + " of Class " + Attendance.AttendanceData[i].ClassName + " is Present today. EVLETOR - " + Attendance.SchoolName + "" +
                               "&templateid=1207163170109254466";
                            }
                            else if (IsHindi == true & IsPresent == true)
                            {
                                strurl = "http://weberleads.in/http-tokenkeyapi.php?authentic-key=YOUR_SMS_API_KEY&senderid=EVLETOR&route=2&unicode=2&number=" + Attendance.AttendanceData[i].Mobile + "&message=" +
                                "प्रिय अभिभावक, आपका बच्चा " + Attendance.AttendanceData[i].StudentName.ToString() + " कक्षा - " + Attendance.AttendanceData[i].ClassName + " आज " + DateTime.Now.ToString("dd-MMM-yyyy") + " को स्कूल में उपस्थित है | Regards-" + Attendance.SchoolName + "" +
                                "&templateid=1207163168178271473";

                            }
                            // A message counts as valid only for a non-empty mobile number of 10
                            // or 11 characters.
                            if (Attendance.AttendanceData[i].Mobile != string.Empty)
                            {
                                if (Attendance.AttendanceData[i].Mobile.Length == 10 || Attendance.AttendanceData[i].Mobile.Length == 11)
                                {
                                    if (strurl != string.Empty)
                                    {
                                        IsValidSMS = true;
                                        try
                                        {
                                            // Sending is switched per college by an SMSSendActive
                                            // row with code 102. With no row, or a Status other
                                            // than TRUE, nothing is sent or logged, and because
                                            // IsValidSMS is already true no Spam entry is written
                                            // either.
                                            IUD.Query = "SELECT SMSCODE, Status FROM SMSSendActive WHERE (SMSCODE = '102') And (clgid=" + dtx.Rows[0]["ClgId"].ToString() + ")";
                                            DataTable d = IUD.FetchToDataBase();
                                            if (d.Rows.Count > 0)
                                            {
                                                if (d.Rows[0]["Status"].ToString().ToUpper() == "TRUE")
                                                {
                                                    // SMSTo decides who receives messages: ABSENT only
                                                    // absentees, PRESENT only present students, BOTH
                                                    // everyone, each compared case-insensitively.
                                                    if (Attendance.SMSTo.ToUpper() == "ABSENT" & IsPresent == false)
                                                    {
                                                        SMS sms = new SMS(strurl);
                                                    }
                                                    else if (Attendance.SMSTo.ToUpper() == "PRESENT" & IsPresent == true)
                                                    {
                                                        SMS sms = new SMS(strurl);
                                                    }
                                                    else if (Attendance.SMSTo.ToUpper() == "BOTH")
                                                    {
                                                        SMS sms = new SMS(strurl);
                                                    }
                                                    else
                                                    {
                                                        // No SMS goes to this student: none is logged as sent.
                                                        continue;
                                                    }
                                                    // Sent messages are logged with Status 'Send',
                                                    // storing the full request URL as the message text.
                                                    IUD.Query = "INSERT INTO SmsSend (Type, MobileNo, Message, Status, clgid) " +
                                                                      "VALUES ('AttendanceSendSMS',@MobileNo,@Message,'Send',@clgid)";
                                                    IUD.Insert(new SqlParameter("@MobileNo", Attendance.AttendanceData[i].Mobile), new SqlParameter("@Message", strurl), new SqlParameter("@clgid", dtx.Rows[0]["ClgId"].ToString()));

                                                }
                                            }





                                        }
                                        catch (Exception ex)
                                        { }
                                    }
                                }
                            }
                            // Numbers that fail the length check are still logged, with Status
                            // 'Spam', so every saved student ends with either a log entry or a
                            // skipped step.
                            if (!IsValidSMS)
                            {
                                try
                                {
                                    IUD.Query = "INSERT INTO SmsSend (Type, MobileNo, Message, Status, clgid) " +
                                                       "VALUES ('AttendanceSendSMS',@MobileNo,@Message,'Spam',@clgid)";
                                    IUD.Insert(new SqlParameter("@MobileNo", Attendance.AttendanceData[i].Mobile), new SqlParameter("@Message", strurl), new SqlParameter("@clgid", dtx.Rows[0]["ClgId"].ToString()));
                                }
                                catch (Exception ex)
                                { }
                            }
                        }
                    }
                    catch (Exception ex)
                    { }
                }
                // An empty AttendanceData list leaves Saved at 0 and therefore reports Faild.
                if (Saved > 0 && Saved == Attendance.AttendanceData.Count)
                {
                    S.Status = "Sucess";
                    S.Message = "Update Sucessfully!";
                    S.Id = "";


                }
                else
                {
                    S.Status = "Faild";
                    S.Message = "Attendance Not Saved!";
                    S.Id = "";
                }

            }
            catch (Exception ex)
            {
                // Failures outside the per-student loop, such as a bad date or missing data,
                // return the exception text as the message.
                S.Status = "Faild";
                S.Message = ex.Message;
                S.Id = "";
            }

            return S;
        }

        /// <summary>
        /// Lists the distinct departments of one college, with SchoolId matched against ClgId.
        /// </summary>
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare,
UriTemplate = "GETALLDepartmentSchoolWise/SchoolId={SchoolId}")]
        public A_AllDepartment[] GETALLDepartmentSchoolWise(string SchoolId)
        {
            DataTable dt = new DataTable();

            SqlDataAdapter da = new SqlDataAdapter(" SELECT DISTINCT DepartmentId,DepartmentName FROM department WHERE ClgId=@SchoolId", con);
            // A null SchoolId is sent as an empty string, which returns an empty array.
            da.SelectCommand.Parameters.AddWithValue("@SchoolId", SchoolId ?? "");
            List<A_AllDepartment> Departments = new List<A_AllDepartment>();
            con.Open();
            da.Fill(dt);
            con.Close();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                A_AllDepartment p = new A_AllDepartment();
                p.DepartmentID = dt.Rows[i]["DepartmentId"].ToString();
                // The "-None" suffix is removed from names, so "Science-None" is returned as
                // "Science".
                p.DepartmentName = dt.Rows[i]["DepartmentName"].ToString().Replace("-None", "");
                Departments.Add(p);

            }


            return Departments.ToArray();





        }









    }
}
