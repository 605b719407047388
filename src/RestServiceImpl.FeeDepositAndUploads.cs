/*
 * Records a student's cash fee payment and accepts file and video uploads. PostFeeDeposit loads
 * the student's fee heads as a DataTable and hands it to CalculateAmount. CalculateAmount spends
 * the concession and then the cash across the heads in row order, writing DepAdj and DepFee into
 * the rows. Those rows then drive a receipt header, one detail row per paid head, a ledger voucher
 * and an optional SMS, after which the receipt is read back. Upload stores a raw request body as a
 * file, while PostVideoUpload reads its metadata from request headers and writes one
 * UploadVideoByApp row per targeted class and section. Queries run through the shared IUD.Query
 * member, so each query text must be set right before the call that runs it.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.ServiceModel.Web;



namespace RestService
{
    public partial class RestServiceImpl : IRestServiceImpl
    {
        /// <summary>
        /// Entry point for a cash deposit. The fee heads for the student and class are allocated
        /// and saved by CalculateAmount first, and the receipt is read back by student id only
        /// afterwards, so the response reflects what was just written. Exceptions rethrown from the
        /// save path reach the caller, and then no receipt is returned.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "PostFeeDeposit")]
        public A_StudentFeeDepositDetail PostFeeDeposit(A_StudentFeeMaster FeeMaster)
        {
            CalculateAmount(FeeHeads(FeeMaster.StudentId, FeeMaster.ClassId), FeeMaster.DepAmt, FeeMaster.DisAmt, FeeMaster.clgId, FeeMaster.Remark);
            return GetFeeDepositDetailsForReceipt(FeeMaster.StudentId);
        }

        /// <summary>
        /// Splits DepAmt (cash) and DepAdjAmt (concession) over the fee-head rows and saves the
        /// result. Rows take part only when Status is "1", and they are filled in table order, so
        /// earlier heads are cleared before later ones get anything. The table is changed in place:
        /// BTotal, DepAdj and DepFee are written and later read back by the insert steps.
        /// </summary>
        protected void CalculateAmount(DataTable dtfee, string DepAmt, string DepAdjAmt, string ClgId, string Remark)
        {
            // Amount first holds the sum of every active head's balance and is reused below for
            // the cash amount being deposited.
            double Amount = 0.0;
            // Running total of positive balances, stored on each such row in BTotal.
            double CBAmount = 0;
            // With no rows nothing is computed or saved.
            if (dtfee.Rows.Count > 0)
            {
                for (int i = 0; i < dtfee.Rows.Count; i++)
                {
                    if (dtfee.Rows[i]["Status"].ToString() == "1")
                    {
                        try
                        {
                            // Convert.ToInt64 on text with a decimal part, such as "150.5",
                            // throws. The empty catch then skips that row entirely, so its balance
                            // is not added to Amount either.
                            if (Convert.ToInt64(dtfee.Rows[i]["Bal"].ToString()) > 0)
                            {
                                // Example: balances 500, 300 and 0 give BTotal "500" on the first
                                // row and "800" on the second, while the zero row gets no BTotal.
                                CBAmount = CBAmount + int.Parse(Convert.ToDouble(dtfee.Rows[i]["Bal"].ToString()).ToString("0"));
                                dtfee.Rows[i]["BTotal"] = CBAmount.ToString("0");
                            }
                            // Zero and negative balances are added too, so Amount is the net
                            // outstanding of all active heads; with 500, 300 and 0 it is 800.
                            Amount = Amount + int.Parse(dtfee.Rows[i]["Bal"].ToString());
                        }
                        catch (Exception ex) { }
                    }
                }
                // Net outstanding before payment as a whole-number string; it is stored as
                // FEEAMOUNT and used to work out the remaining balance.
                string TotalBalance = Amount.ToString("0");


                string ChequeDD = string.Empty;
                try
                {
                    double DeAmt = 0, DAdjAmt = Convert.ToDouble(DepAdjAmt);
                    // DeAmt counts cash already placed on rows, PaidAmtf the cash not yet placed,
                    // and DAdjAmt the concession not yet placed.
                    Amount = Convert.ToDouble(DepAmt); double PaidAmtf = Convert.ToDouble(DepAmt);
                    // The words cover cash plus concession. Convert.ToInt64 rounds the double to
                    // the nearest whole number, with midpoints going to the even one, so 600.5 is
                    // spelled as SIX HUNDRED.
                    ChequeDD = ConvertNumbertoWords(Convert.ToInt64(Convert.ToDouble(DepAmt) + Convert.ToDouble(DepAdjAmt))) + " RUPEES ONLY/-";
                    // Second pass: within each active row the concession is applied first and the
                    // cash covers what is left after it.
                    for (int i = 0; i < dtfee.Rows.Count; i++)
                    {
                        if (dtfee.Rows[i]["Status"].ToString() == "1")
                        {
                            try
                            {
                                // When DAdjAmt is already 0, DepAdj is not written here, so the
                                // row keeps whatever value the table brought in, and that value is
                                // subtracted below.
                                if (DAdjAmt > 0)
                                {
                                    // The concession clears a whole head when it can; otherwise it
                                    // is used up on this head. Example: a concession of 100
                                    // against a balance of 500 sets DepAdj to "100" and leaves
                                    // nothing for later rows.
                                    if (int.Parse(dtfee.Rows[i]["Bal"].ToString()) <= DAdjAmt)
                                    {
                                        dtfee.Rows[i]["DepAdj"] = dtfee.Rows[i]["Bal"].ToString();
                                        // DepAdj keeps the balance text as it is, while the
                                        // remaining concession drops by the balance rounded to a
                                        // whole number.
                                        DAdjAmt = DAdjAmt - int.Parse(Convert.ToDouble(dtfee.Rows[i]["Bal"].ToString()).ToString("0"));
                                    }
                                    else
                                    {
                                        dtfee.Rows[i]["DepAdj"] = DAdjAmt.ToString();
                                        DAdjAmt = 0;
                                    }
                                }
                                if (PaidAmtf > 0)
                                {
                                    // The head still owes Bal minus DepAdj, each rounded to a
                                    // whole number; a head already cleared by the concession gets
                                    // DepFee "0".
                                    if ((int.Parse(Convert.ToDouble(dtfee.Rows[i]["Bal"].ToString()).ToString("0")) - int.Parse(Convert.ToDouble(dtfee.Rows[i]["DepAdj"].ToString()).ToString("0"))) > 0)
                                    {
                                        // If this head fits within the total cash together with
                                        // what earlier rows took, it is paid in full; otherwise it
                                        // takes whatever cash remains.
                                        if (DeAmt + (int.Parse(Convert.ToDouble(dtfee.Rows[i]["Bal"].ToString()).ToString("0")) - int.Parse(Convert.ToDouble(dtfee.Rows[i]["DepAdj"].ToString()).ToString("0"))) <= Amount)
                                        {
                                            // Example: cash 600 over balances 500 (concession 100)
                                            // and 300 (DepAdj 0). The first row fits (0 + 400 ≤
                                            // 600), so it gets DepFee "400" and 200 remains. On
                                            // the second row 400 + 300 exceeds 600, so it gets
                                            // DepFee "200" and PaidAmtf becomes 0.
                                            DeAmt = DeAmt + ((int.Parse(Convert.ToDouble(dtfee.Rows[i]["Bal"].ToString()).ToString("0")) - int.Parse(Convert.ToDouble(dtfee.Rows[i]["DepAdj"].ToString()).ToString("0"))));
                                            // PaidAmtf is reduced by the unrounded difference,
                                            // while DeAmt and DepFee use the rounded one.
                                            PaidAmtf = PaidAmtf - (Convert.ToDouble(dtfee.Rows[i]["Bal"].ToString()) - Convert.ToDouble(dtfee.Rows[i]["DepAdj"].ToString()));
                                            dtfee.Rows[i]["DepFee"] = (int.Parse(Convert.ToDouble(dtfee.Rows[i]["Bal"].ToString()).ToString("0")) - int.Parse(Convert.ToDouble(dtfee.Rows[i]["DepAdj"].ToString()).ToString("0"))).ToString();
                                        }
                                        else
                                        {
                                            // Once the cash is used up, every later head lands
                                            // here and records DepFee "0".
                                            if (PaidAmtf > 0)
                                            {
                                                DeAmt = DeAmt + PaidAmtf;
                                                dtfee.Rows[i]["DepFee"] = PaidAmtf.ToString("0");
                                                PaidAmtf = 0;
                                            }
                                            else
                                            {
                                                dtfee.Rows[i]["DepFee"] = "0";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Nothing left on this head after the concession, so it
                                        // takes no cash.
                                        dtfee.Rows[i]["DepFee"] = "0";
                                    }
                                }
                                else
                                {
                                    dtfee.Rows[i]["DepFee"] = "0";
                                }
                            }
                            catch (Exception ex) { }
                        }
                    }
                }
                catch (Exception ex) { for (int i = 0; i < dtfee.Rows.Count; i++) { dtfee.Rows[i]["DepFee"] = "0"; } }
                finally
                {
                    // These steps sit in finally, so the receipt and save steps run even when the
                    // allocation failed; in that case the catch above has already reset every
                    // DepFee to "0".
                    string lblAmtWrd = "0";
                    string lblAdjWrd = "0";
                    string lblbalwrd = "0";
                    string ReciptNo = "0000";
                    try
                    {
                        lblAmtWrd = DepAmt;
                        lblAdjWrd = DepAdjAmt;
                        // Remaining balance after this payment: with TotalBalance 800, cash 600
                        // and concession 100 it is "100". If any amount fails to parse it falls
                        // back to "0". It is quoted in the SMS text.
                        lblbalwrd = (Convert.ToDouble(TotalBalance) - Convert.ToDouble(DepAmt) - Convert.ToDouble(DepAdjAmt)).ToString("0");

                    }
                    catch (Exception ex)
                    {
                        lblbalwrd = "0";
                    }
                    finally
                    {
                        try
                        {
                            // Receipt numbers are counted per college: the highest existing number
                            // plus one, or 1 when the college has none.
                            IUD.Query = "SELECT (Isnull(Max(ReciptNo),0)+1) AS ReciptNo FROM FEE_DepositMaster WHERE  (ClgID = @ClgId)";
                            DataTable DTReciptNo = IUD.FetchToDataBase(new SqlParameter("@ClgId", ClgId));
                            try
                            {
                                // Formatted to at least four digits, so a maximum of 41 gives
                                // "0042"; numbers past 9999 simply get more digits.
                                ReciptNo = int.Parse(DTReciptNo.Rows[0]["ReciptNo"].ToString()).ToString("0000");
                            }
                            catch (Exception ex)
                            {
                                // If the result can't be parsed as an int, the receipt number
                                // falls back to "0001".
                                ReciptNo = "0001";
                            }

                            // Nothing is written when cash plus concession is zero or less; the
                            // method then ends without a receipt.
                            if ((Convert.ToDouble(DepAmt) + Convert.ToDouble(DepAdjAmt)) > 0)
                            {
                                try
                                {
                                    try
                                    {

                                        double dStatus = 0;
                                        double dDepFeeAmount = 0;
                                        double dDepAdjAmount = 0;
                                        double dDepAmount = 0;
                                        for (int i = 0; i < dtfee.Rows.Count; i++)
                                        {
                                            try
                                            {
                                                if (dtfee.Rows[i]["Status"].ToString() == "1")
                                                {
                                                    dDepFeeAmount = dDepFeeAmount + Convert.ToDouble(dtfee.Rows[i]["DepFee"].ToString());
                                                    dDepAdjAmount = dDepAdjAmount + Convert.ToDouble(dtfee.Rows[i]["DepAdj"].ToString());
                                                    dDepAmount = dDepAmount + Convert.ToDouble(dtfee.Rows[i]["Bal"].ToString());
                                                }
                                            }
                                            catch { }
                                        }
                                        // The student id comes from the first fee row, and the
                                        // receipt is only saved when that student has a row in
                                        // FEE_STUDENT_MASTER.
                                        IUD.Query = "SELECT SWFID FROM FEE_STUDENT_MASTER WHERE STUDENTID=" + dtfee.Rows[0]["StudentId"].ToString() + "";
                                        DataTable DTScholorslNo = IUD.FetchToDataBase();
                                        if (DTScholorslNo.Rows.Count > 0)
                                        {
                                            double dBalAmount = 0;

                                            // Same remaining-balance figure as lblbalwrd but
                                            // computed from the trimmed amounts; it is stored as
                                            // BALAMT on the receipt header.
                                            dBalAmount = Convert.ToDouble(TotalBalance) - Convert.ToDouble(DepAmt.Trim()) - Convert.ToDouble(DepAdjAmt.Trim());
                                            // The header stores the net outstanding before payment
                                            // as FEEAMOUNT, the cash as PAYAMOUNT, the concession
                                            // as Adjment and the payment type CASH. The SWFID
                                            // written is the one in the first fee row, not the one
                                            // looked up just above.
                                            IUD.Query = "INSERT INTO FEE_DEPOSITMASTER (RECIPTNO,STUDENTID,SWFID,FEEAMOUNT,PAYAMOUNT,AMTINWORD,DATE,RECTIMESTAMP ,CLGID,BALAMOUNT,Remark,Adjment,PaymentType) VALUES('" + ReciptNo + "'," + dtfee.Rows[0]["StudentId"].ToString() + "," + dtfee.Rows[0]["SWFID"].ToString() + "," + TotalBalance + ",@DepAmt,'" + ChequeDD + "','" + DateTime.Now.ToString("dd-MMM-yyyy") + "',GETDATE(),@ClgId," + dBalAmount.ToString() + ",@Remark,@DepAdjAmt,'CASH')";

                                            IUD.Insert(new SqlParameter("@DepAmt", DepAmt), new SqlParameter("@ClgId", ClgId), new SqlParameter("@Remark", Remark), new SqlParameter("@DepAdjAmt", DepAdjAmt));
                                            // The header is read back by receipt number and
                                            // college. Detail rows are written only when it is
                                            // found; the DELETE runs only when no such row exists.
                                            IUD.Query = "SELECT SWFID FROM FEE_DEPOSITMASTER WHERE RECIPTNO=" + ReciptNo + " And ClgID = @ClgId";
                                            if (IUD.FetchToDataBase(new SqlParameter("@ClgId", ClgId)).Rows.Count <= 0)
                                            {
                                                IUD.Query = "DELETE FROM FEE_DEPOSITMASTER WHERE RECIPTNO=" + ReciptNo + " And ClgID = @ClgId";
                                                IUD.Delete(new SqlParameter("@ClgId", ClgId));
                                            }
                                            else
                                            {
                                                for (int i = 0; i < dtfee.Rows.Count; i++)
                                                {
                                                    // Only active heads that received cash or concession
                                                    // get a detail row, so a head with DepFee and DepAdj
                                                    // both 0 is left untouched.
                                                    if (dtfee.Rows[i]["Status"].ToString() == "1" && ((Convert.ToDouble(dtfee.Rows[i]["DepFee"].ToString()) + Convert.ToDouble(dtfee.Rows[i]["DepAdj"].ToString())) > 0))
                                                    {
                                                        // Each statement batch writes the receipt line with
                                                        // BALAMT = Bal − (DepFee + DepAdj), for example 500
                                                        // − (400 + 100) = 0. It then adds the amounts to the
                                                        // head's received and adjusted totals, recomputes
                                                        // the head's balance from those totals, and
                                                        // refreshes the student's FEE_TOTAL as the sum of
                                                        // all head totals for that SWFID. The balance update
                                                        // must follow the received update because it reads
                                                        // the new FREC_AMT and F_ADJ.
                                                        IUD.Query = "INSERT INTO FEE_DEPOSITDETAILS (RECIPTNO,FDID,SWFID,RECIVEDAMT,ADJAMT,BALAMT,CLGID,FeeType)VALUES('" + ReciptNo + "'," + dtfee.Rows[i]["FDID"].ToString() + "," + dtfee.Rows[i]["SWFID"].ToString() + "," + dtfee.Rows[i]["DepFee"].ToString() + "," + dtfee.Rows[i]["DepAdj"].ToString() + "," + (Convert.ToDouble(dtfee.Rows[i]["Bal"].ToString()) - (Convert.ToDouble(dtfee.Rows[i]["DepFee"].ToString()) + Convert.ToDouble(dtfee.Rows[i]["DepAdj"].ToString()))).ToString() + ",@ClgId,'" + dtfee.Rows[i]["FeeType"].ToString() + "');"
                                                            +
                                                            " UPDATE FEE_DETAILS_STUDENTS SET FTotal=(Fee * FTime), FREC_AMT=FREC_AMT+" + dtfee.Rows[i]["DepFee"].ToString() + ",F_ADJ=F_ADJ+" + dtfee.Rows[i]["DepAdj"].ToString() + " WHERE FDID=" + dtfee.Rows[i]["FDID"].ToString() + " AND SWFID=" + dtfee.Rows[i]["SWFID"].ToString() + ";"
                                                            +
                                                            " UPDATE FEE_DETAILS_STUDENTS SET FBAL_AMT=FTOTAL-(FREC_AMT+F_ADJ) WHERE FDID=" + dtfee.Rows[i]["FDID"].ToString() + " AND SWFID=" + dtfee.Rows[i]["SWFID"].ToString() + ";"
                                                            +
                                                            " UPDATE FEE_STUDENT_MASTER SET FEE_STUDENT_MASTER.FEE_TOTAL = (SELECT SUM(CAST(FEE_DETAILS_STUDENTS.FTotal AS int)) AS Total FROM FEE_DETAILS_STUDENTS WHERE (FEE_DETAILS_STUDENTS.SWFID = " + dtfee.Rows[i]["SWFID"].ToString() + ")) WHERE (FEE_STUDENT_MASTER.SWFID = " + dtfee.Rows[i]["SWFID"].ToString() + "); ";
                                                        IUD.Insert(new SqlParameter("@ClgId", ClgId));
                                                    }
                                                }
                                            }
                                            // The voucher needs the AutoID of the header row just
                                            // inserted, found by receipt number and college, and
                                            // the voucher number returned for the college.
                                            LedgerVoucher LV = new LedgerVoucher();
                                            string DepositMasterAutoID = Get_DepositMaster_AutoID(ReciptNo, ClgId);
                                            string VoucNo = Get_MaxVoucher_Number(ClgId);

                                            // Only the cash amount goes into the voucher, not the
                                            // concession. The result, as a string, is compared
                                            // with "1" to decide whether the SMS step runs.
                                            string VoucherSaved = LV.VoucherInsertByStudentFee(
                                                        Convert.ToInt32(ClgId),
                                                        dtfee.Rows[0]["ScholarNo"].ToString(),
                                                        Convert.ToInt32(dtfee.Rows[0]["StudentId"].ToString()),
                                                        Convert.ToInt32(DepositMasterAutoID),
                                                        Convert.ToInt32(VoucNo),
                                                        DateTime.Now,
                                                        (float)Convert.ToDouble(DepAmt),
                                                        1,
                                                        "cash",
                                                        true,
                                                        "0",
                                                        "",
                                                        "",
                                                        "",

                                                        "",
                                                        "",
                                                        "",
                                                        0,
                                                        "",
                                                        "",
                                                        0).ToString();

                                            if (VoucherSaved == "1")
                                            {
                                                // Loads the student, father, village, class and
                                                // college names for the message. Because these are
                                                // inner joins, a student missing any of these links
                                                // returns no row and gets no SMS.
                                                IUD.Query = "SELECT MasterClass.Class_Name, Student.Student_name, Student.Contact_No, Student.Fathers_Name, MyVillage.VillName, tbl_college.Clg_Name+' '+tbl_college.Clg_Address As CName, Student.StudentId FROM MasterClass INNER JOIN " +
                                                        "Master_Class_Stream ON MasterClass.Class_Code = Master_Class_Stream.Class_Code INNER JOIN " +
                                                        "MasterStream ON Master_Class_Stream.Stre_Code = MasterStream.Stre_Code INNER JOIN  " +
                                                        "Student ON Master_Class_Stream.Class_Stre_Code = Student.MCSID INNER JOIN " +
                                                        "MyVillage ON Student.VillAutoID = MyVillage.VillAutoID INNER JOIN " +
                                                        "tbl_college ON Student.ClgId = tbl_college.ClgId " +
                                                        "WHERE (Student.StudentId = " + dtfee.Rows[0]["StudentId"].ToString() + ")";
                                                DataTable dtStudent = IUD.FetchToDataBase();
                                                // A message is only built for a contact number of
                                                // exactly ten characters.
                                                if (dtStudent.Rows.Count > 0 && dtStudent.Rows[0]["Contact_No"].ToString() != string.Empty && dtStudent.Rows[0]["Contact_No"].ToString().Length == 10)
                                                {
                                                    string msg = "";
                                                    // The message quotes the cash amount, the concession
                                                    // only when it is above zero, the remaining balance
                                                    // from lblbalwrd, and the student, father, village,
                                                    // class and college names.
                                                    msg = "आपका धन्यवाद, \r\n आपके बच्चे की जमा धनराशी रु० " + DepAmt + " ";
                                                    if (Convert.ToDouble(DepAdjAmt) > 0)
                                                    {
                                                        msg = msg + "छूट धनराशी रु० " + DepAdjAmt + " ";
                                                    }
                                                    msg = msg + "शेष धनराशी रु० " + lblbalwrd + " " + dtStudent.Rows[0]["Student_name"].ToString() + " S/O " + dtStudent.Rows[0]["Fathers_Name"].ToString() + ", ADD- " + dtStudent.Rows[0]["VillName"].ToString() + " " + dtStudent.Rows[0]["Class_Name"].ToString() + "\r\nRegard. " + dtStudent.Rows[0]["CName"].ToString() + "";

                                                    try
                                                    {
                                                        // Sending is switched on per college: there must be
                                                        // an SMSSendActive row with code 104 whose Status
                                                        // reads TRUE in any letter case.
                                                        IUD.Query = "SELECT SMSCODE, Status FROM SMSSendActive WHERE (SMSCODE = '104') And (clgid=@ClgId)";
                                                        DataTable dtSMS = IUD.FetchToDataBase(new SqlParameter("@ClgId", ClgId));
                                                        if (dtSMS.Rows.Count > 0 && dtSMS.Rows[0]["Status"].ToString().ToUpper() == "TRUE")
                                                        {
                                                            // The message is logged in SmsSend before the SMS
                                                            // object is constructed with the same number, text
                                                            // and college. An error anywhere in this block is
                                                            // caught and ignored, so it does not reach
                                                            // PostFeeDeposit.
                                                            IUD.Query = "INSERT INTO SmsSend (Type, MobileNo, Message, Status, clgid) VALUES ('StudenSendSMS','" + EscapeSqlLiteral(dtStudent.Rows[0]["Contact_No"].ToString()) + "',N'" + EscapeSqlLiteral(msg) + "','Send',@ClgId)";
                                                            IUD.Insert(new SqlParameter("@ClgId", ClgId));
                                                            new SMS(dtStudent.Rows[0]["Contact_No"].ToString(), msg, ClgId);
                                                        }
                                                    }
                                                    catch (Exception ex) { }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception) { throw; }


                                }
                                catch (Exception) { throw; }
                            }
                        }
                        catch { throw; }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the college's MaxVouchNum value as text from a stored procedure on the shared
        /// connection; SqlDataAdapter.Fill opens a closed connection itself and closes it again. An
        /// empty value or any error yields "1", and the caller converts the result with
        /// Convert.ToInt32.
        /// </summary>
        string Get_MaxVoucher_Number(string ClgId)
        {
            string retVal = string.Empty;
            try
            {
                using (SqlCommand cmd = new SqlCommand("SP_E_LedgerTrans_MaxVouchNum_ByClgIDSession", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@clgid", Convert.ToInt32(ClgId));
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    // With no rows, Rows[0] throws IndexOutOfRangeException, which the catch turns
                    // into "1".
                    retVal = dt.Rows[0]["MaxVouchNum"].ToString();
                    if (retVal == "")
                    {
                        return "1";
                    }
                    else
                    {
                        return retVal;
                    }
                }
            }
            catch (Exception ex)
            {
                return "1";
            }
        }

        /// <summary>
        /// Looks up the AutoID of the deposit header for a receipt number and college through a
        /// stored procedure. There is no catch here, so a missing row or a non-numeric ClgId throws
        /// out to CalculateAmount, which rethrows it. An empty AutoID fails there in
        /// Convert.ToInt32.
        /// </summary>
        string Get_DepositMaster_AutoID(string ReciptNo, string ClgId)
        {

            using (SqlCommand cmd = new SqlCommand("SP_Fee_DepositMaster_GetAutoIDByClgIDSessionReciptNo", con))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@Action", "SelectAutoID");
                cmd.Parameters.AddWithValue("@clgid", Convert.ToInt32(ClgId));
                cmd.Parameters.AddWithValue("@reciptno", ReciptNo);
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                da.Fill(dt);
                return dt.Rows[0]["AutoID"].ToString();
            }

        }

        /// <summary>
        /// Spells a whole number in capitals using Indian grouping: groups of 100000 (LAKES), then
        /// thousands and hundreds, each group count spelled by a recursive call, with "AND " before
        /// a final part under 100 when anything comes before it. Example: 123456 gives "ONE LAKES
        /// TWENTY THREE THOUSAND FOUR HUNDRED AND FIFTY SIX". Round values end with a space, as in
        /// "FIVE HUNDRED ". There is no larger unit, so 10000000 becomes ONE HUNDRED followed by
        /// LAKES.
        /// </summary>
        public string ConvertNumbertoWords(Int64 number)
        {
            if (number == 0)
                return "ZERO";
            // Negative numbers get a lowercase "minus " prefix; Math.Abs throws OverflowException
            // for Int64.MinValue.
            if (number < 0)
                return "minus " + ConvertNumbertoWords(Math.Abs(number));
            string words = "";

            if ((number / 100000) > 0)
            {
                words += ConvertNumbertoWords(number / 100000) + " LAKES ";
                number %= 100000;
            }
            if ((number / 1000) > 0)
            {
                words += ConvertNumbertoWords(number / 1000) + " THOUSAND ";
                number %= 1000;
            }
            if ((number / 100) > 0)
            {
                words += ConvertNumbertoWords(number / 100) + " HUNDRED ";
                number %= 100;
            }
            if (number > 0)
            {
                if (words != "")
                    words += "AND ";
                string[] unitsMap = new[] { "ZERO", "ONE", "TWO", "THREE", "FOUR", "FIVE", "SIX", "SEVEN", "EIGHT", "NINE", "TEN", "ELEVEN", "TWELVE", "THIRTEEN", "FOURTEEN", "FIFTEEN", "SIXTEEN", "SEVENTEEN", "EIGHTEEN", "NINETEEN" };
                string[] tensMap = new[] { "ZERO", "TEN", "TWENTY", "THIRTY", "FORTY", "FIFTY", "SIXTY", "SEVENTY", "EIGHTY", "NINETY" };

                // Below 20 a single lookup is enough; otherwise tens and units are joined with a
                // space, so 40 gives "FORTY" and 47 gives "FORTY SEVEN".
                if (number < 20)
                    words += unitsMap[number];
                else
                {
                    words += tensMap[number / 10];
                    if ((number % 10) > 0)
                        words += " " + unitsMap[number % 10];
                }
            }
            return words;
        }

        /// <summary>
        /// Reduces a header value to digits, colons and commas, the characters used in section
        /// lists such as "3::5". Every other character is dropped, so "3::5a " becomes "3::5", and
        /// an empty string stays empty. Null stays null, so a missing Section header makes
        /// PostVideoUpload return false at its first Section.Contains call.
        /// </summary>
        private static string SqlNumberList(string value)
        {
            if (value == null)
                return null;
            StringBuilder sb = new StringBuilder();
            foreach (char ch in value)
            {
                if ((ch >= '0' && ch <= '9') || ch == ':' || ch == ',')
                    sb.Append(ch);
            }
            return sb.ToString();
        }



        /// <summary>
        /// Copies the raw request body to a new temporary file, then copies that file into a fixed
        /// upload folder. It returns the final path, the byte count and "Success".
        /// </summary>
        [WebInvoke(Method = "POST", UriTemplate = "Upload/", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        public UploadedFile Upload(Stream Uploading)
        {
            UploadedFile f = new UploadedFile() { FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) };
            int length = 0;

            using (var writer = new FileStream(f.FilePath, FileMode.Create))
            {
                int readCount;
                // The body is read in chunks of up to 650000 bytes until Read returns 0, and the
                // total is counted in an int.
                var buffer = new byte[650000];
                while ((readCount = Uploading.Read(buffer, 0, buffer.Length)) != 0)
                {
                    writer.Write(buffer, 0, readCount);
                    length += readCount;
                }
            }

            f.FileLength = length.ToString();

            // The name joins a ddMMMHHmmss timestamp with a fresh GUID, so uploads in the same
            // second still get distinct names; File.Copy with overwrite true replaces any file of
            // that name.
            string fileName = "C:/FinalFile/EduIndiaService/UploadFile/img_" + DateTime.Now.ToString("ddMMMHHmmss") + "_" + Guid.NewGuid().ToString("N") + "." + f.Ext;
            File.Copy(f.FilePath, fileName, true);
            f.FilePath = fileName;

            f.Status = "Success";
            return f;

        }

        /// <summary>
        /// Stores a video's metadata for one or many classes and sections. The metadata arrives in
        /// request headers, and the body goes to a multipart parser. Returns true when all inserts
        /// finish and false on any error after the header stage.
        /// </summary>
        [WebInvoke(Method = "POST", UriTemplate = "PostVideoUpload", BodyStyle = WebMessageBodyStyle.Wrapped, ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json
        )]
        public bool PostVideoUpload(Stream stream)
        {
            // Header values pass through EscapeSqlLiteral before being placed in SQL text; the
            // password is hashed with PasswordHash first.
            WebHeaderCollection headers = WebOperationContext.Current.IncomingRequest.Headers;
            string VERSION = string.Empty;
            string USER_ID = string.Empty;
            string PHONE_NO = string.Empty;
            string PASSWORD = string.Empty;
            string User_Agent = string.Empty;
            string SchoolId = string.Empty;
            string ClassID = string.Empty;
            string Section = string.Empty;
            string Subject = string.Empty;
            string VHWDate = string.Empty;
            string FEXT = string.Empty;
            string VTitle = string.Empty;
            string Hyperlink = string.Empty;
            try
            {
                VERSION = EscapeSqlLiteral(headers["VERSION"]);
                USER_ID = EscapeSqlLiteral(headers["USER_ID"]);
                PHONE_NO = EscapeSqlLiteral(headers["PHONE_NO"]);
                PASSWORD = EscapeSqlLiteral(PasswordHash(headers["PASSWORD"]));
                User_Agent = EscapeSqlLiteral(headers["User-Agent"]);
                SchoolId = EscapeSqlLiteral(headers["SchoolId"]);
                ClassID = EscapeSqlLiteral(headers["ClassID"]);
                // Section may hold a list like "3::5" or the value "0", so it is reduced with
                // SqlNumberList instead and written unquoted into the inserts.
                Section = SqlNumberList(headers["Section"]);
                Subject = EscapeSqlLiteral(headers["Subject"]);
                // Kept as sent and parsed with Convert.ToDateTime at each insert, so a value that
                // can't be parsed makes the method return false.
                VHWDate = headers["VHWDate"];
                // Null becomes empty. The text is trimmed, then every pair of spaces and all
                // newlines are removed, so "My  title" becomes "Mytitle".
                VTitle = EscapeSqlLiteral((headers["Title"] ?? "").Trim().Replace("  ", "").Replace("\n\r", "").Replace("\n", ""));
                Hyperlink = EscapeSqlLiteral((headers["Hyperlink"] ?? "").Trim().Replace("  ", "").Replace("\n\r", "").Replace("\n", ""));
                // An extension without a dot gets one in front, so "mp4" becomes ".mp4". A missing
                // FEXT header throws here; the empty catch below then ends the header stage, and
                // FEXT stays empty, so no parser is created.
                if (headers["FEXT"].Contains("."))
                    FEXT = EscapeSqlLiteral(headers["FEXT"]);
                else
                    FEXT = "." + EscapeSqlLiteral(headers["FEXT"]);
                // A ten-character SchoolId is taken as an employee user name and replaced by that
                // employee's college code; otherwise it is compared with Clg_Code as it is.
                if (SchoolId.Length == 10)
                {
                    IUD.Query = "SELECT tbl_college.Clg_Code FROM Employee INNER JOIN tbl_college ON Employee.ClgId = tbl_college.ClgId WHERE (Employee.UserName = '" + SchoolId + "')";
                    DataTable DT = IUD.FetchToDataBase();
                    if (DT.Rows.Count > 0)
                        SchoolId = DT.Rows[0]["Clg_Code"].ToString();
                }
            }
            catch (Exception ex) { }
            try
            {
                // The same GUID goes into the name given to the parser and into the FileName
                // column, so the two match.
                string uuid = Guid.NewGuid().ToString();

                if (FEXT != "")
                {
                    var parser = new DataContract.MultipartParser(stream, SchoolId + "_" + uuid + FEXT);
                }
                string filePath = "C:\\Solnora Com\\eduindialogin\\UploadVideoByApp/";
                if (!System.IO.Directory.Exists(filePath))
                {
                    System.IO.Directory.CreateDirectory(filePath);
                }
                string FileName = SchoolId + "_" + uuid + FEXT;

                string Visibility = "False";
                // Visibility becomes "True" when the school has a MobileByHomeWork row with
                // VHWByPass 'True'; otherwise rows are stored with "False".
                IUD.Query = "SELECT VHWByPass FROM MobileByHomeWork WHERE (ClgId = " + GetSchoolID(SchoolId) + ") And (VHWByPass ='True')";
                if (IUD.FetchToDataBase().Rows.Count > 0)
                    Visibility = "True";

                // Section "0" with a single class means every section: one row is inserted for
                // each distinct section that has students of that class at the school.
                if (Section == "0" && !Section.Contains("::") && !ClassID.Contains("::"))
                {
                    IUD.Query = "SELECT DISTINCT Section.SectionName, Section.SectionID FROM tbl_college INNER JOIN " +
                                "Student ON tbl_college.ClgId = Student.ClgId INNER JOIN " +
                                " Section ON Student.MCSID = Section.MCSID AND Student.Section = Section.SectionID " +
                                "WHERE (tbl_college.Clg_Code = '" + SchoolId + "') AND (Student.MCSID = '" + ClassID + "')";

                    DataTable dtSection = IUD.FetchToDataBase();
                    for (int i = 0; i < dtSection.Rows.Count; i++)
                    {
                        IUD.Query = "INSERT INTO UploadVideoByApp (SchoolId, ClassID, Section, Subject, VHWDate, Title,Hyperlink, FileName, FileEXT, VERSION, USER_ID, PHONE_NO, PASSWORD, User_Agent,Visibility) VALUES " +
                                    "('" + SchoolId + "','" + ClassID + "'," + dtSection.Rows[i]["SectionID"].ToString() + ",'" + Subject + "','" + Convert.ToDateTime(VHWDate).ToString("dd-MMM-yyyy") + "','" + VTitle + "','" + Hyperlink + "','" + FileName + "','" + FEXT + "','" + VERSION + "','" + USER_ID + "','" + PHONE_NO + "','" + PASSWORD + "','" + User_Agent + "','" + Visibility + "')";
                        IUD.Insert();
                    }
                }
                else if (Section.Contains("::") && !ClassID.Contains("::"))
                {
                    // A section list for a single class: "3::5" becomes "3:5" and splits into 3
                    // and 5, with one insert each.
                    string[] SplitSection = Section.Replace("::", ":").Split(':');
                    for (int i = 0; i < SplitSection.Length; i++)
                    {
                        IUD.Query = "INSERT INTO UploadVideoByApp (SchoolId, ClassID, Section, Subject, VHWDate, Title,Hyperlink, FileName, FileEXT, VERSION, USER_ID, PHONE_NO, PASSWORD, User_Agent,Visibility) VALUES " +
                                    "('" + SchoolId + "','" + ClassID + "'," + SplitSection[i] + ",'" + Subject + "','" + Convert.ToDateTime(VHWDate).ToString("dd-MMM-yyyy") + "','" + VTitle + "','" + Hyperlink + "','" + FileName + "','" + FEXT + "','" + VERSION + "','" + USER_ID + "','" + PHONE_NO + "','" + PASSWORD + "','" + User_Agent + "','" + Visibility + "')";
                        IUD.Insert();
                    }
                }
                else if (ClassID.Contains("::"))
                {
                    // Several classes: "12::15" becomes the quoted list '12','15', and Section
                    // "3::5" becomes 3,5; both go into IN filters.
                    string[] SplitClass = ClassID.Replace("::", ",").Split(',');
                    for (int i = 0; i < SplitClass.Length; i++)
                    {
                        if (i == 0)
                            ClassID = "'" + SplitClass[i] + "'";
                        else
                            ClassID = ClassID + ",'" + SplitClass[i] + "'";
                    }

                    string[] SplitSection = Section.Replace("::", ",").Split(',');
                    for (int i = 0; i < SplitSection.Length; i++)
                    {
                        if (i == 0)
                            Section = SplitSection[i];
                        else
                            Section = Section + "," + SplitSection[i];
                    }

                    // Picks each distinct class, section and subject that has students at the
                    // school and matches the subject code.
                    IUD.Query = @"SELECT DISTINCT Student.MCSID, Section.SectionID, SubjectInfo.SubjectId, SubjectInfo.Sub_Code FROM MasterClass INNER JOIN
                         Master_Class_Stream ON MasterClass.Class_Code = Master_Class_Stream.Class_Code INNER JOIN
                         MasterStream ON Master_Class_Stream.Stre_Code = MasterStream.Stre_Code INNER JOIN
                         tbl_college INNER JOIN
                         Student ON tbl_college.ClgId = Student.ClgId INNER JOIN
                         Section ON Student.MCSID = Section.MCSID AND Student.Section = Section.SectionID ON Master_Class_Stream.Class_Stre_Code = Student.MCSID INNER JOIN
                         SubjectInfo ON Student.MCSID = SubjectInfo.MCSID AND Student.ClgId = SubjectInfo.ClgId
                         WHERE  (tbl_college.Clg_Code = '" + SchoolId + "') AND (Student.MCSID IN (" + ClassID + ")) AND (SubjectInfo.Sub_Code = '" + Subject + "')";

                    // Section "0" leaves all sections of the listed classes in the result.
                    if (Section != "0")
                        IUD.Query = IUD.Query + " AND (Section.SectionID IN (" + Section + ")) ";
                    DataTable dtSection = IUD.FetchToDataBase();
                    for (int i = 0; i < dtSection.Rows.Count; i++)
                    {
                        // In this branch the class and subject come from the query, so the Subject
                        // column gets SubjectId instead of the code sent in the header.
                        IUD.Query = "INSERT INTO UploadVideoByApp (SchoolId, ClassID, Section, Subject, VHWDate, Title,Hyperlink, FileName, FileEXT, VERSION, USER_ID, PHONE_NO, PASSWORD, User_Agent,Visibility) VALUES " +
                                    "('" + SchoolId + "','" + dtSection.Rows[i]["MCSID"].ToString() + "'," + dtSection.Rows[i]["SectionID"].ToString() + ",'" + dtSection.Rows[i]["SubjectId"].ToString() + "','" + Convert.ToDateTime(VHWDate).ToString("dd-MMM-yyyy") + "','" + VTitle + "','" + Hyperlink + "','" + FileName + "','" + FEXT + "','" + VERSION + "','" + USER_ID + "','" + PHONE_NO + "','" + PASSWORD + "','" + User_Agent + "','" + Visibility + "')";
                        IUD.Insert();
                    }
                }
                else
                {
                    // A single class with a single section gets exactly one row.
                    IUD.Query = "INSERT INTO UploadVideoByApp (SchoolId, ClassID, Section, Subject, VHWDate, Title,Hyperlink, FileName, FileEXT, VERSION, USER_ID, PHONE_NO, PASSWORD, User_Agent,Visibility) VALUES " +
                                            "('" + SchoolId + "','" + ClassID + "'," + Section + ",'" + Subject + "','" + Convert.ToDateTime(VHWDate).ToString("dd-MMM-yyyy") + "','" + VTitle + "','" + Hyperlink + "','" + FileName + "','" + FEXT + "','" + VERSION + "','" + USER_ID + "','" + PHONE_NO + "','" + PASSWORD + "','" + User_Agent + "','" + Visibility + "')";
                    IUD.Insert();
                }
                return true;
            }
            catch
            {
                // Any failure after the header stage, such as a bad date or a failed insert, ends
                // here.
                return false;
            }
        }
    }
}
