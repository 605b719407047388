/*
 * Serves the homework-checking endpoints: it lists student submissions with filters, returns one
 * submission with the student's and teacher's images, records a teacher's check, returns the
 * teacher's response, and fetches one assignment. Submissions live in two tables, regular homework
 * and video-assignment submissions, and an id containing "V" routes to the video table, so ids
 * produced by StudentCheckHomework can be passed back to StudentCheckHomeworkDetails and
 * StudentHomeworkChecked. Most queries go through the shared IUD helper: the code sets IUD.Query
 * and then calls FetchToDataBase or Update. GetASSIGNMENTDATA instead uses the con connection with
 * a parameter. Images are read from disk by id and returned as Base64, and a placeholder image is
 * substituted when the column is empty or the file read fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.Web.Hosting;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace RestService
{
    public partial class RestServiceImpl : IRestServiceImpl
    {
        #region Student Check Homework
        /// <summary>
        /// Only the first element of Chk_Hw is read, so an empty array throws at Chk_Hw[0]. The
        /// method builds one SQL UNION of two selects that share the same filters and maps each
        /// resulting row to a C_Student_HomeWork.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "StudentCheckHomework")]
        public C_Student_HomeWork[] StudentCheckHomework(C_CheckASSIGNMENTDATA[] Chk_Hw)
        {
            var requestProperty = OperationContext.Current.IncomingMessageProperties[HttpRequestMessageProperty.Name] as HttpRequestMessageProperty;
            int headerCount = requestProperty.Headers.Count;
            // If the Content-Length header is present but not numeric, int.Parse throws here
            // before any query runs.
            int contentLength = int.Parse(requestProperty.Headers["Content-Length"] ?? "0");

            List<C_Student_HomeWork> Stu_HW = new List<C_Student_HomeWork>();

            // UserName keeps the value as sent, before SchoolId may be overwritten below. It is
            // used at the end to restrict the video branch to that user's uploads.
            string UserName = Chk_Hw[0].SchoolId;
            // A 10-character SchoolId is treated as an employee user name and looked up to get
            // that employee's college code, which then replaces SchoolId. If no employee row
            // matches, SchoolId stays as sent. A null SchoolId throws here.
            if (Chk_Hw[0].SchoolId.Length == 10)
            {
                IUD.Query = "SELECT tbl_college.Clg_Code FROM Employee INNER JOIN tbl_college ON Employee.ClgId = tbl_college.ClgId WHERE (Employee.UserName = '" + Chk_Hw[0].SchoolId.Replace("'", "''") + "')";

                DataTable dt = IUD.FetchToDataBase();
                if (dt.Rows.Count > 0)
                {
                    // When several rows match, only the first row's code is used.
                    Chk_Hw[0].SchoolId = dt.Rows[0]["Clg_Code"].ToString();
                }
            }

            try
            {
                // Status is 'False' only when the teacher text is null and HFleg is '1'; every
                // other combination yields 'True'. StuRet_H_W_ID is cast to varchar so its type
                // lines up with the 'V'-prefixed string in the second select of the UNION. The
                // WHERE clause matches the school value against either ClgId or Clg_Code, so
                // callers may send either one.
                IUD.Query = "SELECT HomeWorkSbmitStudentsWise.H_W_ID, HomeWorkSbmitStudentsWise.SchoolId, HomeWorkSbmitStudentsWise.ClassID, HomeWorkSbmitStudentsWise.Subject, HomeWorkSbmitStudentsWise.Section, " +
                             "HomeWorkSbmitStudentsWise.HWDate, HomeWorkSbmitStudentsWise.RectimeStam, tbl_college.ClgId, SubjectInfo.Sub_Code, SubjectInfo.SubjectName, HomeWorkSbmitStudentsWise.StudentId, " +
                             "Student.Student_name, Student.Roll_No, Student.Fathers_Name, Student.ScholarNo, Cast(HomeWorkSbmitStudentsWise.StuRet_H_W_ID As Varchar) As StuRet_H_W_ID, CASE WHEN (HomeWorkSbmitStudentsWise.Tech_Text IS NULL) AND " +
                             "(HomeWorkSbmitStudentsWise.HFleg = '1') THEN 'False' ELSE 'True' END AS Status, HomeWork_Class_DateWise.USER_ID " +
                             "FROM HomeWorkSbmitStudentsWise INNER JOIN " +
                             "tbl_college ON HomeWorkSbmitStudentsWise.SchoolId = tbl_college.Clg_Code INNER JOIN " +
                             "SubjectInfo ON HomeWorkSbmitStudentsWise.Subject = SubjectInfo.SubjectId AND HomeWorkSbmitStudentsWise.ClassID = SubjectInfo.MCSID AND tbl_college.ClgId = SubjectInfo.ClgId INNER JOIN " +
                             "Student ON HomeWorkSbmitStudentsWise.StudentId = Student.StudentId INNER JOIN " +
                             "HomeWork_Class_DateWise ON HomeWorkSbmitStudentsWise.H_W_ID = HomeWork_Class_DateWise.H_W_ID Where ((tbl_college.ClgId='" + Chk_Hw[0].SchoolId.Replace("'", "''") + "') OR (tbl_college.Clg_Code='" + Chk_Hw[0].SchoolId.Replace("'", "''") + "')) ";

                // Each optional filter is skipped when it is null, empty or "0", so "0" means no
                // restriction on that column.
                if (!string.IsNullOrEmpty(Chk_Hw[0].Section))
                {
                    if (Chk_Hw[0].Section != "0")
                    {
                        IUD.Query += "And HomeWorkSbmitStudentsWise.Section='" + Chk_Hw[0].Section.Replace("'", "''") + "' ";
                    }
                }

                if (!string.IsNullOrEmpty(Chk_Hw[0].ClassID))
                {
                    if (Chk_Hw[0].ClassID != "0")
                    {
                        IUD.Query += "And HomeWorkSbmitStudentsWise.ClassID='" + Chk_Hw[0].ClassID.Replace("'", "''") + "' ";
                    }
                }

                if (!string.IsNullOrEmpty(Chk_Hw[0].Subject))
                {
                    if (Chk_Hw[0].Subject != "0")
                    {
                        IUD.Query += "And HomeWorkSbmitStudentsWise.Subject='" + Chk_Hw[0].Subject.Replace("'", "''") + "' ";
                    }
                }

                // "FALSE" keeps unchecked submissions, which are rows the Status column reports as
                // False. "TRUE" keeps rows with HFleg '2' or any teacher text. Any other value
                // adds no filter. A null HCheck throws at ToUpper.
                if (Chk_Hw[0].HCheck.ToUpper() == "FALSE")
                {
                    IUD.Query += "AND (HomeWorkSbmitStudentsWise.HFleg = '1') AND (HomeWorkSbmitStudentsWise.Tech_Text IS NULL) ";
                }
                else if (Chk_Hw[0].HCheck.ToUpper() == "TRUE")
                {
                    IUD.Query += "AND ((HomeWorkSbmitStudentsWise.HFleg = '2') OR (HomeWorkSbmitStudentsWise.Tech_Text IS NOT NULL)) ";
                }

                // The range applies only when both bounds are given. One non-English month name is
                // replaced with "May" before Convert.ToDateTime parses the value under the server
                // culture. The result is then written as dd-MMM-yyyy. An unparseable date throws,
                // and the outer catch rethrows it. BETWEEN on the date-cast column includes both
                // end days.
                if (!string.IsNullOrEmpty(Chk_Hw[0].FDate) && !string.IsNullOrEmpty(Chk_Hw[0].TDate))
                {
                    IUD.Query += "And (CAST(HomeWorkSbmitStudentsWise.HWDate AS date) BETWEEN '" + Convert.ToDateTime(Chk_Hw[0].FDate.Replace("मई", "May")).ToString("dd-MMM-yyyy") + "' AND '" + Convert.ToDateTime(Chk_Hw[0].TDate.Replace("मई", "May")).ToString("dd-MMM-yyyy") + "') ";
                }

                // The second select reads video-assignment submissions and must keep the same
                // column count and order as the first. It prefixes the id with 'V', so for example
                // 57 becomes "V57", which later calls use to pick the video table. UNION also
                // removes rows that are fully identical.
                IUD.Query += " Union SELECT UploadVideoByAppSubmitByStudents.VH_W_ID As H_W_ID, UploadVideoByAppSubmitByStudents.SchoolId, UploadVideoByAppSubmitByStudents.ClassID, UploadVideoByAppSubmitByStudents.Subject, UploadVideoByAppSubmitByStudents.Section, " +
                             "UploadVideoByAppSubmitByStudents.HWDate, UploadVideoByAppSubmitByStudents.RectimeStam, tbl_college.ClgId, SubjectInfo.Sub_Code, SubjectInfo.SubjectName, UploadVideoByAppSubmitByStudents.StudentId, " +
                             "Student.Student_name, Student.Roll_No, Student.Fathers_Name, Student.ScholarNo, 'V' + Cast(UploadVideoByAppSubmitByStudents.StuRet_H_W_ID As Varchar) As StuRet_H_W_ID, CASE WHEN (UploadVideoByAppSubmitByStudents.Tech_Text IS NULL) AND " +
                             "(UploadVideoByAppSubmitByStudents.HFleg = '1') THEN 'False' ELSE 'True' END AS Status, UploadVideoByApp.USER_ID " +
                             "FROM UploadVideoByAppSubmitByStudents INNER JOIN " +
                             "tbl_college ON UploadVideoByAppSubmitByStudents.SchoolId = tbl_college.Clg_Code INNER JOIN " +
                             "SubjectInfo ON UploadVideoByAppSubmitByStudents.Subject = SubjectInfo.SubjectId AND UploadVideoByAppSubmitByStudents.ClassID = SubjectInfo.MCSID AND tbl_college.ClgId = SubjectInfo.ClgId INNER JOIN " +
                             "Student ON UploadVideoByAppSubmitByStudents.StudentId = Student.StudentId INNER JOIN " +
                             "UploadVideoByApp ON UploadVideoByAppSubmitByStudents.VH_W_ID = UploadVideoByApp.VH_W_ID Where ((tbl_college.ClgId='" + Chk_Hw[0].SchoolId.Replace("'", "''") + "') OR (tbl_college.Clg_Code='" + Chk_Hw[0].SchoolId.Replace("'", "''") + "')) ";

                // These filters repeat the first branch against the video table; changing only one
                // branch makes the two halves of the list filter differently.
                if (!string.IsNullOrEmpty(Chk_Hw[0].Section))
                {
                    if (Chk_Hw[0].Section != "0")
                    {
                        IUD.Query += "And UploadVideoByAppSubmitByStudents.Section='" + Chk_Hw[0].Section.Replace("'", "''") + "' ";
                    }
                }

                if (!string.IsNullOrEmpty(Chk_Hw[0].ClassID))
                {
                    if (Chk_Hw[0].ClassID != "0")
                    {
                        IUD.Query += "And UploadVideoByAppSubmitByStudents.ClassID='" + Chk_Hw[0].ClassID.Replace("'", "''") + "' ";
                    }
                }

                if (!string.IsNullOrEmpty(Chk_Hw[0].Subject))
                {
                    if (Chk_Hw[0].Subject != "0")
                    {
                        IUD.Query += "And UploadVideoByAppSubmitByStudents.Subject='" + Chk_Hw[0].Subject.Replace("'", "''") + "' ";
                    }
                }

                if (Chk_Hw[0].HCheck.ToUpper() == "FALSE")
                {
                    IUD.Query += "AND (UploadVideoByAppSubmitByStudents.HFleg = '1') AND (UploadVideoByAppSubmitByStudents.Tech_Text IS NULL) ";
                }
                else if (Chk_Hw[0].HCheck.ToUpper() == "TRUE")
                {
                    IUD.Query += "AND ((UploadVideoByAppSubmitByStudents.HFleg = '2') OR (UploadVideoByAppSubmitByStudents.Tech_Text IS NOT NULL)) ";
                }

                if (!string.IsNullOrEmpty(Chk_Hw[0].FDate) && !string.IsNullOrEmpty(Chk_Hw[0].TDate))
                {
                    IUD.Query += "And (CAST(UploadVideoByAppSubmitByStudents.HWDate AS date) BETWEEN '" + Convert.ToDateTime(Chk_Hw[0].FDate.Replace("मई", "May")).ToString("dd-MMM-yyyy") + "' AND '" + Convert.ToDateTime(Chk_Hw[0].TDate.Replace("मई", "May")).ToString("dd-MMM-yyyy") + "') ";
                }

                // This clause is appended after the second select, so it restricts only video
                // submissions to uploads by the 10-character user; regular homework rows are not
                // limited by user.
                if (UserName.Length == 10)
                {
                    IUD.Query += "And (UploadVideoByApp.USER_ID ='" + UserName.Replace("'", "''") + "') ";
                }

                DataTable dt = IUD.FetchToDataBase();

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    C_Student_HomeWork SInfo = new C_Student_HomeWork();
                    SInfo.Stu_HW_Id = dt.Rows[i]["StuRet_H_W_ID"].ToString();
                    SInfo.ScholarNo = dt.Rows[i]["ScholarNo"].ToString();
                    SInfo.Roll_No = dt.Rows[i]["Roll_No"].ToString();
                    SInfo.Student_Name = dt.Rows[i]["Student_Name"].ToString();
                    SInfo.Fathers_Name = dt.Rows[i]["Fathers_Name"].ToString();
                    // Any Status other than "FALSE" (case-insensitive) maps to true.
                    if (dt.Rows[i]["Status"].ToString().ToUpper() == "FALSE")
                    {
                        SInfo.IS_CHECKED = false;
                    }
                    else
                    {
                        SInfo.IS_CHECKED = true;
                    }

                    // If HWDate does not parse, HWDate is left unset and the row is still
                    // returned.
                    try
                    {
                        SInfo.HWDate = Convert.ToDateTime(dt.Rows[i]["HWDate"].ToString()).ToString("dd-MMM-yyyy").Trim();
                    }
                    catch (Exception)
                    {

                    }

                    SInfo.SubjectName = dt.Rows[i]["SubjectName"].ToString();

                    Stu_HW.Add(SInfo);
                }
            }
            catch (Exception)
            {
                // The bare throw keeps the original stack trace, so query or fetch errors reach
                // the service caller unchanged.
                throw;
            }


            return Stu_HW.ToArray();
        }

        /// <summary>
        /// An id containing "V" anywhere selects the video table, and every "V" is stripped before
        /// the lookup. When several rows match, the last row's values win. When none match, an
        /// empty P_StuHomeWork is returned. A null id throws at Contains.
        /// </summary>
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "StudentCheckHomeworkDetails/Stu_HW_Id={Stu_HW_Id}")]
        public P_StuHomeWork StudentCheckHomeworkDetails(string Stu_HW_Id)
        {
            P_StuHomeWork P_Stu_HW = new P_StuHomeWork();

            if (Stu_HW_Id.Contains("V"))
            {
                IUD.Query = "SELECT StuRet_H_W_ID, Text, BaseImage, HWDate, Tech_Text, Tech_BaseImage, Tech_HWDate,HFleg From UploadVideoByAppSubmitByStudents Where (StuRet_H_W_ID='" + Stu_HW_Id.Replace("V", "").Replace("'", "''") + "')";

            }
            else
            {
                IUD.Query = "SELECT StuRet_H_W_ID, Text, BaseImage, HWDate, Tech_Text, Tech_BaseImage, Tech_HWDate,HFleg From HomeWorkSbmitStudentsWise Where (StuRet_H_W_ID='" + Stu_HW_Id.Replace("'", "''") + "')";
            }

            DataTable dt = IUD.FetchToDataBase();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                P_Stu_HW.Stu_HW_Id = dt.Rows[i]["StuRet_H_W_ID"].ToString().Trim();
                P_Stu_HW.Check_Text = dt.Rows[i]["Text"].ToString().Trim();
                P_Stu_HW.Tech_Text = dt.Rows[i]["Tech_Text"].ToString().Trim();
                // Each date is parsed on its own. A failure leaves only that field unset, and
                // Tech_HWDate is still attempted afterwards.
                try
                {
                    P_Stu_HW.Check_Date = Convert.ToDateTime(dt.Rows[i]["HWDate"].ToString()).ToString("dd-MMM-yyyy").Trim();
                }
                catch (Exception)
                {

                }
                finally
                {
                    try
                    {
                        P_Stu_HW.Tech_Date = Convert.ToDateTime(dt.Rows[i]["Tech_HWDate"].ToString()).ToString("dd-MMM-yyyy").Trim();
                    }
                    catch (Exception)
                    {

                    }
                }

                // The BaseImage column acts only as a flag here: when it is non-empty, the image
                // comes from the file named "<StuRet_H_W_ID>.jpg" in the student folder. If that
                // read fails, the placeholder image and its URL are returned instead.
                if (!string.IsNullOrEmpty(dt.Rows[i]["BaseImage"].ToString()))
                {
                    try
                    {
                        byte[] data = File.ReadAllBytes(@"C:\Solnora Com\eduindialogin\HomeworkCheckStudents/" + dt.Rows[i]["StuRet_H_W_ID"].ToString() + ".jpg");

                        P_Stu_HW.Check_Url = "http://login.school-portal.example/HomeworkCheckStudents/" + dt.Rows[i]["StuRet_H_W_ID"].ToString() + ".jpg";
                        P_Stu_HW.Check_BaseImage = Convert.ToBase64String(data);
                    }
                    catch (Exception)
                    {
                        // The placeholder is read inside the catch, so if that file is missing as
                        // well, the exception leaves the method.
                        string path = @"C:\Solnora Com\WellaToService\img/NoDoc.png";

                        P_Stu_HW.Check_Url = "http://login.school-portal.example/HomeworkCheckStudents/NoDoc.png";

                        byte[] data = File.ReadAllBytes(path);

                        P_Stu_HW.Check_BaseImage = Convert.ToBase64String(data);
                    }
                }
                else
                {
                    string path = @"C:\Solnora Com\WellaToService\img/NoDoc.png";

                    P_Stu_HW.Check_Url = "http://login.school-portal.example/HomeworkCheckStudents/NoDoc.png";

                    byte[] data = File.ReadAllBytes(path);

                    P_Stu_HW.Check_BaseImage = Convert.ToBase64String(data);
                }

                // A teacher image is returned only when Tech_BaseImage is non-empty and HFleg is
                // "2". This matches what StudentHomeworkChecked stores when an image is uploaded,
                // together with the file "<id>_R.jpg". Every other case returns the placeholder.
                if (!string.IsNullOrEmpty(dt.Rows[i]["Tech_BaseImage"].ToString()))
                {
                    if (dt.Rows[i]["HFleg"].ToString() == "2")
                    {
                        try
                        {
                            byte[] _data = File.ReadAllBytes(@"C:\Solnora Com\eduindialogin\HomeworkCheckStudents/" + dt.Rows[i]["StuRet_H_W_ID"].ToString() + "_R.jpg");

                            P_Stu_HW.Tech_Url = "http://login.school-portal.example/HomeworkCheckStudents/" + dt.Rows[i]["StuRet_H_W_ID"].ToString() + "_R.jpg";
                            P_Stu_HW.Tech_BaseImage = Convert.ToBase64String(_data);
                        }
                        catch (Exception)
                        {
                            string Path = @"C:\Solnora Com\WellaToService\img/NoDoc.png";

                            P_Stu_HW.Tech_Url = "http://login.school-portal.example/HomeworkCheckStudents/NoDoc.png";

                            byte[] _data = File.ReadAllBytes(Path);
                            P_Stu_HW.Tech_BaseImage = Convert.ToBase64String(_data);
                        }
                    }
                    else
                    {
                        string Path = @"C:\Solnora Com\WellaToService\img/NoDoc.png";

                        P_Stu_HW.Tech_Url = "http://login.school-portal.example/HomeworkCheckStudents/NoDoc.png";

                        byte[] _data = File.ReadAllBytes(Path);
                        P_Stu_HW.Tech_BaseImage = Convert.ToBase64String(_data);
                    }
                }
                else
                {
                    string Path = @"C:\Solnora Com\WellaToService\img/NoDoc.png";

                    P_Stu_HW.Tech_Url = "http://login.school-portal.example/HomeworkCheckStudents/NoDoc.png";

                    byte[] _data = File.ReadAllBytes(Path);
                    P_Stu_HW.Tech_BaseImage = Convert.ToBase64String(_data);
                }
            }

            return P_Stu_HW;
        }

        /// <summary>
        /// Records a teacher's check on one submission. Errors inside the try come back as Status
        /// "Faild" with the exception message instead of being thrown. A bad Content-Length header
        /// still throws, because that parse runs before the try.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "StudentHomeworkChecked")]
        public Success StudentHomeworkChecked(P_StuHomeWork PStu_HW)
        {
            var requestProperty = OperationContext.Current.IncomingMessageProperties[HttpRequestMessageProperty.Name] as HttpRequestMessageProperty;
            int headerCount = requestProperty.Headers.Count;
            int contentLength = int.Parse(requestProperty.Headers["Content-Length"] ?? "0");

            Success SUCCESS = new Success();

            try
            {
                // Flag becomes the HFleg value: 1 for a text-only check, and 2 once an image has
                // been decoded.
                int Flag = 1;
                string Table = "HomeWorkSbmitStudentsWise";
                // A null id is treated as empty and stays on the regular table. An id containing
                // "V" switches to the video table and has the V removed, for example "V57" becomes
                // "57".
                if ((PStu_HW.Stu_HW_Id ?? "").Contains("V"))
                {
                    Table = "UploadVideoByAppSubmitByStudents";
                    PStu_HW.Stu_HW_Id = PStu_HW.Stu_HW_Id.Replace("V", "");
                }
                if (!string.IsNullOrEmpty(PStu_HW.Check_BaseImage))
                {
                    // The client sends URL-safe Base64, so '-' and '_' are mapped back to '+' and
                    // '/'. Invalid Base64 throws FormatException, which the catch below turns into
                    // a "Faild" result.
                    Byte[] Image = Convert.FromBase64String(PStu_HW.Check_BaseImage.Replace('-', '+').Replace('_', '/'));
                    Flag = 2;
                    // Path.GetFileName keeps only the last path segment of the id for the file
                    // name. The file "<id>_R.jpg" is the name both readers look for. It is written
                    // before the UPDATE runs, so it exists even if no row matches.
                    System.IO.File.WriteAllBytes(@"C:\Solnora Com\eduindialogin\HomeworkCheckStudents/" + Path.GetFileName(PStu_HW.Stu_HW_Id) + "_R.jpg", Image);
                    // After saving, the column stores only the marker "True" instead of the image
                    // data; readers check only that it is non-empty.
                    PStu_HW.Check_BaseImage = "True";
                }

                // Tech_Text uses an N'' literal so Unicode text is kept. Tech_HWDate is the
                // server's current date. Without an image, Check_BaseImage is null or empty, so
                // Tech_BaseImage becomes '' and HFleg 1. Because Tech_Text is then '' rather than
                // NULL, the list endpoint reports the row as checked.
                IUD.Query = "UPDATE " + Table + " SET HFleg=" + Flag.ToString() + ", Tech_Text =N'" + (PStu_HW.Check_Text ?? "").Replace("'", "''") + "', Tech_BaseImage ='" + PStu_HW.Check_BaseImage + "', Tech_HWDate ='" + DateTime.Now.ToString("dd-MMM-yyyy") + "' WHERE (StuRet_H_W_ID = '" + (PStu_HW.Stu_HW_Id ?? "").Replace("'", "''") + "') ";

                // A positive result from IUD.Update counts as success. Zero, for example when no
                // row has that id, gives "Faild" with an empty message.
                if (IUD.Update() > 0)
                {
                    SUCCESS.Status = "Success";
                    SUCCESS.Message = "Homework Checked Successfully";
                }
                else
                {
                    SUCCESS.Status = "Faild";
                    SUCCESS.Message = "";
                }

            }
            catch (Exception ex)
            {
                SUCCESS.Status = "Faild";
                SUCCESS.Message = ex.Message;
            }

            return SUCCESS;
        }

        /// <summary>
        /// Returns the teacher's response from the regular homework table only; the id is not
        /// checked for a "V" prefix. The teacher's text and date are placed in the Check_* fields.
        /// A null id is treated as empty.
        /// </summary>
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "HOMEWORK_RESPONSE/Stu_HW_Id={Stu_HW_Id}")]
        public P_StuHomeWork HOMEWORK_RESPONSE(string Stu_HW_Id)
        {
            P_StuHomeWork P_Stu_HW = new P_StuHomeWork();

            IUD.Query = "SELECT StuRet_H_W_ID, Tech_Text, Tech_BaseImage, Tech_HWDate,HFleg From HomeWorkSbmitStudentsWise Where (StuRet_H_W_ID='" + (Stu_HW_Id ?? "").Replace("'", "''") + "')";

            DataTable dt = IUD.FetchToDataBase();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                P_Stu_HW.Stu_HW_Id = dt.Rows[i]["StuRet_H_W_ID"].ToString().Trim();
                P_Stu_HW.Check_Text = dt.Rows[i]["Tech_Text"].ToString().Trim();

                try
                {
                    // An unparseable Tech_HWDate leaves Check_Date unset.
                    P_Stu_HW.Check_Date = Convert.ToDateTime(dt.Rows[i]["Tech_HWDate"].ToString()).ToString("dd-MMM-yyyy").Trim();
                }
                catch (Exception)
                {

                }

                // Unlike the details endpoint, the "_R.jpg" read has no fallback here, so a
                // missing file throws to the caller. The real image is returned as URL-safe Base64
                // with a Check_Url. The placeholder branches return standard Base64 and set no
                // Check_Url.
                if (!string.IsNullOrEmpty(dt.Rows[i]["Tech_BaseImage"].ToString()))
                {
                    if (dt.Rows[i]["HFleg"].ToString() == "2")
                    {
                        byte[] data = File.ReadAllBytes(@"C:\Solnora Com\eduindialogin\HomeworkCheckStudents/" + dt.Rows[i]["StuRet_H_W_ID"].ToString() + "_R.jpg");
                        P_Stu_HW.Check_BaseImage = Convert.ToBase64String(data).Replace('+', '-').Replace('/', '_');
                        P_Stu_HW.Check_Url = "http://login.school-portal.example/HomeworkCheckStudents/" + dt.Rows[i]["StuRet_H_W_ID"].ToString() + "_R.jpg";
                    }
                    else
                    {
                        byte[] data = File.ReadAllBytes(@"C:\Solnora Com\WellaToService\img/NoDoc.png");
                        P_Stu_HW.Check_BaseImage = Convert.ToBase64String(data);
                    }

                }
                else
                {
                    byte[] data = File.ReadAllBytes(@"C:\Solnora Com\WellaToService\img/NoDoc.png");
                    P_Stu_HW.Check_BaseImage = Convert.ToBase64String(data);
                }


            }

            return P_Stu_HW;
        }
        #endregion

        #region Homework
        /// <summary>
        /// The id's letter picks the source: "V" reads video uploads, "L" reads live classes, and
        /// anything else reads regular homework. "V" is tested first, so an id containing both
        /// letters is treated as video. Each select aliases its columns to the same names, so the
        /// loop below reads all three sources the same way.
        /// </summary>
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "GetASSIGNMENTDATA/H_W_ID={H_W_ID}")]
        public A_SENDASSIGNMENTDATA GetASSIGNMENTDATA(string H_W_ID)
        {
            DataTable dt = new DataTable();
            A_SENDASSIGNMENTDATA sendAssignmentData = new A_SENDASSIGNMENTDATA();
            string StrSql = "";
            string IdValue = "";
            if (H_W_ID.Contains("V"))
            {
                // BaseImage is always NULL for videos. Type is the file extension without its dot,
                // in upper case, so ".mp4" becomes "MP4". The stored file name is returned as Url
                // and later appended to the video base URL.
                StrSql = "SELECT 'V' + CAST(VH_W_ID AS varchar) AS H_W_ID, SchoolId, ClassID, Section, Subject, VHWDate AS HWDate, NULL AS BaseImage, UPPER(REPLACE(FileEXT, '.', '')) AS Type, Title AS Text, FileName AS Url, Hyperlink As LinkUrl FROM  UploadVideoByApp WHERE (VH_W_ID = @H_W_ID)";
                IdValue = H_W_ID.Replace("V", "");
            }
            else if (H_W_ID.Contains("L"))
            {
                // Live classes have the fixed Type 'Live Class' and an empty Url, and the stream
                // address is returned as LinkUrl.
                StrSql = "SELECT 'L' + CAST(Live_ID AS varchar) AS H_W_ID, SchoolId, ClassID, Section, Subject, Live_Class_Date AS HWDate, NULL AS BaseImage, 'Live Class' AS Type, Title AS Text, '' AS Url, Stram_Url As LinkUrl FROM  OnlineLiveStream WHERE (Live_ID = @H_W_ID)";
                IdValue = H_W_ID.Replace("L", "");
            }
            else
            {
                // The inner join with Student produces one row per student in the class, and TOP
                // (1) reduces that to a single row. Because the join is inner, an assignment whose
                // class has no students returns no row at all.
                StrSql = "SELECT  TOP (1) HomeWork_Class_DateWise.H_W_ID, HomeWork_Class_DateWise.SchoolId, HomeWork_Class_DateWise.ClassID, HomeWork_Class_DateWise.Subject, HomeWork_Class_DateWise.Section, HomeWork_Class_DateWise.Type, HomeWork_Class_DateWise.Text, HomeWork_Class_DateWise.LinkUrl, HomeWork_Class_DateWise.BaseImage, HomeWork_Class_DateWise.HWDate, HomeWork_Class_DateWise.RectimeStam, Student.StudentId, tbl_college.ClgId FROM HomeWork_Class_DateWise INNER JOIN Student ON HomeWork_Class_DateWise.ClassID = Student.MCSID INNER JOIN tbl_college ON HomeWork_Class_DateWise.SchoolId = tbl_college.Clg_Code Where (HomeWork_Class_DateWise.H_W_ID=@H_W_ID) ORDER BY HomeWork_Class_DateWise.H_W_ID DESC";
                IdValue = H_W_ID;
            }

            // The id is passed as a parameter with its prefix letter removed, for example "L9" is
            // sent as "9".
            SqlDataAdapter da = new SqlDataAdapter(StrSql, con);
            da.SelectCommand.Parameters.AddWithValue("@H_W_ID", IdValue);
            // The connection is closed in finally so it is released even when Fill throws.
            con.Open();
            try
            {
                da.Fill(dt);
            }
            finally
            {
                con.Close();
            }

            // When no row is found, the default A_SENDASSIGNMENTDATA is returned. When there are
            // several rows, the last one wins.
            for (int i = 0; i < dt.Rows.Count; i++)
            {

                sendAssignmentData.H_W_ID = dt.Rows[i]["H_W_ID"].ToString().Trim();
                sendAssignmentData.SchoolId = dt.Rows[i]["SchoolId"].ToString().Trim();
                sendAssignmentData.ClassID = dt.Rows[i]["ClassID"].ToString().Trim();
                sendAssignmentData.Section = dt.Rows[i]["Section"].ToString().Trim();
                sendAssignmentData.Subject = dt.Rows[i]["Subject"].ToString().Trim();
                sendAssignmentData.Hyperlink = dt.Rows[i]["LinkUrl"].ToString().Trim();
                sendAssignmentData.Type = dt.Rows[i]["Type"].ToString().Trim();
                // Apostrophes are stored as "@123" and restored here.
                sendAssignmentData.Text = dt.Rows[i]["Text"].ToString().Trim().Replace("@123", "'");
                // There is no try here, so a null or unparseable HWDate makes the whole call
                // throw; a NULL column becomes "" and fails to parse.
                sendAssignmentData.HWDate = Convert.ToDateTime(dt.Rows[i]["HWDate"].ToString()).ToString("dd-MMM-yyyy");
                // Image handling depends on the source. Regular homework with a stored image reads
                // "<H_W_ID>.jpg". Video returns the upload URL. Live class returns a fixed
                // live-class image. Everything else returns the placeholder.
                if (!string.IsNullOrEmpty(dt.Rows[i]["BaseImage"].ToString()))
                {
                    if (!H_W_ID.Contains("V"))
                    {
                        try
                        {
                            // The homework image is returned as URL-safe Base64. The fallback in
                            // the catch returns the placeholder as standard Base64.
                            byte[] data = File.ReadAllBytes(@"C:\Solnora Com\eduindialogin\Homework/" + dt.Rows[i]["H_W_ID"].ToString() + ".jpg");

                            sendAssignmentData.Url = "http://login.school-portal.example/Homework/" + dt.Rows[i]["H_W_ID"].ToString() + ".jpg";
                            sendAssignmentData.BaseImage = Convert.ToBase64String(data);
                            sendAssignmentData.BaseImage = sendAssignmentData.BaseImage.Replace('+', '-').Replace('/', '_');
                        }
                        catch
                        {
                            byte[] data = File.ReadAllBytes(@"C:\Solnora Com\WellaToService\img/NoDoc.png");
                            sendAssignmentData.Url = "http://login.school-portal.example/Homework/NoDoc.png";
                            sendAssignmentData.BaseImage = Convert.ToBase64String(data);
                        }
                    }
                    else
                    {
                        sendAssignmentData.Url = "http://login.school-portal.example/UploadVideoByApp/" + dt.Rows[i]["Url"].ToString().Trim();
                    }

                }
                else if (H_W_ID.Contains("V"))
                {
                    sendAssignmentData.Url = "http://login.school-portal.example/UploadVideoByApp/" + dt.Rows[i]["Url"].ToString().Trim();
                }
                else if (H_W_ID.Contains("L"))
                {
                    byte[] data = File.ReadAllBytes(@"C:\Solnora Com\WellaToService\img/LiveClass.png");
                    sendAssignmentData.Url = "http://login.school-portal.example/Homework/LiveClass.png";
                    sendAssignmentData.BaseImage = Convert.ToBase64String(data);
                }
                else
                {
                    byte[] data = File.ReadAllBytes(@"C:\Solnora Com\WellaToService\img/NoDoc.png");
                    sendAssignmentData.Url = "http://login.school-portal.example/Homework/NoDoc.png";
                    sendAssignmentData.BaseImage = Convert.ToBase64String(data);
                }
            }

            return sendAssignmentData;
        }
        #endregion
    }
}
