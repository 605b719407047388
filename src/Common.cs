/*
 * Sets the val column of the Initialization row whose initial matches the given text to the NewNo
 * property, stamped with the current local time. NewNo must be set before UpdateInitilation is
 * called. The connection opens for each call and is closed in finally even when the update fails,
 * and the failure still reaches the caller.
 */
using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Configuration;

public class Common
{
	/// <summary>
	/// The connection string is read when the object is built, so a missing
	/// OnlineCasinoMkConnectionString entry makes the constructor throw.
	/// </summary>
	private SqlConnection con = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["OnlineCasinoMkConnectionString"].ToString());
    InsertUpdateDelete IUD = new InsertUpdateDelete();
    private string _InitialValue = "";
    private string _Purpose = "";
    private string _NewNo = "";
   

	public Common()
	{
	}
    public string InitialValue
    {
        get { return _InitialValue; }
        set { _InitialValue = value; }
    }
    public string Purpose
    {
        get { return _Purpose; }
        set { _Purpose = value; }
    }
    public string NewNo
    {
        get { return _NewNo; }
        set { _NewNo = value; }
    }
    public void UpdateInitilation(string p_initialvalue)
    {
        SqlCommand cmd = new SqlCommand("update Initialization set val=@val,RecTimeStamp=@RecTimeStamp where initial=@initial", con);
        cmd.Parameters.AddWithValue("@Initial", p_initialvalue);
        cmd.Parameters.AddWithValue("@val", NewNo);
        cmd.Parameters.AddWithValue("@RecTimeStamp", DateTime.Now);
        con.Open();
        try
        {
            cmd.ExecuteNonQuery();
        }
        finally
        {
            con.Close();
        }
    }
}
