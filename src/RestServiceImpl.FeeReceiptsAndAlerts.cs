/*
 * Serves WCF REST endpoints backed by SQL Server for a school's fee and messaging data: fee
 * receipts for one student or a student group, saving a login's FcmKey, listing and toggling
 * alerts, villages per school, and a filtered student fee search. Most endpoints build a SQL
 * string, pass each caller value through EscapeSqlLiteral before placing it between quotes, assign
 * it to the shared IUD.Query, and then call IUD.FetchToDataBase or IUD.Update. Because one Query
 * property serves every call, each statement must be assigned immediately before the call that
 * runs it. Alerts instead reads through the con connection with a SqlDataAdapter. Result rows are
 * copied column by column into response objects, with text trimmed and dates formatted as
 * dd-MMM-yyyy.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.Collections.Generic;


namespace RestService
{
    public partial class RestServiceImpl : IRestServiceImpl
    {
        #region School Vendor Service
        
        #region GetFeeDepositDetailsForReceipt
        /// <summary>
        /// Returns the receipt for the student's newest deposit: header fields from one
        /// FEE_DepositMaster row, plus that receipt's per-fee-type lines. When nothing matches, an
        /// object with default field values is returned. This also happens when the student lacks
        /// any of the inner-joined fee master, class, stream, section, college or deposit rows.
        /// </summary>
        [WebInvoke(Method = "GET",
        ResponseFormat = WebMessageFormat.Json,
        BodyStyle = WebMessageBodyStyle.Bare,
        UriTemplate = "GetFeeDepositDetailsForReceipt/StudentId={StudentId}")]
        public A_StudentFeeDepositDetail GetFeeDepositDetailsForReceipt(string StudentId)
        {
            // Created before the query so a no-match call still returns an object rather than
            // null.
            A_StudentFeeDepositDetail studentfee = new A_StudentFeeDepositDetail();

            #region Getting Student Receipt Details
            // TOP 1 with ORDER BY AutoID desc keeps the deposit with the highest AutoID. A student
            // whose deposits have AutoIDs 5, 9 and 12 gets the receipt from row 12. The student id
            // and the escaped value are compared as a quoted literal.
            string Qry = "SELECT TOP 1 " +
                        "tbl_college.clg_name as SchoolName," +
                        "tbl_college.clg_address as SchoolAddress," +
                        "tbl_college.clg_mobile as SchoolMobileNo," +
                        "tbl_college.clg_email as SchoolEmail," +
                        "FEE_STUDENT_MASTER.StudentId as StudentId," +
                        "Student.Student_name as StudentName," +
                        "Student.Fathers_Name as FatherName," +
                        "Student.Roll_No as RollNo," +
                        "MasterClass.Class_Name + '-' + MasterStream.Stre_Name as ClassName," +
                        "Section.SectionName as SectionName," +
                        "FEE_STUDENT_MASTER.FEE_TOTAL as TotalFee," +
                        "FEE_DepositMaster.ReciptNo as ReceiptNo," +
                        "FEE_DepositMaster.Date as ReceiptDate," +
                        "FEE_DepositMaster.Date as ReceiptDate," +
                        "FEE_DepositMaster.AmtInWord as AmountInWords," +
                        "FEE_DepositMaster.FeeAmount as FeeAmount," +
                        "FEE_DepositMaster.PayAmount as DepositAmount," +
                        "FEE_DepositMaster.Adjment as DiscountAmount," +
                        "FEE_DepositMaster.BalAmount as BalanceAmount," +
                        "FEE_DepositMaster.PaymentType as PaymentType," +
                        "FEE_DepositMaster.Remark as Remark" +
                        " FROM FEE_STUDENT_MASTER " +
                        "INNER JOIN Student ON FEE_STUDENT_MASTER.StudentId = Student.StudentId " +
                        "INNER JOIN Master_Class_Stream ON FEE_STUDENT_MASTER.MCSID = Master_Class_Stream.Class_Stre_Code " +
                        "INNER JOIN MasterClass ON Master_Class_Stream.Class_Code = MasterClass.Class_Code " +
                        "INNER JOIN Section ON Student.Section=Section.SectionID " +
                        "INNER JOIN MasterStream ON Master_Class_Stream.Stre_Code = MasterStream.Stre_Code " +
                        "INNER JOIN tbl_college(NOLOCK) ON Student.ClgId=tbl_college.ClgId " +
                        "INNER JOIN FEE_DepositMaster(NOLOCK) ON Student.StudentId=FEE_DepositMaster.StudentId " +
                        "WHERE (Student.StudentId = '" + EscapeSqlLiteral(StudentId) + "') ORDER BY FEE_DepositMaster.AutoID desc";
            // FetchToDataBase runs whatever Query holds at the moment of the call, so this
            // assignment has to come first.
            IUD.Query = Qry;
            DataTable StudentData = IUD.FetchToDataBase();
            if (StudentData.Rows.Count > 0)
            {
                studentfee.SchoolName = StudentData.Rows[0]["SchoolName"].ToString().Trim();
                studentfee.SchoolAddress = StudentData.Rows[0]["SchoolAddress"].ToString().Trim();
                studentfee.SchoolMobileNo = StudentData.Rows[0]["SchoolMobileNo"].ToString().Trim();
                studentfee.SchoolEmail = StudentData.Rows[0]["SchoolEmail"].ToString().Trim();
                studentfee.ReceiptNo = StudentData.Rows[0]["ReceiptNo"].ToString().Trim();
                // The date is read from the raw column, so a null Date would make
                // Convert.ToDateTime throw. Otherwise it prints as two-digit day, abbreviated
                // month name and four-digit year.
                studentfee.ReceiptDate = Convert.ToDateTime(StudentData.Rows[0]["ReceiptDate"]).ToString("dd-MMM-yyyy");
                studentfee.StudentId = StudentData.Rows[0]["StudentId"].ToString().Trim();
                studentfee.StudentName = StudentData.Rows[0]["StudentName"].ToString().Trim();
                studentfee.FatherName = StudentData.Rows[0]["FatherName"].ToString().Trim();
                studentfee.RollNo = StudentData.Rows[0]["RollNo"].ToString().Trim();
                studentfee.ClassName = StudentData.Rows[0]["ClassName"].ToString().Trim();
                studentfee.SectionName = StudentData.Rows[0]["SectionName"].ToString().Trim();
                studentfee.AmountInWords = StudentData.Rows[0]["AmountInWords"].ToString().Trim();
                studentfee.TotalFee = StudentData.Rows[0]["TotalFee"].ToString().Trim();
                studentfee.FeeAmount = StudentData.Rows[0]["FeeAmount"].ToString().Trim();
                studentfee.DepositAmount = StudentData.Rows[0]["DepositAmount"].ToString().Trim();
                studentfee.DiscountAmount = StudentData.Rows[0]["DiscountAmount"].ToString().Trim();
                studentfee.BalanceAmount = StudentData.Rows[0]["BalanceAmount"].ToString().Trim();
                studentfee.PaymentType = StudentData.Rows[0]["PaymentType"].ToString().Trim();
                studentfee.Remark = StudentData.Rows[0]["Remark"].ToString().Trim();
                // The list is created only on this branch, so in the no-match response
                // feeSlipDetails stays at its default.
                studentfee.feeSlipDetails = new List<A_FeeDepositDetail>();
                #region Getting Fee Receipt Details
                // Detail lines are tied to the master by both ReciptNo and SWFID and filtered by
                // the receipt number just read. Only the lines of that one receipt are returned,
                // not the student's whole history.
                IUD.Query = "select Fee_DepositDetails.FeeType as FeeType,Fee_DepositDetails.RecivedAmt as RecAmount," +
                                "Fee_DepositDetails.AdjAmt as AdjAmount,Fee_DepositDetails.BalAmt as BalAmount " +
                                "from Fee_DepositDetails INNER JOIN FEE_DepositMaster ON " +
                                "Fee_DepositDetails.ReciptNo = FEE_DepositMaster.ReciptNo and " +
                                "Fee_DepositDetails.SWFID = FEE_DepositMaster.SWFID " +
                                "where FEE_DepositMaster.StudentId = '" + EscapeSqlLiteral(StudentId) + "' AND FEE_DepositMaster.ReciptNo = '" + EscapeSqlLiteral(studentfee.ReceiptNo) + "'";
                DataTable DT_FeeDetails = IUD.FetchToDataBase();
                for (int i = 0; i < DT_FeeDetails.Rows.Count; i++)
                {
                    A_FeeDepositDetail feemaster = new A_FeeDepositDetail();
                    // Sno numbers lines from 1 in the order the rows arrive. The query has no
                    // ORDER BY, so that order is whatever the database returns.
                    feemaster.Sno = (i + 1).ToString();
                    feemaster.FeeType = DT_FeeDetails.Rows[i]["FeeType"].ToString().Trim();
                    feemaster.RecAmount = DT_FeeDetails.Rows[i]["RecAmount"].ToString().Trim();
                    feemaster.AdjAmount = DT_FeeDetails.Rows[i]["AdjAmount"].ToString().Trim();
                    feemaster.BalAmount = DT_FeeDetails.Rows[i]["BalAmount"].ToString().Trim();
                    studentfee.feeSlipDetails.Add(feemaster);
                }
                #endregion

            }
            #endregion
            return studentfee;

        }
        #endregion

        #region GetFeeDepositDetailsForReceiptGroup
        /// <summary>
        /// Returns one entry per student in the school's group, each built from that student's
        /// deposit row with the highest receipt number. Today's deposit supplies the full fields
        /// when one exists. Otherwise only the receipt number and balance come from an earlier
        /// deposit. A student with no deposits at all gets the fee total as the balance.
        /// feeSlipDetails is always an empty list here.
        /// </summary>
        [WebInvoke(Method = "GET",
        ResponseFormat = WebMessageFormat.Json,
        BodyStyle = WebMessageBodyStyle.Bare,
        UriTemplate = "GetFeeDepositDetailsForReceiptGroup/SchoolId={SchoolId},GroupCode={GroupCode}")]
        public A_StudentFeeDepositDetail[] GetFeeDepositDetailsForReceiptGroup(string SchoolId, string GroupCode)
        {
            List<A_StudentFeeDepositDetail> studentfeelist = new List<A_StudentFeeDepositDetail>();

            #region Getting Student Receipt Details
            // Two left joins split a student's deposits by the server's current date, formatted
            // yyyy-MM-dd. Today's rows come through FEE_DepositMaster and all other days through
            // FEE_DepositMaster_REST. ROW_NUMBER per student, ordered by today's receipt number or
            // else the other one descending, lets X.SNO=1 keep one row. Example: no deposit today
            // and older receipts 7 and 9 give rows for 9 and 7; row 9 wins and its BalAmount is
            // reported. Membership requires a STUDENTGROUPMASTER row with the same GROUPCODE and
            // COLID equal to the school.
            string Qry = "SELECT X.* FROM\r\n"+
                         "(\r\n"+
                         "SELECT \r\n" +
                         "ROW_NUMBER() OVER(partition by Student.StudentId ORDER BY ISNULL(FEE_DepositMaster.ReciptNo,FEE_DepositMaster_Rest.ReciptNo) DESC) as SNO,\r\n"+
                         "tbl_college.clg_name as SchoolName,\r\n" +
                         "tbl_college.clg_address as SchoolAddress,\r\n" +
                         "tbl_college.clg_mobile as SchoolMobileNo,\r\n" +
                         "tbl_college.clg_email as SchoolEmail,\r\n" +
                         "FEE_STUDENT_MASTER.StudentId as StudentId,\r\n" +
                         "Student.Student_name as StudentName,\r\n" +
                         "Student.Fathers_Name as FatherName,\r\n" +
                         "Student.Roll_No as RollNo,\r\n" +
                         "MasterClass.Class_Name + '-' + MasterStream.Stre_Name as ClassName,\r\n" +
                         "Section.SectionName as SectionName,\r\n" +
                         "FEE_STUDENT_MASTER.FEE_TOTAL as TotalFee,\r\n" +
                         "ISNULL(FEE_DepositMaster.ReciptNo,FEE_DepositMaster_Rest.ReciptNo) as ReceiptNo,\r\n" +
                         "ISNULL(FEE_DepositMaster.Date,'1900-01-01') as ReceiptDate,\r\n" +
                         "FEE_DepositMaster.AmtInWord as AmountInWords,\r\n" +
                         "ISNULL(FEE_DepositMaster.FeeAmount,0) as FeeAmount,\r\n" +
                         "ISNULL(FEE_DepositMaster.PayAmount,0) as DepositAmount,\r\n" +
                         "ISNULL(FEE_DepositMaster.Adjment,0) as DiscountAmount,\r\n" +
                         "(CASE WHEN FEE_DepositMaster.BalAmount IS NULL THEN (CASE WHEN FEE_DepositMaster_REST.BalAmount IS NULL THEN FEE_STUDENT_MASTER.FEE_TOTAL ELSE FEE_DepositMaster_REST.BalAmount END) ELSE FEE_DepositMaster.BalAmount END) as BalanceAmount,\r\n" +
                         "FEE_DepositMaster.PaymentType as PaymentType,\r\n" +
                         "FEE_DepositMaster.Remark as Remark\r\n" +
                         "FROM FEE_STUDENT_MASTER(NOLOCK)\r\n" +
                         "INNER JOIN Student(NOLOCK) ON FEE_STUDENT_MASTER.StudentId = Student.StudentId \t\t\t\t\t\t \r\n" +
                         "INNER JOIN Master_Class_Stream(NOLOCK) ON FEE_STUDENT_MASTER.MCSID = Master_Class_Stream.Class_Stre_Code \r\n" +
                         "INNER JOIN MasterClass(NOLOCK) ON Master_Class_Stream.Class_Code = MasterClass.Class_Code \r\n" +
                         "INNER JOIN Section(NOLOCK) ON Student.Section=Section.SectionID\r\n" +
                         "INNER JOIN MasterStream(NOLOCK) ON Master_Class_Stream.Stre_Code = MasterStream.Stre_Code\r\n" +
                         "INNER JOIN tbl_college(NOLOCK) ON Student.ClgId=tbl_college.ClgId\r\n" +
                         "LEFT OUTER JOIN FEE_DepositMaster(NOLOCK) ON Student.StudentId=FEE_DepositMaster.StudentId AND FEE_DepositMaster.Date='"+DateTime.Now.ToString("yyyy-MM-dd") +"' LEFT OUTER JOIN FEE_DepositMaster(NOLOCK) AS FEE_DepositMaster_REST ON Student.StudentId=FEE_DepositMaster_REST.StudentId AND FEE_DepositMaster_REST.Date!='" + DateTime.Now.ToString("yyyy-MM-dd") + "' WHERE Student.ClgId='"+EscapeSqlLiteral(SchoolId)+"' AND (Student.StudentId in (SELECT STUID FROM STUDENTGROUPMASTER(NOLOCK) WHERE GROUPCODE='"+EscapeSqlLiteral(GroupCode)+"' AND COLID='"+EscapeSqlLiteral(SchoolId)+"' ))) X WHERE X.SNO=1 ORDER BY X.RECEIPTDATE DESC";
            // The outer ORDER BY on ReceiptDate lists students who paid today first. Students
            // whose date came from the ISNULL default sort last.
            IUD.Query = Qry;
            DataTable ReceiptData = IUD.FetchToDataBase();
            for (int j = 0; j < ReceiptData.Rows.Count; j++)
            {
                A_StudentFeeDepositDetail studentfee = new A_StudentFeeDepositDetail();
                studentfee.SchoolName = ReceiptData.Rows[j]["SchoolName"].ToString().Trim();
                studentfee.SchoolAddress = ReceiptData.Rows[j]["SchoolAddress"].ToString().Trim();
                studentfee.SchoolMobileNo = ReceiptData.Rows[j]["SchoolMobileNo"].ToString().Trim();
                studentfee.SchoolEmail = ReceiptData.Rows[j]["SchoolEmail"].ToString().Trim();
                studentfee.ReceiptNo = ReceiptData.Rows[j]["ReceiptNo"].ToString().Trim();
                // ReceiptDate comes only from today's deposit or the ISNULL default, so it is
                // never null here. A student whose last payment was on an earlier day still shows
                // the default date.
                studentfee.ReceiptDate = Convert.ToDateTime(ReceiptData.Rows[j]["ReceiptDate"]).ToString("dd-MMM-yyyy");
                studentfee.StudentId = ReceiptData.Rows[j]["StudentId"].ToString().Trim();
                studentfee.StudentName = ReceiptData.Rows[j]["StudentName"].ToString().Trim();
                studentfee.FatherName = ReceiptData.Rows[j]["FatherName"].ToString().Trim();
                studentfee.RollNo = ReceiptData.Rows[j]["RollNo"].ToString().Trim();
                studentfee.ClassName = ReceiptData.Rows[j]["ClassName"].ToString().Trim();
                studentfee.SectionName = ReceiptData.Rows[j]["SectionName"].ToString().Trim();
                // AmountInWords, PaymentType and Remark come only from today's deposit. Without
                // one they are DBNull, which ToString turns into an empty string.
                studentfee.AmountInWords = ReceiptData.Rows[j]["AmountInWords"].ToString().Trim();
                studentfee.TotalFee = ReceiptData.Rows[j]["TotalFee"].ToString().Trim();
                studentfee.FeeAmount = ReceiptData.Rows[j]["FeeAmount"].ToString().Trim();
                studentfee.DepositAmount = ReceiptData.Rows[j]["DepositAmount"].ToString().Trim();
                studentfee.DiscountAmount = ReceiptData.Rows[j]["DiscountAmount"].ToString().Trim();
                // The CASE chain checks today's balance first, then the other-day deposit's
                // balance, then FEE_TOTAL. A student with no deposits and a fee total of 5000
                // reports a balance of 5000.
                studentfee.BalanceAmount = ReceiptData.Rows[j]["BalanceAmount"].ToString().Trim();
                studentfee.PaymentType = ReceiptData.Rows[j]["PaymentType"].ToString().Trim();
                studentfee.Remark = ReceiptData.Rows[j]["Remark"].ToString().Trim();
                studentfee.feeSlipDetails = new List<A_FeeDepositDetail>();
                studentfeelist.Add(studentfee);

            }
            #endregion
            return studentfeelist.ToArray();

        }
        #endregion

        #region GCM Key
        /// <summary>
        /// Stores Fcm_Key on the tblLogin row or rows with the given UserName, after checking that
        /// at least one exists. The reply is Success only when Update returns 1. An unknown user
        /// gets only Message set. Any exception inside the try is caught and its message returned
        /// with Status Faild.
        /// </summary>
        [WebInvoke(Method = "POST",
        BodyStyle = WebMessageBodyStyle.Bare,
        ResponseFormat = WebMessageFormat.Json,
        RequestFormat = WebMessageFormat.Json,
        UriTemplate = "PostUpdateFcmKey")]
        public Sucessfully PostUpdateFcmKey(UpdateFcmKey UFCM)
        {
            // These header reads run before the try. A missing header parses as 0, but a
            // Content-Length that int.Parse cannot read, or a missing request property, throws out
            // of the method instead of producing a reply.
            HttpRequestMessageProperty request = OperationContext.Current.IncomingMessageProperties[HttpRequestMessageProperty.Name] as HttpRequestMessageProperty;
            var len = request.Headers.Count;
            var contentLength = int.Parse(request.Headers["Content-Length"] ?? "0");
            Sucessfully reply = new Sucessfully();
            try
            {
                // The lookup separates an unknown UserName from a failed update, so each case gets
                // its own reply.
                IUD.Query = "select * from tblLogin Where UserName='" + EscapeSqlLiteral(UFCM.UserName) + "'";
                DataTable DT = IUD.FetchToDataBase();
                if (DT.Rows.Count > 0)
                {
                    IUD.Query = "Update tblLogin Set FcmKey='" + EscapeSqlLiteral(UFCM.Fcm_Key) + "' Where UserName='" + EscapeSqlLiteral(UFCM.UserName) + "'";
                    // Any Update result other than 1 takes the Note Update branch.
                    if (IUD.Update() == 1)
                    {
                        reply.Status = "Success";
                        reply.Message = "Update Successfully";
                        reply.Id = "";
                    }
                    else
                    {
                        reply.Status = "Faild";
                        reply.Message = "Note Update";
                        reply.Id = "";
                    }
                }
                else
                {
                    // On this path Status and Id keep whatever defaults the Sucessfully
                    // constructor gives them.
                    reply.Message = "Invalid Uname";
                }
            }
            catch (Exception ex)
            {
                reply.Status = "Faild";
                reply.Message = ex.Message;
            }
            return reply;
        }
        #endregion

        #region Alerts
        /// <summary>
        /// Lists every Alerts row whose AssignedTo equals UserID, in AutoId order. The Deleted
        /// column is passed through as text rather than used as a filter.
        /// </summary>
        [WebInvoke(Method = "GET",
        ResponseFormat = WebMessageFormat.Json,
        BodyStyle = WebMessageBodyStyle.Bare,
        UriTemplate = "Alerts/UserID={UserID}")]
        public A_Alerts[] Alerts(string UserID)
        {
            DataTable DT = new DataTable();
            List<A_Alerts> Alerts = new List<A_Alerts>();
            // Opening con explicitly keeps it open for Fill, and the finally closes it even when
            // Fill throws. Open is outside the try, so con must be closed on entry or Open throws.
            SqlDataAdapter SDA = new SqlDataAdapter("SELECT * FROM Alerts Where AssignedTo = '" + EscapeSqlLiteral(UserID) + "' Order By AutoId", con);
            con.Open();
            try
            {
                SDA.Fill(DT);
            }
            finally
            {
                con.Close();
            }
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                A_Alerts alerts = new A_Alerts();
                alerts.Id = DT.Rows[i]["Id"].ToString().Trim();
                // CreatedOn is parsed from its string form, so the parse depends on the current
                // culture. A null value becomes an empty string, and Convert.ToDateTime throws
                // FormatException on it.
                alerts.CreatedOn = Convert.ToDateTime(DT.Rows[i]["CreatedOn"].ToString().Trim()).ToString("dd-MMM-yyyy");
                alerts.AssignedTo = DT.Rows[i]["AssignedTo"].ToString().Trim();
                // A bit column converts to the text True or False, which Convert.ToBoolean accepts
                // in any case. A null value gives an empty string and throws FormatException.
                alerts.ReadStatus = Convert.ToBoolean(DT.Rows[i]["ReadStatus"].ToString().Trim());
                alerts.Actionable = Convert.ToBoolean(DT.Rows[i]["Actionable"].ToString().Trim());
                alerts.Action = DT.Rows[i]["Action"].ToString().Trim();
                alerts.ActionId = DT.Rows[i]["ActionId"].ToString().Trim();
                alerts.Deleted = DT.Rows[i]["Deleted"].ToString().Trim();
                alerts.Title = DT.Rows[i]["Title"].ToString().Trim();
                alerts.Description = DT.Rows[i]["Description"].ToString().Trim();
                Alerts.Add(alerts);
            }
            return Alerts.ToArray();
        }
        /// <summary>
        /// Toggles the read state of the alert whose Id matches; only the Id of the posted object
        /// is used. In SQL Server, ~ on a bit turns 0 into 1 and 1 into 0. Posting the same Id
        /// twice therefore restores the original state, and a null ReadStatus stays null.
        /// </summary>
        [WebInvoke(Method = "POST",
        BodyStyle = WebMessageBodyStyle.Bare,
        ResponseFormat = WebMessageFormat.Json,
        RequestFormat = WebMessageFormat.Json,
        UriTemplate = "PostAlerts")]
        public Sucessfully PostAlerts(A_Alerts UAlerts)
        {
            // As in PostUpdateFcmKey, these reads sit outside the try, so their exceptions are not
            // turned into a Faild reply.
            HttpRequestMessageProperty request = OperationContext.Current.IncomingMessageProperties[HttpRequestMessageProperty.Name] as HttpRequestMessageProperty;
            var len = request.Headers.Count;
            var contentLength = int.Parse(request.Headers["Content-Length"] ?? "0");
            Sucessfully reply = new Sucessfully();
            try
            {
                IUD.Query = "Update Alerts Set ReadStatus=~ReadStatus Where Id='" + EscapeSqlLiteral(UAlerts.Id) + "'";
                // A missing Id, or any other Update result besides 1, yields the Faild and Note
                // Update reply.
                if (IUD.Update() == 1)
                {
                    reply.Status = "Success";
                    reply.Message = "Update Successfully";
                    reply.Id = "";
                }
                else
                {
                    reply.Status = "Faild";
                    reply.Message = "Note Update";
                    reply.Id = "";
                }
            }
            catch (Exception ex)
            {
                reply.Status = "Faild";
                reply.Message = ex.Message;
            }
            return reply;
        }
        #endregion

        #region Get Village 
        /// <summary>
        /// Returns the villages linked to a school through Vill_Clg_Wise, sorted by name. SchoolId
        /// is matched against tbl_college.Clg_Code, not ClgId.
        /// </summary>
        [WebInvoke(Method = "GET",
        ResponseFormat = WebMessageFormat.Json,
        BodyStyle = WebMessageBodyStyle.Bare,
        UriTemplate = "GETVillage/SchoolId={SchoolId}")]     
        public A_Village[] Village(string SchoolId)
        {
            // A 10-character value is first treated as an Employee.UserName and replaced by that
            // employee's college Clg_Code. If no employee matches, the 10-character value itself
            // is used as the code.
            if (SchoolId.Length == 10)
            {
                IUD.Query = "SELECT tbl_college.Clg_Code FROM Employee INNER JOIN tbl_college ON Employee.ClgId = tbl_college.ClgId WHERE (Employee.UserName = '" + EscapeSqlLiteral(SchoolId) + "')";
                DataTable DW_ClgCode = IUD.FetchToDataBase();
                if (DW_ClgCode.Rows.Count > 0)
                {
                    SchoolId = DW_ClgCode.Rows[0]["Clg_Code"].ToString();
                }
            }
            List<A_Village> Villages = new List<A_Village>();
            IUD.Query = "SELECT  m.VillAutoID, m.VillName FROM MyVillage AS m INNER JOIN Vill_Clg_Wise AS v ON m.VillAutoID = v.VillAutoID "
            +"INNER JOIN tbl_college ON v.ClgId = tbl_college.ClgId WHERE (tbl_college.Clg_Code = '" + EscapeSqlLiteral(SchoolId) + "') ORDER BY m.VillName";
            DataTable DT = IUD.FetchToDataBase();
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                A_Village VillagesData = new A_Village();
                VillagesData.VillID = DT.Rows[i]["VillAutoID"].ToString().Trim();
                VillagesData.VillName = DT.Rows[i]["VillName"].ToString().Trim();
                Villages.Add(VillagesData);
            }
            return Villages.ToArray();
        }
        #endregion

        #region Student Information

        /// <summary>
        /// Searches one school's students that the login and role may see, as listed in
        /// MOBILE_APP_CLASS_SECTION_PERMISSION for the student's class, stream and section. Each
        /// result carries summed total and balance fees and a Base64 photo. A filter value of
        /// exactly "0" turns a filter off. For GroupCode and ScholarNo, a blank value does too.
        /// </summary>
        [WebInvoke(Method = "GET",
        ResponseFormat = WebMessageFormat.Json,
        BodyStyle = WebMessageBodyStyle.Bare,
        UriTemplate = "StudentFeeDeposit/SchoolId={SchoolId},LoginId={LoginId},LoginRole={LoginRole},ClassID={ClassID},Section={Section},Mobile={Mobile},VillId={VillId},ScholarNo={ScholarNo},GroupCode={GroupCode}")]
        public A_StudentFee[] StudentFeeDeposit(string SchoolId,string LoginId,string LoginRole,string ClassID,string Section,string Mobile,string VillId,string ScholarNo,string GroupCode)
        {
            List<A_StudentFee> studentfee = new List<A_StudentFee>();

            // FTotal and FBAL_AMT are cast to float and summed across the student's
            // FEE_DETAILS_STUDENTS rows. Any column added here must also be added to the GROUP BY
            // appended below. Students with no fee detail row drop out through the inner join. A
            // student in two groups for the same MCSID appears once per GroupCode, with no group
            // reported as '0'.
            IUD.Query = "SELECT ISNULL(StudentGroupMaster.GroupCode,'0') GroupCode,Student.StudentId,Student.ScholarNo, Student.Student_name, Student.Fathers_Name, Student.Contact_No, Student.Roll_No, SUM(CAST(FEE_DETAILS_STUDENTS.FTotal AS float)) AS TotalFee, " +
                      "SUM(CAST(FEE_DETAILS_STUDENTS.FBAL_AMT AS float)) AS BalFee,cast(Student.Photo as Varbinary(MAX)) as StudentImage,"+
                      "MyVillage.VillName as Village,"+
                      "MasterClass.Class_Name + '-' + MasterStream.Stre_Name as ClassName,Section.SectionName as SectionName "+
                      "FROM   Student "+
                      "LEFT OUTER JOIN StudentGroupMaster ON Student.StudentId=StudentGroupMaster.stuid AND Student.MCSID=StudentGroupMaster.MCSID "+
                      "INNER JOIN tbl_college ON Student.ClgId = tbl_college.ClgId "+
                      "INNER JOIN FEE_DETAILS_STUDENTS ON Student.StudentId = FEE_DETAILS_STUDENTS.StudentId "+
                      "LEFT OUTER JOIN MyVillage ON Student.VillAutoID= MyVillage.VillAutoID "+
                      "INNER JOIN Master_Class_Stream(NOLOCK) ON Student.MCSID = Master_Class_Stream.Class_Stre_Code "+
                      "INNER JOIN MasterClass(NOLOCK) ON Master_Class_Stream.Class_Code = MasterClass.Class_Code "+
                      "INNER JOIN Section(NOLOCK) ON Student.Section=Section.SectionID "+
                      "INNER JOIN MasterStream(NOLOCK) ON Master_Class_Stream.Stre_Code = MasterStream.Stre_Code "+
                      "INNER JOIN dbo.MOBILE_APP_CLASS_SECTION_PERMISSION(NOLOCK) as P ON Student.MCSID = P.MCSID AND Student.ClgId=P.ClgId AND Student.Section=P.SectionID "+
                      "WHERE tbl_college.ClgId = '"+EscapeSqlLiteral(SchoolId)+"' AND P.LoginId = '"+EscapeSqlLiteral(LoginId)+"' AND P.LoginRole = '"+EscapeSqlLiteral(LoginRole)+"' ";
            // The group test is on the left-joined table, so applying it also drops students who
            // belong to no group.
            if (GroupCode.Trim() != "0" && GroupCode.Trim() != "")
            {
                IUD.Query = IUD.Query + " AND (StudentGroupMaster.GroupCode = '"+ EscapeSqlLiteral(GroupCode) + "') ";
            }
            // ClassID is a comma-separated list of MCSID values, and each non-blank item is
            // trimmed, escaped and quoted. Example: " 12, 15,," becomes '12','15', giving AND
            // (Student.MCSID in('12','15')).
            if (ClassID != "0")
            {
                string[] words = ClassID.Split(',');
                ClassID = "";
                for (int i = 0; i < words.Length; i++)
                {
                    if (words[i].Trim() != "")
                    {
                        ClassID = ClassID + (ClassID == "" ? "" : ",") + "'" + EscapeSqlLiteral(words[i].Trim()) + "'";
                    }
                }
                IUD.Query = IUD.Query + " AND (Student.MCSID in("+ClassID+"))";
            }
            // Section follows the same list scheme as ClassID and is matched against
            // Student.Section.
            if (Section != "0")
            {
                string[] words = Section.Split(',');
                Section = "";
                for (int i = 0; i < words.Length; i++)
                {
                    if (words[i].Trim() != "")
                    {
                        Section = Section + (Section == "" ? "" : ",") + "'" + EscapeSqlLiteral(words[i].Trim()) + "'";
                    }
                }
                IUD.Query = IUD.Query + " AND (Student.Section in(" + Section + "))";
            }
            // VillId, Mobile and ClassID are compared to "0" without trimming, so " 0" still
            // applies a filter with that value.
            if (VillId != "0")
            {
                IUD.Query = IUD.Query + " AND (Student.VillAutoID = '"+EscapeSqlLiteral(VillId) +"') ";
            }
            if (Mobile != "0")
            {
                IUD.Query = IUD.Query + " AND (Student.Contact_No = '" + EscapeSqlLiteral(Mobile) + "') ";
            }
            // ScholarNo is trimmed for the test but is escaped and embedded untrimmed.
            if (ScholarNo.Trim() != "0" && ScholarNo.Trim() != "")
            {
                IUD.Query = IUD.Query + " AND (Student.ScholarNo = '" + EscapeSqlLiteral(ScholarNo) + "') ";
            }
            // The GROUP BY mirrors every non-aggregate select expression, including the Photo
            // cast. Without that, SQL Server refuses the query because of the SUMs.
            IUD.Query = IUD.Query + " GROUP BY StudentGroupMaster.GroupCode,Student.StudentId,Student.ScholarNo, Student.Student_name, Student.Fathers_Name, Student.Contact_No, Student.Roll_No,MyVillage.VillName,(MasterClass.Class_Name + '-' + MasterStream.Stre_Name),Section.SectionName,cast(Student.Photo as Varbinary(MAX)) ORDER BY Student.Student_name";
            DataTable DT = IUD.FetchToDataBase();
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                A_StudentFee stuDetails = new A_StudentFee();
                stuDetails.GroupCode = DT.Rows[i]["GroupCode"].ToString().Trim();
                stuDetails.StudentId = DT.Rows[i]["StudentId"].ToString().Trim();
                stuDetails.StudentName = DT.Rows[i]["Student_name"].ToString().Trim();
                stuDetails.FatherName = DT.Rows[i]["Fathers_Name"].ToString().Trim();
                stuDetails.Mobile = DT.Rows[i]["Contact_No"].ToString().Trim();
                stuDetails.RollNo = DT.Rows[i]["Roll_No"].ToString().Trim();
                stuDetails.TotalFee = DT.Rows[i]["TotalFee"].ToString().Trim();
                stuDetails.BalFee = DT.Rows[i]["BalFee"].ToString().Trim();
                stuDetails.Village = DT.Rows[i]["Village"].ToString().Trim();
                stuDetails.ClassName = DT.Rows[i]["ClassName"].ToString().Trim();
                stuDetails.SectionName = DT.Rows[i]["SectionName"].ToString().Trim();
                stuDetails.ScholarNo = DT.Rows[i]["ScholarNo"].ToString().Trim();
                stuDetails.StudentImage = "";
                // A null photo leaves StudentImage empty. Otherwise the varbinary arrives as
                // byte[] and is sent as Base64, so bytes 01 02 03 become AQID.
                if (!DBNull.Value.Equals(DT.Rows[i]["StudentImage"]))
                {
                    stuDetails.StudentImage = Convert.ToBase64String((byte[])DT.Rows[i]["StudentImage"]);
                }
                // GroupItemClicked is set to 1 on every row when the group filter was applied and
                // to 0 otherwise, using the same test as the query.
                stuDetails.GroupItemClicked = 0;
                if (GroupCode.Trim() != "0" && GroupCode.Trim() != "")
                {
                    stuDetails.GroupItemClicked = 1;
                }
                studentfee.Add(stuDetails);
            }
            return studentfee.ToArray();
        }
        #endregion
        #endregion
        
    }
}
