/*
 * Serves five HTTP operations: four web endpoints plus a helper. A GET lists a school's staff with
 * one day's attendance, a POST records attendance for each teacher, and two GETs build a student's
 * fee summary and deposit history. Every read sets SQL text on IUD.Query and then calls
 * IUD.FetchToDataBase, so each query must be assigned immediately before its fetch, and each new
 * assignment replaces the last. Caller values are passed through EscapeSqlLiteral and wrapped in
 * quotes before being joined into the SQL. GetFeeDetails uses FeeHeads to list a student's fee
 * heads for a class.
 */
using System;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.Collections.Generic;
using System.ServiceModel.Activation;
using System.Runtime.Serialization.Json;
using System.Data.SqlClient;

namespace RestService
{
    public partial class RestServiceImpl : IRestServiceImpl
    {
        #region GetTeacherAttendance/SchoolId={SchoolId},LoginId={LoginId},LoginRole={LoginRole},DepartmentID={DepartmentID},AttendanceDate={AttendanceDate},OrderBy={OrderBy}

        /// <summary>
        /// Builds the staff list first, with every row defaulting to present and type P, then
        /// overlays that day's attendance records. A DepartmentID of "0" means no department
        /// filter. AttendanceDate must arrive as yyyyMMdd, or ParseExact throws before any query
        /// runs.
        /// </summary>
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "GetTeacherAttendance/SchoolId={SchoolId},LoginId={LoginId},LoginRole={LoginRole},DepartmentID={DepartmentID},AttendanceDate={AttendanceDate},OrderBy={OrderBy}")]
        public A_Attendance GetTeacherAttendance(string SchoolId, string LoginId, string LoginRole, string DepartmentID, string AttendanceDate, string OrderBy)
        {
            DataTable Information = new DataTable();

            // Turns a comma list into a SQL IN list: "3, 7,,9" becomes "'3','7','9'". Each piece
            // is trimmed, escaped and quoted, and empty pieces are dropped. If every piece is
            // blank, DepartmentID ends up "", and the filters below are skipped.
            if (DepartmentID != "0")
            {
                var SplitDepartmentID = DepartmentID.Split(',');
                DepartmentID = "";
                for (int i = 0; i < SplitDepartmentID.Length; i++)
                {
                    if (SplitDepartmentID[i].Trim() != "")
                    { DepartmentID = DepartmentID + (DepartmentID == "" ? "" : ",") + "'" + EscapeSqlLiteral(SplitDepartmentID[i].Trim()) + "'"; }
                }
            }

            // Normalises the date to yyyy-MM-dd. Convert.ToDateTime reads it back later, both for
            // the SQL day match and for the response header.
            AttendanceDate = DateTime.ParseExact(AttendanceDate, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");

            A_Attendance Attendance = new A_Attendance();
            // IsPresent and Type are constant columns, so each employee starts as present with
            // type 'P' until a matching attendance record overrides them.
            string qry = @"SELECT employee.MobileNo,employee.StaffID, 'True' AS IsPresent,'P' AS Type, employee.StaffName,  
                            employee.FatherName, employee.DateOfJoining, 
                            employee.Department, Department.DepartmentName, 
                            tbl_college.Clg_Name 
                            FROM employee 
                            INNER JOIN tbl_college ON employee.ClgId = tbl_college.ClgId 
                            INNER JOIN department ON employee.Department=Department.DepartmentID
                            where tbl_college.ClgId = '" + EscapeSqlLiteral(SchoolId) + "'";

            if (DepartmentID != "" && DepartmentID != "0")
            {
                // The base query already contains "where", so the department filter is appended
                // with "and".
                if (qry.Contains("where") == true)
                {
                    qry = qry + " and employee.Department in(" + DepartmentID + ")";
                }
                else
                {
                    qry = qry + "where employee.Department in(" + DepartmentID + ")";
                }
            }

            // Any OrderBy other than exactly "Name" leaves the row order to the database.
            if (OrderBy == "Name")
            {
                qry = qry + " ORDER BY employee.StaffName";
            }

            IUD.Query = qry;
            Information = IUD.FetchToDataBase();

            // The attendance lookup runs only when the school has staff rows to overlay.
            if (Information.Rows.Count > 0)
            {
                try
                {

                    // Matches the day by casting AtDate to a date and comparing it with the date
                    // formatted as dd-MMM-yyyy. The department filter is repeated so that only
                    // records for the listed staff come back.
                    IUD.Query = @"SELECT Attendance.Staffid,Attendance.Status as IsPresent, tbl_college.Clg_Code,Attendance.AtDate 
                                FROM EmpAttandance as Attendance 
                                INNER JOIN tbl_college ON Attendance.ClgId = tbl_college.ClgId 
                                INNER JOIN employee ON Attendance.Staffid = employee.StaffID 
                                WHERE tbl_college.ClgId = '" + EscapeSqlLiteral(SchoolId) + "' AND Cast(Attendance.AtDate as date)='" + Convert.ToDateTime(AttendanceDate).ToString("dd-MMM-yyyy") + "' and  ((tbl_college.ClgId = N'" + EscapeSqlLiteral(SchoolId) + "') OR (tbl_college.Clg_Code = N'" + EscapeSqlLiteral(SchoolId) + "'))"
                                + (DepartmentID != "" && DepartmentID != "0" ? " And employee.Department in(" + DepartmentID + ")" : "");

                    DataTable AttendanceRows = IUD.FetchToDataBase();


                    if (AttendanceRows.Rows.Count > 0)
                    {
                        // Each staff row is compared with every attendance record, as strings on
                        // Staffid. The break stops at the first record for that staff member, so
                        // later records for the same person are ignored. Staff with no record keep
                        // the defaults True and P.
                        for (int l = 0; l < Information.Rows.Count; l++)
                        {
                            for (int n = 0; n < AttendanceRows.Rows.Count; n++)
                            {
                                // A record whose status trims and uppercases to "P" counts as
                                // present. Its time of day is appended to the name, so a record at
                                // 09:15 turns "Name" into "Name (09:15)".
                                if (Information.Rows[l]["Staffid"].ToString() == AttendanceRows.Rows[n]["Staffid"].ToString() && (AttendanceRows.Rows[n]["IsPresent"].ToString().Trim().ToUpper() == "P"))
                                {
                                    Information.Rows[l]["StaffName"] = Information.Rows[l]["StaffName"].ToString() + " (" + Convert.ToDateTime(AttendanceRows.Rows[n]["AtDate"].ToString()).ToString("HH:mm") + ")";
                                    Information.Rows[l]["IsPresent"] = "True";
                                    Information.Rows[l]["Type"] = AttendanceRows.Rows[n]["IsPresent"].ToString().Trim().ToUpper();

                                    break;
                                }
                                else if (Information.Rows[l]["Staffid"].ToString() == AttendanceRows.Rows[n]["Staffid"].ToString() && AttendanceRows.Rows[n]["IsPresent"].ToString().Trim().ToUpper() != "P")
                                {
                                    // Any other status marks the row absent and copies the status
                                    // code. A record with status "a " gives IsPresent "False" and
                                    // Type "A".
                                    Information.Rows[l]["IsPresent"] = "False";
                                    Information.Rows[l]["Type"] = AttendanceRows.Rows[n]["IsPresent"].ToString().Trim().ToUpper();

                                    break;
                                }
                            }
                        }
                    }
                }
                catch
                { throw; }
            }
            Attendance.SchoolId = SchoolId;
            // The header department and school come from the first staff row only. When several
            // departments are requested, they describe whichever row came first.
            if (Information.Rows.Count > 0)
            {
                Attendance.DepartmentId = Information.Rows[0]["Department"].ToString().Trim();
                Attendance.DepartmentName = Information.Rows[0]["DepartmentName"].ToString().Trim();
                Attendance.SchoolName = Information.Rows[0]["Clg_Name"].ToString().Trim();

            }
            Attendance.AttendanceById = "";
            Attendance.AttendaceByName = "";

            // The date was already normalised above, so this normally succeeds. The header time is
            // always 00:00:00. The 1900 fallback applies only if conversion fails.
            try
            {
                Attendance.AttendanceDate = Convert.ToDateTime(AttendanceDate).ToString("yyyy-MM-dd HH:mm:ss");
            }
            catch (Exception)
            { Attendance.AttendanceDate = "1900-01-01 00:00:00"; }

            Attendance.AttendanceData = new List<A_AttendanceData>();
            for (int i = 0; i < Information.Rows.Count; i++)
            {
                A_AttendanceData objInfo = new A_AttendanceData();
                objInfo.DepartmentId = Information.Rows[i]["Department"].ToString().Trim();
                objInfo.DepartmentName = Information.Rows[i]["DepartmentName"].ToString().Trim();
                objInfo.TeacherId = Information.Rows[i]["StaffID"].ToString().Trim();
                objInfo.TeacherName = Information.Rows[i]["StaffName"].ToString().Trim();
                objInfo.FatherName = Information.Rows[i]["FatherName"].ToString().Trim();
                objInfo.Mobile = Information.Rows[i]["MobileNo"].ToString().Trim();
                // The stored text is compared case-insensitively with "TRUE". Anything else,
                // including the "False" set during the overlay, becomes false.
                if (Information.Rows[i]["IsPresent"].ToString().ToUpper() == "TRUE")
                {
                    objInfo.IsPresent = true;
                }
                else
                {
                    objInfo.IsPresent = false;
                }
                objInfo.Type = Information.Rows[i]["Type"].ToString().Trim();
                Attendance.AttendanceData.Add(objInfo);
            }
            return Attendance;
        }
        #endregion


        #region PostTeacherAttendance
        /// <summary>
        /// Resolves the school, normalises the date, then updates or inserts one attendance record
        /// per teacher, counting the saves that report success. The response reports success only
        /// when every item saved.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "PostTeacherAttendance")]
        public Sucessfully PostTeacherAttendance(A_Attendance Attendance)
        {
            String check = "";
            int Saved = 0;
            // Reads the incoming HTTP request properties. A missing Content-Length header defaults
            // to "0". A non-numeric value makes int.Parse throw here, outside the try block, so
            // the exception leaves the method instead of producing a "Faild" response.
            HttpRequestMessageProperty httpRequest = OperationContext.Current.IncomingMessageProperties[HttpRequestMessageProperty.Name] as HttpRequestMessageProperty;
            int headersCount = httpRequest.Headers.Count;
            int contentLength = int.Parse(httpRequest.Headers["Content-Length"] ?? "0");
            Sucessfully rs = new Sucessfully();
            try
            {
                // The incoming SchoolId is looked up as a ClgId. On a match, SchoolId is replaced
                // by Clg_Code and SchoolName by shortname, and later queries compare against
                // Clg_Code. With no match, the College.Rows[0] reads inside the loop throw, each
                // item is caught, Saved stays 0, and the result is "Faild".
                IUD.Query = "SELECT ClgId,Clg_Code,shortname From tbl_college Where ClgId='" + EscapeSqlLiteral(Attendance.SchoolId) + "'";
                DataTable College = IUD.FetchToDataBase();
                if (College.Rows.Count > 0)
                {
                    Attendance.SchoolId = College.Rows[0]["Clg_Code"].ToString();
                    Attendance.SchoolName = College.Rows[0]["shortname"].ToString();
                }
                // The date must be exactly dd/MM/yyyy HH:mm:ss. The time part is dropped. A
                // mismatch throws to the outer catch, which returns the exception message.
                Attendance.AttendanceDate = DateTime.ParseExact(Attendance.AttendanceDate, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");

                for (int u = 0; u < Attendance.AttendanceData.Count; u++)
                {
                    try
                    {
                        string Type = "";
                        Type = Attendance.AttendanceData[u].Type;
                        // A present teacher always gets the computed Type "P"; otherwise the
                        // client's Type is kept. Both the client's original Type and this computed
                        // value are passed to the insert and update calls.
                        if (Attendance.AttendanceData[u].IsPresent.ToString().ToUpper() == "TRUE")
                        {
                            Type = "P";
                        }
                        else
                        {
                            Type = Attendance.AttendanceData[u].Type;
                        }


                        // Looks for an existing record for this teacher on this day at this
                        // school. Its presence decides between update and insert.
                        IUD.Query = "SELECT Attendance.Status,tbl_college.ClgId, tbl_college.Clg_Code FROM EmpAttandance as Attendance INNER JOIN tbl_college ON Attendance.ClgId = tbl_college.ClgId where Attendance.StaffId = '" + EscapeSqlLiteral(Attendance.AttendanceData[u].TeacherId) + "' and Cast(Attendance.AtDate as date)= '" + Convert.ToDateTime(Attendance.AttendanceDate).ToString("dd-MMM-yyyy") + "' and(tbl_college.Clg_Code = N'" + EscapeSqlLiteral(Attendance.SchoolId) + "') ";

                        if (IUD.FetchToDataBase().Rows.Count > 0)
                        {
                            // The second argument is today's server date as yyyy-MM-dd, separate
                            // from the attendance date. The literal "SCHOOL" and the college's
                            // ClgId and Clg_Code are passed alongside the teacher fields.
                            check = IUD.teacher_attandance_Update(Attendance.AttendanceData[u].DepartmentId, DateTime.Now.Date.ToString("yyyy-MM-dd"), Attendance.AttendanceDate, Attendance.AttendanceData[u].TeacherId, College.Rows[0]["ClgId"].ToString(), Attendance.SchoolId, "SCHOOL", Attendance.AttendanceData[u].Type, Type);
                        }
                        else
                        {

                            check = IUD.teacher_attandance_Insert(Attendance.AttendanceData[u].DepartmentId, DateTime.Now.Date.ToString("yyyy-MM-dd"), Attendance.AttendanceDate, Attendance.AttendanceData[u].TeacherId, College.Rows[0]["ClgId"].ToString(), Attendance.SchoolId, "SCHOOL", Attendance.AttendanceData[u].Type, Type);
                        }
                        // Only a returned "1" counts as saved. Exceptions are swallowed per item,
                        // so one bad item does not stop the others, but it does prevent full
                        // success.
                        Saved += check == "1" ? 1 : 0;

                    }
                    catch (Exception)
                    { }
                }
                // The Saved > 0 test makes an empty AttendanceData list report failure. With 10
                // items and 9 saves, the response is "Attendance Not Saved!" even though 9 records
                // were written.
                if (Saved > 0 && Saved == Attendance.AttendanceData.Count)
                {
                    rs.Status = "Sucess";
                    rs.Message = "Update Sucessfully!";
                    rs.Id = "";
                }
                else
                {
                    rs.Status = "Faild";
                    rs.Message = "Attendance Not Saved!";
                    rs.Id = "";
                }
            }
            catch (Exception ex)
            {
                rs.Status = "Faild";
                rs.Message = ex.Message;
                rs.Id = "";
            }
            return rs;
        }
        #endregion

        #region GetFeeDetails/StudentId={StudentId}

        /// <summary>
        /// Fills the header from the first row of a join of fee master, fee details, student and
        /// class tables. The per-head list comes from FeeHeads, and deposits come from a separate
        /// query. An unknown student, or one without fee rows, returns an object whose fields were
        /// never set.
        /// </summary>
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "GetFeeDetails/StudentId={StudentId}")]
        public A_StudentFeeMaster GetFeeDetails(string StudentId)
        {
            DataTable Information = new DataTable();
            A_StudentFeeMaster FeeMaster = new A_StudentFeeMaster();

            string qry = @"SELECT Student.ClgId,Student.Student_name, Student.Roll_No, Student.Fathers_Name, FEE_STUDENT_MASTER.FEE_TOTAL, FEE_STUDENT_MASTER.MCSID, FEE_DETAILS_STUDENTS.Fee, FEE_DETAILS_STUDENTS.FTime, 
                         FEE_DETAILS_STUDENTS.FTotal, FEE_DETAILS_STUDENTS.FREC_AMT, FEE_DETAILS_STUDENTS.F_ADJ, FEE_DETAILS_STUDENTS.FBAL_AMT, 
                         Class_Wise_Fee_Structure.FeeCode, Class_Wise_Fee_Structure.FeeType, FEE_DETAILS_STUDENTS.StudentId, 
                         MasterClass.Class_Name + '-' + MasterStream.Stre_Name AS ClassName
                         FROM FEE_STUDENT_MASTER INNER JOIN
                         FEE_DETAILS_STUDENTS ON FEE_STUDENT_MASTER.SWFID = FEE_DETAILS_STUDENTS.SWFID INNER JOIN
                         Student ON FEE_STUDENT_MASTER.StudentId = Student.StudentId INNER JOIN
                         Class_Wise_Fee_Structure ON FEE_DETAILS_STUDENTS.FeeStrAutoId = Class_Wise_Fee_Structure.FeeStrAutoId INNER JOIN
                         Master_Class_Stream ON FEE_STUDENT_MASTER.MCSID = Master_Class_Stream.Class_Stre_Code INNER JOIN
                         MasterClass ON Master_Class_Stream.Class_Code = MasterClass.Class_Code INNER JOIN
                         MasterStream ON Master_Class_Stream.Stre_Code = MasterStream.Stre_Code
                         WHERE (Student.StudentId = '" + EscapeSqlLiteral(StudentId) + "')";
            IUD.Query = qry;
            Information = IUD.FetchToDataBase();

            if (Information.Rows.Count > 0)
            {
                FeeMaster.StudentId = Information.Rows[0]["StudentId"].ToString().Trim();
                FeeMaster.StudentName = Information.Rows[0]["Student_name"].ToString().Trim();
                FeeMaster.FatherName = Information.Rows[0]["Fathers_Name"].ToString().Trim();
                FeeMaster.ClassId = Information.Rows[0]["MCSID"].ToString().Trim();
                FeeMaster.ClassName = Information.Rows[0]["ClassName"].ToString().Trim();
                FeeMaster.RollNo = Information.Rows[0]["Roll_No"].ToString().Trim();
                // DepAmt and DisAmt are always "0" here. FEE_TOTAL may still be reset below.
                FeeMaster.FEE_TOTAL = Information.Rows[0]["FEE_TOTAL"].ToString().Trim();
                FeeMaster.DepAmt = "0";
                FeeMaster.DisAmt = "0";
                FeeMaster.FeeDetails = new List<A_FeeDetails>();
                FeeMaster.FeeDepositHistory = new List<A_FeeDepositHistory>();
                // Uses the StudentId and MCSID read from the first row, so fee heads are limited
                // to the student's class in that row.
                DataTable Installment = FeeHeads(FeeMaster.StudentId, FeeMaster.ClassId);


                // The ClgId from the first query is inserted without quotes, as a number. Fee
                // heads are listed only when that college has FeeShowMobile = 1; otherwise
                // FeeDetails stays empty and FEE_TOTAL becomes "0".
                string qry1 = @"SELECT  Clg_Code, FeeShowMobile, ClgId FROM tbl_college WHERE (FeeShowMobile = 1) AND (ClgId = " + Information.Rows[0]["ClgId"].ToString().Trim() + ")";
                IUD.Query = qry1;

                DataTable Show = IUD.FetchToDataBase();

                if (Show.Rows.Count > 0)
                {
                    for (int i = 0; i < Installment.Rows.Count; i++)
                    {
                        A_FeeDetails FeeDetails = new A_FeeDetails();

                        FeeDetails.FeeCode = Installment.Rows[i]["FeeCode"].ToString().Trim();
                        FeeDetails.FeeType = Installment.Rows[i]["FeeType"].ToString().Trim();
                        FeeDetails.Fee = Convert.ToDouble(Installment.Rows[i]["Fee"]).ToString().Trim();
                        FeeDetails.FeeTime = Installment.Rows[i]["FTime"].ToString().Trim();
                        FeeDetails.FeeTotal = Convert.ToDouble(Installment.Rows[i]["Fee"]).ToString().Trim();
                        FeeDetails.Recived = Convert.ToDouble(Installment.Rows[i]["REC"]).ToString().Trim();
                        FeeDetails.Adjest = Convert.ToDouble(Installment.Rows[i]["ADJ"]).ToString().Trim();
                        FeeDetails.Balance = Convert.ToDouble(Installment.Rows[i]["BAL"]).ToString().Trim();

                        FeeMaster.FeeDetails.Add(FeeDetails);

                    }
                }
                else
                {
                    FeeMaster.FEE_TOTAL = "0";
                }


                // Deposit history is filtered by student and college and listed by receipt number,
                // highest first.
                IUD.Query = @"select ReciptNo, PayAmount, Adjment, date, PaymentType from FEE_DepositMaster(NOLOCK) 
                            where studentid = '" + EscapeSqlLiteral(StudentId) + "' and ClgId = " + Information.Rows[0]["ClgId"].ToString().Trim() + " ORDER by ReciptNo DESC";
                DataTable dtfd = IUD.FetchToDataBase();

                if (dtfd.Rows.Count > 0)
                {
                    for (int i = 0; i < dtfd.Rows.Count; i++)
                    {
                        A_FeeDepositHistory fd = new A_FeeDepositHistory();
                        fd.ReciptNo = dtfd.Rows[i]["ReciptNo"].ToString().Trim();
                        // A null deposit date makes Convert.ToDateTime throw. Valid dates are sent
                        // as dd-MM-yyyy.
                        fd.date = Convert.ToDateTime(dtfd.Rows[i]["date"]).ToString("dd-MM-yyyy");
                        fd.PayAmount = dtfd.Rows[i]["PayAmount"].ToString().Trim();
                        fd.PaymentType = dtfd.Rows[i]["PaymentType"].ToString().Trim();
                        fd.Adjment = dtfd.Rows[i]["Adjment"].ToString().Trim();
                        FeeMaster.FeeDepositHistory.Add(fd);
                    }
                }


            }
            return FeeMaster;
        }
        #endregion

        #region GetFeeDetailsPTA/StudentId={StudentId}

        /// <summary>
        /// Returns the same response shape as GetFeeDetails, but FEE_TOTAL is the sum of the
        /// student's PTA deposits, and no fee heads are listed. The inner join to
        /// MOBILE_APP_CLASS_SECTION_PERMISSION means a student whose class and section have no
        /// permission row gets an object whose fields were never set.
        /// </summary>
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "GetFeeDetailsPTA/StudentId={StudentId}")]
        public A_StudentFeeMaster GetFeeDetailsPTA(string StudentId)
        {
            DataTable Information = new DataTable();
            A_StudentFeeMaster FeeMaster = new A_StudentFeeMaster();

            // The left join to StudentPTAFeeDeposit, with ISNULL inside SUM, makes a student with
            // no deposits yield 0 rather than NULL.
            string qry = @"SELECT ISNULL(StudentGroupMaster.GroupCode,'0') GroupCode,Student.StudentId,Student.ScholarNo, Student.Student_name, Student.Fathers_Name, Student.Contact_No, Student.Roll_No, 
                          SUM(ISNULL(StudentPTAFeeDeposit.PTA_Fee,0)) AS FEE_TOTAL, 0 AS BalFee,
                          cast(Student.Photo as Varbinary(MAX)) as StudentImage,MyVillage.VillName as Village,
                          Student.MCSID,
                          MasterClass.Class_Name + '-' + MasterStream.Stre_Name as ClassName,Section.SectionName as SectionName
                          FROM   Student 
                          LEFT OUTER JOIN StudentGroupMaster ON Student.StudentId=StudentGroupMaster.stuid AND Student.MCSID=StudentGroupMaster.MCSID
                          INNER JOIN tbl_college ON Student.ClgId = tbl_college.ClgId 
                          LEFT OUTER JOIN MyVillage ON Student.VillAutoID= MyVillage.VillAutoID
                          INNER JOIN Master_Class_Stream(NOLOCK) ON Student.MCSID = Master_Class_Stream.Class_Stre_Code 
                          INNER JOIN MasterClass(NOLOCK) ON Master_Class_Stream.Class_Code = MasterClass.Class_Code 
                          INNER JOIN Section(NOLOCK) ON Student.Section=Section.SectionID
                          INNER JOIN MasterStream(NOLOCK) ON Master_Class_Stream.Stre_Code = MasterStream.Stre_Code
                          INNER JOIN dbo.MOBILE_APP_CLASS_SECTION_PERMISSION(NOLOCK) as P ON Student.MCSID = P.MCSID AND Student.ClgId=P.ClgId AND Student.Section=P.SectionID
                          LEFT OUTER JOIN StudentPTAFeeDeposit(NOLOCK) ON Student.ClgId = StudentPTAFeeDeposit.ClgId AND StudentPTAFeeDeposit.StudentId=Student.StudentId                          
                          WHERE (Student.StudentId = '" + EscapeSqlLiteral(StudentId) + "')";
            // Because FEE_TOTAL is an aggregate, every other selected expression must be grouped,
            // including the photo cast and the concatenated class name. Only row 0 of the result
            // is used.
            qry = qry + " GROUP BY StudentGroupMaster.GroupCode,Student.MCSID,Student.StudentId,Student.ScholarNo, Student.Student_name, Student.Fathers_Name, Student.Contact_No, Student.Roll_No,MyVillage.VillName,(MasterClass.Class_Name + '-' + MasterStream.Stre_Name),Section.SectionName,cast(Student.Photo as Varbinary(MAX)) ORDER BY Student.Student_name";

            IUD.Query = qry;
            Information = IUD.FetchToDataBase();

            if (Information.Rows.Count > 0)
            {
                FeeMaster.StudentId = Information.Rows[0]["StudentId"].ToString().Trim();
                FeeMaster.StudentName = Information.Rows[0]["Student_name"].ToString().Trim();
                FeeMaster.FatherName = Information.Rows[0]["Fathers_Name"].ToString().Trim();
                FeeMaster.ClassId = Information.Rows[0]["MCSID"].ToString().Trim();
                FeeMaster.ClassName = Information.Rows[0]["ClassName"].ToString().Trim();
                FeeMaster.RollNo = Information.Rows[0]["Roll_No"].ToString().Trim();
                FeeMaster.FEE_TOTAL = Information.Rows[0]["FEE_TOTAL"].ToString().Trim();
                FeeMaster.DepAmt = "0";
                FeeMaster.DisAmt = "0";
                FeeMaster.FeeDetails = new List<A_FeeDetails>();
                FeeMaster.FeeDepositHistory = new List<A_FeeDepositHistory>();


                // PTA deposits are filtered by student only, with no ClgId condition, and listed
                // newest id first.
                IUD.Query = @"select id,RecieptNo,clgId,StudentId,PTA_Fee,deposit_remark,deposit_type,deposit_date,deposit_by,deposit_by_roll
                              from StudentPTAFeeDeposit(NOLOCK) 
                              where studentid = '" + EscapeSqlLiteral(StudentId) + "' ORDER by id DESC";
                DataTable dtfd = IUD.FetchToDataBase();

                if (dtfd.Rows.Count > 0)
                {
                    for (int i = 0; i < dtfd.Rows.Count; i++)
                    {
                        A_FeeDepositHistory fd = new A_FeeDepositHistory();
                        fd.ReciptNo = dtfd.Rows[i]["RecieptNo"].ToString().Trim();
                        fd.date = Convert.ToDateTime(dtfd.Rows[i]["deposit_date"]).ToString("dd-MM-yyyy");
                        fd.PayAmount = dtfd.Rows[i]["PTA_Fee"].ToString().Trim();
                        fd.PaymentType = dtfd.Rows[i]["deposit_type"].ToString().Trim();
                        // PTA deposits carry no adjustment column, so Adjment is always "0".
                        fd.Adjment = "0";
                        FeeMaster.FeeDepositHistory.Add(fd);
                    }
                }


            }
            return FeeMaster;
        }
        #endregion

        #region FeeHeads: the student's fee heads, one row each, for GetFeeDetails and CalculateAmount
        /// <summary>
        /// Returns one row per FEE_DETAILS_STUDENTS entry for the student and class, ordered by
        /// FDID. Received, adjusted and balance amounts are renamed REC, ADJ and BAL, the names
        /// GetFeeDetails reads. Status, BTotal, DepAdj and DepFee are constant columns.
        /// </summary>
        protected DataTable FeeHeads(string StudentId, string ClassId)
        {
            IUD.Query = @"SELECT '1' AS Status, Class_Wise_Fee_Structure.FeeCode, Class_Wise_Fee_Structure.FeeType, FEE_DETAILS_STUDENTS.Fee, FEE_DETAILS_STUDENTS.FTime,
                         FEE_DETAILS_STUDENTS.FREC_AMT AS REC, FEE_DETAILS_STUDENTS.F_ADJ AS ADJ, FEE_DETAILS_STUDENTS.FBAL_AMT AS BAL, '0' AS BTotal, '0' AS DepAdj, '0' AS DepFee,
                         FEE_DETAILS_STUDENTS.FDID, FEE_DETAILS_STUDENTS.SWFID, FEE_STUDENT_MASTER.StudentId, Student.ScholarNo
                         FROM FEE_STUDENT_MASTER INNER JOIN
                         FEE_DETAILS_STUDENTS ON FEE_STUDENT_MASTER.SWFID = FEE_DETAILS_STUDENTS.SWFID INNER JOIN
                         Student ON FEE_STUDENT_MASTER.StudentId = Student.StudentId INNER JOIN
                         Class_Wise_Fee_Structure ON FEE_DETAILS_STUDENTS.FeeStrAutoId = Class_Wise_Fee_Structure.FeeStrAutoId
                         WHERE (FEE_STUDENT_MASTER.StudentId = '" + EscapeSqlLiteral(StudentId) + "') AND (FEE_STUDENT_MASTER.MCSID = '" + EscapeSqlLiteral(ClassId) + @"')
                         ORDER BY FEE_DETAILS_STUDENTS.FDID";
            // Runs the query just assigned to IUD.Query. Callers that set their own query
            // afterwards replace it.
            return IUD.FetchToDataBase();
        }
        #endregion
    }
}
