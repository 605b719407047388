/*
 * Records a student fee receipt as a ledger voucher through one stored procedure. The procedure is
 * called with the action "Insert" and group and child values that are fixed for every fee voucher.
 * The call runs inside a local transaction and returns the count ExecuteNonQuery reports as text,
 * or "0" after rolling back on any exception.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
public class LedgerVoucher
{
    SqlConnection con;
    SqlDataAdapter da;
    DataTable dt;
    SqlTransaction trans;
    int a;
    DataSet ds = new DataSet();
    string qry = "";
    public LedgerVoucher()
    {
        try
        {
             // Any failure while reading the conWellato entry is swallowed, leaving con null.
             con = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["conWellato"].ConnectionString.ToString());
        }
        catch
        {
        }    
    }	

    /// <summary>
    /// The scholar, student and fee-deposit identifiers tie the voucher to the fee record. The
    /// staff and salary parameters are sent as 0 because this voucher concerns no staff member.
    /// </summary>
    public string VoucherInsertByStudentFee(int clgid, string scholarnum, int studentid, int feedepositmasterAutoid, int vouchnum, DateTime vouchDate, float vouchamt, int amttypid, string amttypnam, bool amtpaid, string bankid, string bankname, string bankcode, string branchid, string branchname, string cheqnum, string cheqDate, int cheqstatusid, string cheqstatus, string cheqrmrk,int enterbyusrid)
        {
            try
            {
         SqlCommand cmd = new SqlCommand("SP_E_LedgerTrans_InsUpdSelDel_ByClgIDSessionVoucherNum",con);
         cmd.CommandType = System.Data.CommandType.StoredProcedure;

         //---------------
         //Ledger--Voucher--Transactions
         //---------------	
         //----Voucher-Masters--
         cmd.Parameters.AddWithValue("@ledgertransid", "");
         // These five values are constants passed unchanged on every call.
         cmd.Parameters.AddWithValue("@typid", "101");
         cmd.Parameters.AddWithValue("@grpid", "AB9DEC70");
         cmd.Parameters.AddWithValue("@grpnam", "Child Care Fees");
         cmd.Parameters.AddWithValue("@childid", "C05130D7");
         cmd.Parameters.AddWithValue("@childnam", "Grade School Fees");
         cmd.Parameters.AddWithValue("@clgid", clgid);

         //----Scholar-----
         cmd.Parameters.AddWithValue("@scholarno", scholarnum);
         cmd.Parameters.AddWithValue("@studentid", studentid);
         cmd.Parameters.AddWithValue("@feedepositmstid", feedepositmasterAutoid);

         //----Staff-------
         cmd.Parameters.AddWithValue("@staffid", 0);
         // Zero stands for no salary record.
         cmd.Parameters.AddWithValue("@sallaryid",0);

         //----Voucher
         cmd.Parameters.AddWithValue("@vouchnum", vouchnum);
         cmd.Parameters.AddWithValue("@vouchnarr", "Student Fee Receive");
         // The voucher date goes as a DateTime, while the cheque date below is passed as text.
         cmd.Parameters.AddWithValue("@vouchdat",vouchDate);
         cmd.Parameters.AddWithValue("@vouchamt", vouchamt);
         cmd.Parameters.AddWithValue("@amttypid", amttypid);
         cmd.Parameters.AddWithValue("@amttyp", amttypnam);
         cmd.Parameters.AddWithValue("@amtpaid",amtpaid);

         //----Narration--
         cmd.Parameters.AddWithValue("@paidnarr","");

         //----Bank
         cmd.Parameters.AddWithValue("@bankid", bankid);
         cmd.Parameters.AddWithValue("@banknam", bankname);
         cmd.Parameters.AddWithValue("@bankcod",bankcode);
         cmd.Parameters.AddWithValue("@branchid",branchid);
         cmd.Parameters.AddWithValue("@branchnam",branchname);

         //----Cheque
         cmd.Parameters.AddWithValue("@cheqnum",cheqnum);
         // Cheque fields are passed as given, whatever the payment type.
         cmd.Parameters.AddWithValue("@cheqdat",cheqDate);
         cmd.Parameters.AddWithValue("@cheqstsid",cheqstatusid);
         cmd.Parameters.AddWithValue("@cheqsts",cheqstatus);
         cmd.Parameters.AddWithValue("@cheqrmk",cheqrmrk);

         ////----Entry Usr ID
         cmd.Parameters.AddWithValue("@Entrbyid", enterbyusrid);

         ////----Operation Action-----
         cmd.Parameters.AddWithValue("@Action", "Insert");

         // Open throws on a connection that is already open, so one left open by an earlier call
         // is closed first.
         if (con.State == ConnectionState.Open)
         {
             con.Close();
         }
         con.Open();
         trans = con.BeginTransaction();
         cmd.Transaction = trans;
         // ExecuteNonQuery returns the rows the procedure reports, which is -1 when the procedure
         // sets NOCOUNT on.
         a = cmd.ExecuteNonQuery();
         trans.Commit();
         con.Close();
              }
              catch (Exception)
              {
                  // Reset because a is a field and could hold an earlier call's count.
                  a = 0;
                  // Only a transaction still open can be rolled back.
                  if (trans != null && trans.Connection != null)
                  {
                      trans.Rollback();
                  }
                  con.Close();
              }
            return a.ToString();
        }
    
   
    
}
