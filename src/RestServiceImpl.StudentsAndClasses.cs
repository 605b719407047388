/*
 * Serves JSON-over-HTTP endpoints that read and write school data: students, daily attendance,
 * schools, classes, sections, teachers and subjects. Each method runs SQL either through a
 * SqlDataAdapter on the shared connection field con, opened just before Fill and closed right
 * after, or through the shared IUD helper. With IUD, Query must be set before calling
 * FetchToDataBase, Update or Insert. Rows come back as DataTables, and each column is copied with
 * ToString into a response object, so database nulls become empty strings. Several lookups accept
 * a school by either its ClgId or its Clg_Code. Class-based lookups accept a comma-separated
 * ClassID, which is expanded into numbered parameters for an IN list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;
using System.ServiceModel.Channels;


namespace RestService
{
    public partial class RestServiceImpl : IRestServiceImpl
    {

        /// <summary>
        /// Returns the students whose Contact_No equals Mob within one school, sorted by student
        /// name. A null Mob or ClgId is sent as an empty string, which normally matches no row.
        /// </summary>
        [WebInvoke(Method = "GET",
           ResponseFormat = WebMessageFormat.Json,
           BodyStyle = WebMessageBodyStyle.Bare,
           UriTemplate = "GETALLSTUDENTS_SchoolWise/Mob={Mob},ClgId={ClgId}")]

        public A_GETALLSTUDENTS[] GETALLSTUDENTS_SchoolWise(string Mob, string ClgId)
        {
            DataTable dt = new DataTable();
            // The OR lets one ClgId argument match either the school's internal ClgId or its
            // Clg_Code, so callers may pass either form.
            SqlDataAdapter da = new SqlDataAdapter("SELECT Student.StudentId, Student.ClgId, Student.MCSID, Student.Student_name, Student.Fathers_Name FROM Student INNER JOIN tbl_college ON Student.ClgId = tbl_college.ClgId Where (Student.Contact_No=@Mob) And (tbl_college.ClgId = @ClgId OR tbl_college.Clg_Code = @ClgId) Order by Student_name", con);
            da.SelectCommand.Parameters.AddWithValue("@Mob", Mob ?? string.Empty);
            da.SelectCommand.Parameters.AddWithValue("@ClgId", ClgId ?? string.Empty);
            List<A_GETALLSTUDENTS> alst = new List<A_GETALLSTUDENTS>();
            con.Open();
            da.Fill(dt);
            con.Close();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                A_GETALLSTUDENTS a = new A_GETALLSTUDENTS();
                a.ClgId = dt.Rows[i]["ClgId"].ToString();
                // MCSID is the class-stream code. The class endpoints below return it as
                // Class_Stre_Code, and School_Class_Section and GetAllSubjectClass take it as
                // ClassID.
                a.ClassID = dt.Rows[i]["MCSID"].ToString();
                a.StudentId = dt.Rows[i]["StudentId"].ToString();
                a.Stu_Name = dt.Rows[i]["Student_name"].ToString();
                a.F_Name = dt.Rows[i]["Fathers_Name"].ToString();
                alst.Add(a);
            }
            return alst.ToArray();
        }
        /// <summary>
        /// Returns one student's profile: parents, contact number, hostel, class, section, village,
        /// roll and scholar numbers, and a photo as a base64 thumbnail of at most 150 by 150
        /// pixels.
        /// </summary>
        [WebInvoke(Method = "GET",
           ResponseFormat = WebMessageFormat.Json,
           BodyStyle = WebMessageBodyStyle.Bare,
           UriTemplate = "STUDENTINFO/ClgId={ClgId},StudentId={StudentId}")]

        // Student Info ClgId ,StudentID
        public A_STUDENTINFO[] STUDENTINFO(string ClgId, string StudentId)
        {
            DataTable dt = new DataTable();
            // Hostelers and Hostel sit on the outer side of a RIGHT OUTER JOIN, so a student with
            // no hostel still comes back, and ISNULL turns the missing HostelName into ''.
            // Section, class, stream, school and village are inner joins, so a student without a
            // matching row in any of them returns an empty array. Class is built as Class_Name +
            // '-' + Stre_Name. The WHERE clause repeats the StudentId test for a Clg_Code match
            // and for a ClgId match.
            SqlDataAdapter da = new SqlDataAdapter(@"SELECT        Student.Student_name, Student.Fathers_Name, Student.Mother_Name, Student.Photo, Student.DOB, Student.Contact_No, ISNULL(Hostel.HostelName, '') AS HostelName, Student.ClgId, Student.ScholarNo, Student.Roll_No, 
                         Section.SectionName, MasterClass.Class_Name + '-' + MasterStream.Stre_Name AS Class, MasterClass.Class_Name AS Class_IN_Roman, Student.MCSID AS ClassId, MyVillage.VillName
FROM            Hostelers INNER JOIN
                         Hostel ON Hostelers.HostelID = Hostel.HostelID RIGHT OUTER JOIN
                         Section INNER JOIN
                         Student INNER JOIN
                         MasterClass INNER JOIN
                         Master_Class_Stream ON MasterClass.Class_Code = Master_Class_Stream.Class_Code INNER JOIN
                         MasterStream ON Master_Class_Stream.Stre_Code = MasterStream.Stre_Code ON Student.MCSID = Master_Class_Stream.Class_Stre_Code ON Section.SectionID = Student.Section INNER JOIN
                         tbl_college ON Student.ClgId = tbl_college.ClgId INNER JOIN
                         MyVillage ON Student.VillAutoID = MyVillage.VillAutoID ON Hostelers.StudentId = Student.StudentId AND Hostelers.ClgId = Student.ClgId
                         WHERE ((tbl_college.Clg_Code = @ClgId) AND (Student.StudentId = @StudentId)) OR ((tbl_college.ClgId = @ClgId) AND (Student.StudentId = @StudentId))", con);
            da.SelectCommand.Parameters.AddWithValue("@ClgId", ClgId ?? string.Empty);
            da.SelectCommand.Parameters.AddWithValue("@StudentId", StudentId ?? string.Empty);
            List<A_STUDENTINFO> alst = new List<A_STUDENTINFO>();
            con.Open();
            da.Fill(dt);
            con.Close();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                A_STUDENTINFO a = new A_STUDENTINFO();
                a.College = dt.Rows[i]["ClgId"].ToString();
                // DOB is reformatted as day, short month name and four-digit year, for example
                // 05-Mar-2010. An empty or unparsable value throws inside the try, and the catch
                // leaves Dob at its default.
                try
                {
                    a.Dob = Convert.ToDateTime(dt.Rows[i]["DOB"].ToString()).ToString("dd-MMM-yyyy");
                }
                catch (Exception)
                {

                }
                a.FatherName = dt.Rows[i]["Fathers_Name"].ToString();
                a.MotherName = dt.Rows[i]["Mother_Name"].ToString();
                a.Hostel = dt.Rows[i]["HostelName"].ToString();
                a.mobile = dt.Rows[i]["Contact_No"].ToString();
                a.Name = dt.Rows[i]["Student_name"].ToString();
                a.ClassId = dt.Rows[i]["ClassId"].ToString();
                a.Class = dt.Rows[i]["Class"].ToString();
                a.ClassInRoman = dt.Rows[i]["Class_IN_Roman"].ToString();
                a.Section = dt.Rows[i]["SectionName"].ToString();
                a.Village = dt.Rows[i]["VillName"].ToString();
                a.RollNo = dt.Rows[i]["Roll_No"].ToString();
                a.ScholarNo = dt.Rows[i]["ScholarNo"].ToString();

                // A NULL Photo column becomes DBNull, whose ToString is empty, so a student with
                // no stored photo takes the else branch and gets the default image.
                if (!string.IsNullOrEmpty(dt.Rows[i]["Photo"].ToString()))
                {
                    try
                    {
                        byte[] imageBytes = (byte[])dt.Rows[i]["Photo"];
                        Image image = Image.FromStream(new MemoryStream(imageBytes));
                        // The scale is the smaller of the two ratios, so the image fits inside 150
                        // by 150 and keeps its aspect ratio. A 600x400 photo gives min(0.25,
                        // 0.375) = 0.25, which is 150x100. Small images are enlarged: 100x50 gives
                        // min(1.5, 3) = 1.5, which is 150x75.
                        double scale = Math.Min(150.0 / image.Width, 150.0 / image.Height);
                        int newWidth = (int)(image.Width * scale);
                        int newHeight = (int)(image.Height * scale);
                        Bitmap newImage = new Bitmap(newWidth, newHeight);
                        using (Graphics graphics = Graphics.FromImage(newImage))
                        {
                            graphics.DrawImage(image, 0, 0, newWidth, newHeight);
                        }
                        // The resized bitmap is copied, and the copy is turned into bytes by
                        // ImageConverter. Those bytes replace the original database bytes before
                        // base64 encoding.
                        Bitmap _bitmap = new Bitmap(newImage);

                        ImageConverter _imageConverter = new ImageConverter();
                        imageBytes = (byte[])_imageConverter.ConvertTo(_bitmap, typeof(byte[]));
                        _bitmap.Dispose();
                        newImage.Dispose();
                        image.Dispose();

                        string data = Convert.ToBase64String(imageBytes, 0, imageBytes.Length);
                        a.Photo = data;
                    }
                    catch
                    {
                        // Any failure while casting, decoding or resizing the stored bytes falls
                        // back to the image file at this fixed path. If that file cannot be read,
                        // ReadAllBytes throws, and the exception leaves the method.
                        string absoluteFilePath = @"C:\Solnora Com\EduIndiaService\img/Photo.jpg";
                        byte[] imageArray = File.ReadAllBytes(absoluteFilePath);
                        a.Photo = Convert.ToBase64String(imageArray);
                    }
                }
                else
                {
                    // Same fallback image for students with no stored photo.
                    string absoluteFilePath = @"C:\Solnora Com\EduIndiaService\img/Photo.jpg";
                    byte[] imageArray = File.ReadAllBytes(absoluteFilePath);
                    a.Photo = Convert.ToBase64String(imageArray);
                }
                alst.Add(a);
            }
            return alst.ToArray();
        }

        /// <summary>
        /// Lists one student's attendance for a single month in date order. Each day is numbered
        /// from 1 and labelled Present or Absent.
        /// </summary>
        [WebInvoke(Method = "GET",
       ResponseFormat = WebMessageFormat.Json,
       BodyStyle = WebMessageBodyStyle.Bare,
       UriTemplate = "GETALLSTUDENTATTENDANCE/Month={Month},StudentId={StudentId}")]

        // Student Attendance Month,StudentID
        public A_STUDENTATTENDANCE[] STUDENTATTENDANCE(string Month, string StudentId)
        {
            DataTable dt = new DataTable();
            // The month and year are compared with DATEPART on AttendanceDate, so every time of
            // day within the month matches. Rows come only where the Attendance ClgId and
            // StudentId both match the student.
            SqlDataAdapter da = new SqlDataAdapter("SELECT Attendance.AttendanceDate, Attendance.Status FROM Student INNER JOIN  Attendance ON Attendance.ClgId = Student.ClgId AND Attendance.StudentId = Student.StudentId  WHERE(Student.StudentId = @StudentId And Datepart(month, AttendanceDate) = @Month And Datepart(year, AttendanceDate) = @Year) Order By AttendanceDate", con);
            da.SelectCommand.Parameters.AddWithValue("@StudentId", StudentId ?? string.Empty);
            da.SelectCommand.Parameters.AddWithValue("@Month", Month ?? string.Empty);
            // The latest such month: this year's, or last year's when it is still to come.
            da.SelectCommand.Parameters.AddWithValue("@Year", DateTime.Now.Month >= int.Parse(Month) ? DateTime.Now.Year : DateTime.Now.Year - 1);
            List<A_STUDENTATTENDANCE> alst = new List<A_STUDENTATTENDANCE>();
            con.Open();
            da.Fill(dt);
            con.Close();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                A_STUDENTATTENDANCE a = new A_STUDENTATTENDANCE();
                // SNo is the row's 1-based position after the ORDER BY, not a database id.
                a.SNo = (i + 1).ToString();
                try
                {
                    a.Date = Convert.ToDateTime(dt.Rows[i]["AttendanceDate"].ToString()).ToString("dd-MMM-yyyy");
                }
                catch (Exception)
                {
                    // An attendance date that cannot be parsed is shown as this placeholder date
                    // instead of failing the whole list.
                    a.Date = "01-Jan-1900";
                }
                // Only an exact "P" counts as Present. Any other status, including empty or
                // lowercase, is reported as Absent.
                if (dt.Rows[i]["Status"].ToString() == "P")
                {
                    a.Status = "Present";
                }
                else
                {
                    a.Status = "Absent";
                }

                alst.Add(a);
            }
            return alst.ToArray();
        }




        /// <summary>
        /// Marks the posted student present for today. An existing row for today is updated;
        /// otherwise a new row is inserted from the student's own class, school and LogBy values.
        /// </summary>
        [WebInvoke(Method = "POST",
            BodyStyle = WebMessageBodyStyle.Bare,
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json,
            UriTemplate = "Post_Stu_ATTENDANCE")]


        // Post Student Attendance
        public Success Post_Stu_ATTENDANCE(CPostATTENDANCE S_Att)
        {

            HttpRequestMessageProperty httpRequest = OperationContext.Current.IncomingMessageProperties[HttpRequestMessageProperty.Name] as HttpRequestMessageProperty;

            int cnt = httpRequest.Headers.Count;
            // A missing Content-Length header is parsed as 0. A non-numeric value makes
            // Int32.Parse throw before any attendance work.
            int cntlength = Int32.Parse(httpRequest.Headers["Content-Length"] ?? "0");
            Success s = new Success();

            // Today's row is found by comparing the Date column with the web server's current
            // date, formatted as day, short month and year.
            IUD.Query = "SELECT AttendanceID FROM Attendance WHERE (StudentId = @StudentId) AND (Date = '" + DateTime.Now.ToString("dd-MMM-yyyy") + "')";
            DataTable dt1 = IUD.FetchToDataBase(new SqlParameter("@StudentId", S_Att.StudentId));
            if (dt1.Rows.Count > 0)
            {
                // Only the first matching row is updated. Its Time is set to the web server's
                // 12-hour clock, for example "09:05 AM".
                IUD.Query = "UPDATE Attendance SET Status = 'P' , Time='" + DateTime.Now.ToString("hh:mm tt") + "' WHERE (AttendanceID = " + dt1.Rows[0]["AttendanceID"].ToString() + ")";
                IUD.Update();
                s.Status = "Success";
                s.Message = "Attendace Update Successfully";
            }
            else
            {
                // LogType and type are fixed literals, 'SCHOOL' and 'Morning', selected with the
                // student so they can be copied into the insert.
                IUD.Query = "SELECT Student.MCSID, Student.StudentId, Student.ClgId, Student.LogBy, 'SCHOOL' AS LogType, 'Morning' AS type FROM  Student WHERE (Student.StudentId = @StudentId)";
                DataTable dt = IUD.FetchToDataBase(new SqlParameter("@StudentId", S_Att.StudentId));
                if (dt.Rows.Count > 0)
                {
                    // Date and AttendanceDate both come from the database server's getdate(),
                    // while Time comes from the web server clock. Session is stored empty and
                    // Status is 'P'.
                    IUD.Query = "INSERT INTO Attendance (Class, Session, Date, AttendanceDate, StudentId, Time, Status, ClgId, LogBy, LogType, type) VALUES  ('" + dt.Rows[0]["MCSID"].ToString() + "','',getdate(),getdate(),'" + dt.Rows[0]["StudentId"].ToString() + "','" + DateTime.Now.ToString("hh:mm tt") + "','P','" + dt.Rows[0]["ClgId"].ToString() + "','" + dt.Rows[0]["LogBy"].ToString() + "','" + dt.Rows[0]["LogType"].ToString() + "','" + dt.Rows[0]["type"].ToString() + "')";
                    IUD.Insert();
                    s.Status = "Success";
                    s.Message = "Attendace Update Successfully";
                }
                else
                {
                    // An unknown StudentId saves nothing and returns this failure status and
                    // message.
                    s.Status = "Faild";
                    s.Message = "Attendance Not Saved!";
                }
            }
            return s;
        }



        /// <summary>
        /// Lists every school. Clg_Name is returned prefixed with its code, so code 12 and name X
        /// gives "12-X".
        /// </summary>
        [WebInvoke(Method = "GET",
           ResponseFormat = WebMessageFormat.Json,
           BodyStyle = WebMessageBodyStyle.Bare,
           UriTemplate = "GETALLSchool")]


        public A_AllSchool[] GETALLSchool()
        {
            DataTable dt = new DataTable();
            SqlDataAdapter da = new SqlDataAdapter(
                "select ClgId,Clg_Code, (Clg_Code +'-'+Clg_Name) as Clg_Name from tbl_college Order by Cast(Clg_Code as int)", con);
            List<A_AllSchool> alst = new List<A_AllSchool>();
            con.Open();
            da.Fill(dt);
            con.Close();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                A_AllSchool a = new A_AllSchool();
                a.ClgId = dt.Rows[i]["ClgId"].ToString();
                a.Clg_Code = dt.Rows[i]["Clg_Code"].ToString();
                a.Clg_Name = dt.Rows[i]["Clg_Name"].ToString();
                alst.Add(a);
            }
            return alst.ToArray();
        }
        /// <summary>
        /// Lists every class-stream with a display name built as class name, '-', stream name
        /// through two scalar subqueries. There is no ORDER BY, so the order is whatever the
        /// database returns, and SNo numbers that order from 1.
        /// </summary>
        [WebInvoke(Method = "GET",
                ResponseFormat = WebMessageFormat.Json,
                BodyStyle = WebMessageBodyStyle.Bare,
                UriTemplate = "GETALLClasses")]


        public A_AllClass[] GETALLClasses()
        {
            DataTable dt = new DataTable();
            SqlDataAdapter da = new SqlDataAdapter(
                "select Class_Stre_Code,(select Class_Name from MasterClass where MasterClass.Class_Code=Master_Class_Stream.Class_Code )+'-'+ (select Stre_Name from MasterStream where MasterStream.Stre_Code=Master_Class_Stream.Stre_Code ) as CName from Master_Class_Stream", con);
            List<A_AllClass> alst = new List<A_AllClass>();
            con.Open();
            da.Fill(dt);
            con.Close();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                A_AllClass a = new A_AllClass();
                a.SNo = (i + 1).ToString();
                a.Class_Stre_Code = dt.Rows[i]["Class_Stre_Code"].ToString();
                a.CName = dt.Rows[i]["CName"].ToString();
                alst.Add(a);
            }
            return alst.ToArray();
        }


        //Get Teacher 

        [WebInvoke(Method = "GET",
           ResponseFormat = WebMessageFormat.Json,
           BodyStyle = WebMessageBodyStyle.Bare,
           UriTemplate = "GETALLTeacher/ClgId={ClgId}")]

        public A_AllTeacher[] GETALLTeacher(string ClgId)
        {
            // A 10-character ClgId is treated as an employee UserName, and the teachers are those
            // whose UserName matches it. Any other length is passed to GetSchoolID, and its result
            // is written into the query text as the Employee.ClgId value. A null ClgId throws
            // here.
            if (ClgId.Length == 10)
            {
                // Both branches keep only employees whose department, within the same school, is
                // named TEACHER. Each name is returned as "StaffName - FatherName" and sorted on
                // that text.
                IUD.Query = "SELECT Employee.StaffID,Employee.StaffName+' - '+Employee.FatherName As Name FROM Employee INNER JOIN Department ON Employee.Department = Department.DepartmentID AND Employee.ClgId = Department.ClgId WHERE (Department.DepartmentName = 'TEACHER')  AND (Employee.UserName = @ClgId) ORDER BY Name ";
            }
            else
            {
                IUD.Query = "SELECT Employee.StaffID,Employee.StaffName+' - '+Employee.FatherName As Name FROM Employee INNER JOIN Department ON Employee.Department = Department.DepartmentID AND Employee.ClgId = Department.ClgId WHERE (Department.DepartmentName = 'TEACHER')  AND  (Employee.ClgId =" + GetSchoolID(ClgId).ToString() + ") ORDER BY Name";
            }
            // @ClgId is supplied in both branches, but only the UserName query refers to it.
            DataTable dt = IUD.FetchToDataBase(new SqlParameter("@ClgId", ClgId));
            List<A_AllTeacher> alst = new List<A_AllTeacher>();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                A_AllTeacher a = new A_AllTeacher();
                a.SNo = (i + 1).ToString();
                a.StaffID = dt.Rows[i]["StaffID"].ToString();
                a.TeacherName = dt.Rows[i]["Name"].ToString();
                alst.Add(a);
            }
            return alst.ToArray();
        }

        /// <summary>
        /// Lists the classes a given login and role may see in one school, as granted by rows in
        /// MOBILE_APP_CLASS_SECTION_PERMISSION.
        /// </summary>
        [WebInvoke(Method = "GET",
                       ResponseFormat = WebMessageFormat.Json,
                       BodyStyle = WebMessageBodyStyle.Bare,
                       UriTemplate = "GETALLClassesSChoolWise/ClgId={ClgId},LoginId={LoginId},LoginRole={LoginRole}")]
        // Class All School Wise
        public A_AllClass[] GETALLClassesSChoolWise(string ClgId, string LoginId, string LoginRole)
        {
            DataTable dt = new DataTable();
            // Permission rows also carry a SectionID, so a class with several permitted sections
            // joins several times. DISTINCT collapses these into one row per class. NOLOCK reads
            // without taking shared locks.
            SqlDataAdapter da = new SqlDataAdapter(
                @"SELECT DISTINCT Master_Class_Stream.Class_Stre_Code,
                            (SELECT Class_Name FROM MasterClass WHERE (Class_Code = Master_Class_Stream.Class_Code)) + '-' +(SELECT Stre_Name FROM MasterStream WHERE (Stre_Code = Master_Class_Stream.Stre_Code)) AS CName
                            FROM Master_Class_Stream 
                            INNER JOIN dbo.MOBILE_APP_CLASS_SECTION_PERMISSION(NOLOCK) as P  ON Master_Class_Stream.Class_Stre_Code = P.MCSID 
                            WHERE P.ClgId=@ClgId AND P.LoginId=@LoginId AND P.LoginRole=@LoginRole", con);
            da.SelectCommand.Parameters.AddWithValue("@ClgId", ClgId ?? string.Empty);
            da.SelectCommand.Parameters.AddWithValue("@LoginId", LoginId ?? string.Empty);
            da.SelectCommand.Parameters.AddWithValue("@LoginRole", LoginRole ?? string.Empty);
            List<A_AllClass> alst = new List<A_AllClass>();
            con.Open();
            da.Fill(dt);
            con.Close();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                A_AllClass a = new A_AllClass();
                a.SNo = (i + 1).ToString();
                a.Class_Stre_Code = dt.Rows[i]["Class_Stre_Code"].ToString();
                // A stream named None is dropped from the label, so "10-None" becomes "10".
                a.CName = dt.Rows[i]["CName"].ToString().Replace("-None", "");
                alst.Add(a);
            }
            return alst.ToArray();
        }
        /// <summary>
        /// Returns the sections a login and role may see for one class or for a comma-separated
        /// list of classes. Any non-empty result ends with an extra "ALL" entry.
        /// </summary>
        [WebInvoke(Method = "GET",
              ResponseFormat = WebMessageFormat.Json,
              BodyStyle = WebMessageBodyStyle.Bare,
              UriTemplate = "School_Class_Section/SchoolId={SchoolId},LoginId={LoginId},LoginRole={LoginRole},ClassID={ClassID}")]

        // Class Section  ,  SchoolID , LoginID , LoginRole

        public A_Class_Section[] School_Class_Section(string SchoolId, string LoginId, string LoginRole, string ClassID)
        {
            DataTable dt = new DataTable();
            string Query = @"SELECT DISTINCT Section.SectionName, Section.SectionID 
                            FROM Section
                            INNER JOIN dbo.MOBILE_APP_CLASS_SECTION_PERMISSION(NOLOCK) P ON
                            Section.ClgId = P.ClgId AND Section.SectionID = P.SectionID AND Section.MCSID = P.MCSID
                            WHERE P.ClgId = @SchoolId AND P.LoginId = @LoginId AND P.LoginRole = @LoginRole AND P.MCSID=@ClassID";
            List<SqlParameter> classParams = new List<SqlParameter>();
            classParams.Add(new SqlParameter("@ClassID", ClassID));
            // A comma-separated ClassID is rewritten into parameter names. For "5,7", ClassID
            // becomes "@ClassID0,@ClassID1", with @ClassID0=5 and @ClassID1=7 added to
            // classParams. The plain @ClassID holding the whole string is still added but is not
            // used by the list query. A null ClassID throws here.
            if (ClassID.Contains(","))
            {
                string[] arr = ClassID.Split(',');
                for (int i = 0; i < arr.Length; i++)
                {
                    if (i == 0)
                    {
                        ClassID = "@ClassID" + i;
                    }
                    else
                    {
                        ClassID = ClassID + ",@ClassID" + i;
                    }
                    classParams.Add(new SqlParameter("@ClassID" + i, arr[i]));
                }
                // With several classes, each section name is prefixed with its class and stream,
                // for example "10-Science (A)", so sections of different classes can be told
                // apart. The list is then ordered by that label.
                Query = @"SELECT DISTINCT Section.SectionID, MasterClass.Class_Name+'-'+ MasterStream.Stre_Name +' ('+RTrim(Section.SectionName)+')' AS SectionName
                        FROM MasterClass INNER JOIN
                         Master_Class_Stream ON MasterClass.Class_Code = Master_Class_Stream.Class_Code INNER JOIN
                         MasterStream ON Master_Class_Stream.Stre_Code = MasterStream.Stre_Code INNER JOIN
                         Section ON Section.MCSID=Master_Class_Stream.Class_Stre_Code INNER JOIN
						 dbo.MOBILE_APP_CLASS_SECTION_PERMISSION(NOLOCK) as P  ON Section.MCSID = P.MCSID AND Section.ClgId=P.ClgId AND Section.SectionID=P.SectionID
                         WHERE P.ClgId = @SchoolId AND P.LoginId = @LoginId AND P.LoginRole = @LoginRole AND P.MCSID IN (" + ClassID + ") ORDER BY SectionName";
            }
            SqlDataAdapter da = new SqlDataAdapter(Query, con);
            da.SelectCommand.Parameters.AddWithValue("@SchoolId", SchoolId ?? string.Empty);
            da.SelectCommand.Parameters.AddWithValue("@LoginId", LoginId ?? string.Empty);
            da.SelectCommand.Parameters.AddWithValue("@LoginRole", LoginRole ?? string.Empty);
            da.SelectCommand.Parameters.AddRange(classParams.ToArray());

            List<A_Class_Section> alst = new List<A_Class_Section>();
            con.Open();
            da.Fill(dt);
            // The ALL row, with SectionID 0, is appended after the query's rows, so it is always
            // last and is added only when at least one section was found.
            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.NewRow();
                dr["SectionID"] = "0";
                dr["SectionName"] = "ALL";
                dt.Rows.Add(dr);
            }
            con.Close();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                A_Class_Section a = new A_Class_Section();
                a.SNo = (i + 1).ToString();
                a.SectionID = dt.Rows[i]["SectionID"].ToString();
                // Names are trimmed, and a "-None" stream is removed from them, as in the class
                // list.
                a.SectionName = dt.Rows[i]["SectionName"].ToString().Trim().Replace("-None", "");
                alst.Add(a);
            }
            return alst.ToArray();
        }


        /// <summary>
        /// Returns the subjects of one class or, for a comma-separated list of classes, the
        /// subjects across those classes, ordered by subject code.
        /// </summary>
        [WebInvoke(Method = "GET",
                      ResponseFormat = WebMessageFormat.Json,
                      BodyStyle = WebMessageBodyStyle.Bare,
                      UriTemplate = "GetAllSubjectClass/SchoolId={SchoolId},ClassID={ClassID}")]
        // Class Subjects  ,  SchoolID,ClassID

        public A_GetAllSubjectClass[] GetAllSubjectClass(string SchoolId, string ClassID)
        {
            DataTable dt = new DataTable();
            // A 10-character SchoolId is treated as an employee UserName and replaced with that
            // employee's school code. If no employee matches, it is used unchanged. A null
            // SchoolId throws here.
            if (SchoolId.Length == 10)
            {
                IUD.Query = "SELECT tbl_college.Clg_Code FROM Employee INNER JOIN tbl_college ON Employee.ClgId = tbl_college.ClgId WHERE (Employee.UserName = @SchoolId)";
                DataTable dt1 = IUD.FetchToDataBase(new SqlParameter("@SchoolId", SchoolId));
                if (dt1.Rows.Count > 0)
                {
                    SchoolId = dt1.Rows[0]["Clg_Code"].ToString();
                }
            }
            string Query = @"SELECT SubjectInfo.SubjectId, SubjectInfo.Sub_Code, SubjectInfo.SubjectName
                         FROM SubjectInfo INNER JOIN
                         tbl_college ON SubjectInfo.ClgId = tbl_college.ClgId
                          WHERE (tbl_college.Clg_Code = @SchoolId OR tbl_college.ClgId = @SchoolId) AND (MCSID = @ClassID) ORDER BY Sub_Code";
            List<SqlParameter> classParams = new List<SqlParameter>();
            classParams.Add(new SqlParameter("@ClassID", ClassID));
            // The same expansion as in School_Class_Section: "5,7" becomes the IN list
            // "@ClassID0,@ClassID1", with one parameter per element.
            if (ClassID.Contains(","))
            {
                string[] arr = ClassID.Split(',');
                for (int i = 0; i < arr.Length; i++)
                {
                    if (i == 0)
                    {
                        ClassID = "@ClassID" + i;
                    }
                    else
                    {
                        ClassID = ClassID + ",@ClassID" + i;
                    }
                    classParams.Add(new SqlParameter("@ClassID" + i, arr[i]));
                }
                // Grouping by code and name returns a subject shared by several of the classes
                // only once. The Expr1 count is not read below.
                Query = @"SELECT SubjectInfo.Sub_Code, SubjectInfo.SubjectName, COUNT(SubjectInfo.Sub_Code) AS Expr1
                        FROM     SubjectInfo INNER JOIN
                         tbl_college ON SubjectInfo.ClgId = tbl_college.ClgId
                        WHERE   (tbl_college.Clg_Code = @SchoolId OR tbl_college.ClgId = @SchoolId) AND (SubjectInfo.MCSID IN (" + ClassID + ")) GROUP BY SubjectInfo.Sub_Code, SubjectInfo.SubjectName  ORDER BY SubjectInfo.Sub_Code";
            }
            SqlDataAdapter da = new SqlDataAdapter(Query, con);
            da.SelectCommand.Parameters.AddWithValue("@SchoolId", SchoolId ?? string.Empty);
            da.SelectCommand.Parameters.AddRange(classParams.ToArray());

            List<A_GetAllSubjectClass> alst = new List<A_GetAllSubjectClass>();
            con.Open();
            da.Fill(dt);
            con.Close();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                A_GetAllSubjectClass a = new A_GetAllSubjectClass();

                // In the multi-class case ClassID now holds the parameter list, which still
                // contains a comma. The grouped query has no SubjectId column, so the subject code
                // is returned as the id instead.
                if (ClassID.Contains(","))
                {
                    a.SubjectId = dt.Rows[i]["Sub_Code"].ToString().Trim();
                }
                else
                {
                    a.SubjectId = dt.Rows[i]["SubjectId"].ToString().Trim();
                }
                a.SubjectCode = dt.Rows[i]["Sub_Code"].ToString().Trim();
                a.SubjectName = dt.Rows[i]["SubjectName"].ToString().Trim();
                alst.Add(a);
            }
            return alst.ToArray();
        }



    }
}
