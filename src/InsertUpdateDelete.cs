/*
 * Runs SQL Server reads and writes over one connection per instance, taken from the conWellato
 * entry. Insert, Update, Delete and FetchToDataBase run whatever text the Query property holds,
 * with the parameters given. The marks, role and attendance methods build their own statements.
 * Each transactional method opens the connection and runs one command inside a local transaction.
 * It commits and returns the affected-row count as text, or rolls back and returns "0" on any
 * exception. The fields trans, a and cmd1 carry state between the steps of a call, so calls on one
 * instance must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Data.OleDb;
using System.Configuration;



public class InsertUpdateDelete
{   
        SqlCommand cmd1;
        /// <summary>
        /// Built with the instance and shared by every method, which opens and closes it within
        /// each call.
        /// </summary>
        SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["conWellato"].ConnectionString.ToString());
        /// <summary>
        /// The generic methods run this text. result_Insert and givrole overwrite it, so text set
        /// before calling them is lost.
        /// </summary>
        private string _Query = "";
        SqlDataAdapter da;
        DataTable dt;
        DataSet ds = new DataSet();
        /// <summary>
        /// Holds the affected-row count of the last transactional call, which is returned as text.
        /// </summary>
        int a;
        /// <summary>
        /// Keeps the last transaction begun, even after commit, so a later failure path can test
        /// whether it is still open.
        /// </summary>
        SqlTransaction trans;
               
		public InsertUpdateDelete()
		{
		}
		public string Query
		{
			get
			{
				return _Query;
			}
			set
			{
				_Query = value;
			}
		}
       /// <summary>
       /// Fill opens the connection when it is closed and closes it again afterwards, so no Open is
       /// needed. Exceptions from Fill reach the caller.
       /// </summary>
       public DataTable FetchToDataBase(params SqlParameter[] parameters)
        {
            SqlDataAdapter da = new SqlDataAdapter(Query,con);
            AddParameters(da.SelectCommand, parameters);
           
            DataTable dt = new DataTable();
            da.Fill(dt);
            return dt;
        }
       
       
		 /// <summary>
		 /// Returns 1 whenever the statement runs without an exception, even if it touched no rows.
		 /// Any exception is swallowed, the connection is closed and 0 is returned.
		 /// </summary>
		 public int Insert(params SqlParameter[] parameters)
		{
            int suc = 0;
			try
			{
                SqlCommand cmd = new SqlCommand(Query, con);
                AddParameters(cmd, parameters);
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                suc = 1;
			}
            catch (Exception)
			{
                con.Close();
			}
			return suc;
		}
		public int Update(params SqlParameter[] parameters)
		{
            int suc = 0;
			try
			{
                SqlCommand cmd = new SqlCommand(Query, con);
                AddParameters(cmd, parameters);
				// Open throws on a connection that is already open, while Close on a closed one
				// does nothing. Closing first therefore clears a connection left open by an
				// earlier call.
				con.Close();
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                suc = 1;
			}
            catch (Exception)
			{
                con.Close();
			}
			return suc;
		}
		/// <summary>
		/// Unlike Insert and Update, this returns nothing and lets exceptions reach the caller. The
		/// finally block still closes the connection.
		/// </summary>
		public void Delete(params SqlParameter[] parameters)
		{
            SqlCommand cmd = new SqlCommand(Query, con);
            AddParameters(cmd, parameters);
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
       
        // Adds the parameters to the command; a null value stands for the empty text that concatenating it gave.
        private static void AddParameters(SqlCommand cmd, SqlParameter[] parameters)
        {
            foreach (SqlParameter parameter in parameters)
            {
                cmd.Parameters.AddWithValue(parameter.ParameterName, parameter.Value ?? "");
            }
        }

        // Names a parameter for each value of a comma list (a value's quotes dropped), for an IN (...) clause,
        // and adds those parameters to the list given.
        public static string InList(string name, string list, List<SqlParameter> parameters)
        {
            string[] values = list.Split(',');
            string names = "";
            for (int i = 0; i < values.Length; i++)
            {
                // For name "@id" and list "'a', 'b'", the result is "@id0,@id1", with @id0 = a and
                // @id1 = b. An empty list still yields "@id0" with an empty value.
                names += (i == 0 ? "" : ",") + name + i;
                parameters.Add(new SqlParameter(name + i, values[i].Trim().Trim('\'')));
            }
            return names;
        }

        // Rolls back the last transaction begun, unless it was never begun or is already committed or rolled back.
        private void RollbackOpenTransaction()
        {
            if (trans != null && trans.Connection != null)
            {
                trans.Rollback();
            }
        }

        /// <summary>
        /// Accepts only letters, digits and underscores, and returns false for null. An empty
        /// string passes because the loop never runs. RTYPE is pasted into column and parameter
        /// names, so this keeps spaces, quotes and punctuation out of the SQL text.
        /// </summary>
        private static bool IsColumnSuffix(string value)
        {
            if (value == null)
            {
                return false;
            }
            foreach (char c in value)
            {
                if (!(char.IsLetterOrDigit(c) || c == '_'))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Saves one subject's marks for a student under the column set chosen by RTYPE. It updates
        /// the MARKS2 row matching the student, trimmed subject code, college and class, or inserts
        /// one if none exists. Both the lookup and the write run in one transaction. It returns the
        /// affected-row count as text, or "0".
        /// </summary>
        public string result_Insert(string MAXORAL, string OBTORAL, string CLASSID, string ACTIVITYMARKS, string OBTAINACTIVITY, string SCHOLARNO, string ROLLNO, string SUBCODE, string SUBNAME, string MAXMARKS, string OBTANMARKS, string PRACICALMARKS, string OBTAINPRACTICAL, string GRADE, string RESULT, string RTYPE, string RMONTH, string CLGID, string StuId, string Absent)
        {
            // A rejected suffix returns "0" before any connection or transaction is touched.
            if (!IsColumnSuffix(RTYPE))
            {
                return "0";
            }
            try
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                con.Open();
                trans = con.BeginTransaction();
                da = new SqlDataAdapter("SELECT *FROM MARKS2 Where StudentId= @StuId AND RTRIM(SUBCODE)=@SUBCODE and CLGID=@CLGID AND MCSID=@CLASSID ", con);
                da.SelectCommand.Parameters.AddWithValue("@StuId", StuId.Trim());
                da.SelectCommand.Parameters.AddWithValue("@SUBCODE", SUBCODE.Trim());
                da.SelectCommand.Parameters.AddWithValue("@CLGID", CLGID.Trim());
                da.SelectCommand.Parameters.AddWithValue("@CLASSID", CLASSID);
                DataTable dt = new DataTable();
                // SqlClient requires every command on a connection with a pending local
                // transaction to carry that transaction, so the lookup needs it as well.
                da.SelectCommand.Transaction = trans;
                da.Fill(dt);
                SqlCommand cmd;
                // One or more matching rows selects the update, which then writes to all of them.
                // No match selects the insert.
                if (dt.Rows.Count > 0)
                {

                    // With RTYPE "2" this sets MAXORAL2, OBTORAL2 and the rest of the suffixed
                    // columns. RMONTH has no suffix and is overwritten whatever the type.
                    Query = "Update  MARKS2 SET MAXORAL" + RTYPE + "=@MAXORAL" + RTYPE + ",OBTORAL" + RTYPE + "=@OBTORAL" + RTYPE + ", " +
                            "ACTIVITYMARKS" + RTYPE + "=@ACTIVITYMARKS" + RTYPE + ",OBTAINACTIVITY" + RTYPE + "=@OBTAINACTIVITY" + RTYPE + ", " +
                          "MAXMARKS" + RTYPE + "=@MAXMARKS" + RTYPE + ",OBTANMARKS" + RTYPE + "=@OBTANMARKS" + RTYPE + ",PRACICALMARKS" + RTYPE + "=@PRACICALMARKS" + RTYPE + ",OBTAINPRACTICAL" + RTYPE + "=@OBTAINPRACTICAL" + RTYPE + ",GRADE" + RTYPE + "=@GRADE" + RTYPE + ",RESULT" + RTYPE + "=@RESULT" + RTYPE + ",RMONTH=@RMONTH,RTYPE" + RTYPE + "=@RTYPE" + RTYPE + ", Absent" + RTYPE + "=@Absent" + RTYPE + "  Where  StudentId= @StudentId " +
                           "AND RTRIM(SUBCODE)=@SUBCODE and CLGID=@CLGID AND MCSID=@CLASSID ";

                }
                else
                {
                    Query = "INSERT INTO MARKS2  (MAXORAL" + RTYPE + ",OBTORAL" + RTYPE + ",ACTIVITYMARKS" + RTYPE + ",OBTAINACTIVITY" + RTYPE + ",SCHOLARNO, ROLLNO, SUBCODE, SUBNAME, MAXMARKS" + RTYPE + ", OBTANMARKS" + RTYPE + ",PRACICALMARKS" + RTYPE + ",OBTAINPRACTICAL" + RTYPE + ", GRADE" + RTYPE + ", RESULT" + RTYPE + ", RTYPE" + RTYPE + ",Absent" + RTYPE + ", RMONTH,MCSID,CLGID,StudentId)VALUES " +
                        "(@MAXORAL" + RTYPE + ",@OBTORAL" + RTYPE + ",@ACTIVITYMARKS" + RTYPE + ",@OBTAINACTIVITY" + RTYPE + ",@SCHOLARNO,@ROLLNO,@SUBCODE,@SUBNAME,@MAXMARKS" + RTYPE + ",@OBTANMARKS" + RTYPE + ",@PRACICALMARKS" + RTYPE + ",@OBTAINPRACTICAL" + RTYPE + ",@GRADE" + RTYPE + ",@RESULT" + RTYPE + ",@RTYPE" + RTYPE + ",@Absent" + RTYPE + ",@RMONTH,@CLASSID,@CLGID,@StuId)";
                }
                

                // One parameter set serves both statements. The update ignores @SCHOLARNO,
                // @ROLLNO, @SUBNAME and @StuId, and the insert ignores @StudentId.
                cmd = new SqlCommand(Query, con);

                cmd.Parameters.AddWithValue("@CLASSID", CLASSID);
                // Empty mark text becomes "0" so the numeric columns receive zero rather than
                // empty text.
                cmd.Parameters.AddWithValue("@ACTIVITYMARKS" + RTYPE, ACTIVITYMARKS == "" ? "0" : ACTIVITYMARKS);
                cmd.Parameters.AddWithValue("@OBTAINACTIVITY" + RTYPE, OBTAINACTIVITY == "" ? "0" : OBTAINACTIVITY);
                cmd.Parameters.AddWithValue("@MAXORAL" + RTYPE, MAXORAL == "" ? "0" : MAXORAL);
                cmd.Parameters.AddWithValue("@OBTORAL" + RTYPE, OBTORAL == "" ? "0" : OBTORAL);

                cmd.Parameters.AddWithValue("@SCHOLARNO", SCHOLARNO);
                cmd.Parameters.AddWithValue("@ROLLNO", ROLLNO);
                cmd.Parameters.AddWithValue("@SUBCODE", SUBCODE.Trim());
                cmd.Parameters.AddWithValue("@SUBNAME", SUBNAME);
                cmd.Parameters.AddWithValue("@MAXMARKS" + RTYPE, MAXMARKS == "" ? "0" : MAXMARKS);
                cmd.Parameters.AddWithValue("@OBTANMARKS" + RTYPE, OBTANMARKS == "" ? "0" : OBTANMARKS);
                cmd.Parameters.AddWithValue("@PRACICALMARKS" + RTYPE, PRACICALMARKS == "" ? "0" : PRACICALMARKS);
                cmd.Parameters.AddWithValue("@OBTAINPRACTICAL" + RTYPE, OBTAINPRACTICAL == "" ? "0" : OBTAINPRACTICAL);
                cmd.Parameters.AddWithValue("@RESULT" + RTYPE, RESULT);
                cmd.Parameters.AddWithValue("@RTYPE" + RTYPE, RTYPE);
                cmd.Parameters.AddWithValue("@GRADE" + RTYPE, GRADE);
                cmd.Parameters.AddWithValue("@Absent" + RTYPE, Absent);
                cmd.Parameters.AddWithValue("@RMONTH", RMONTH);
                // The inserted row keeps StuId as given, while the lookup and the update match on
                // the trimmed value.
                cmd.Parameters.AddWithValue("@StuId", StuId);
                cmd.Parameters.AddWithValue("@StudentId", StuId.Trim());
                cmd.Parameters.AddWithValue("@CLGID", CLGID);
                cmd.Transaction = trans;
                // Normally 1 for the insert. For the update it is the number of matching rows.
                a = cmd.ExecuteNonQuery();
                trans.Commit();
                con.Close();
            }
            catch (Exception)
            {
                // Reset because a is a field and could still hold an earlier call's count.
                a = 0;
                RollbackOpenTransaction();
                con.Close();
            }
            return a.ToString();
        }
        /// <summary>
        /// Rewrites the RTYPE-suffixed marks columns of the MARKS2 row identified by MAUTOID. The
        /// row must also match the trimmed subject code, college and class. It returns the
        /// updated-row count as text, so "0" means either no match or a failure.
        /// </summary>
        public string result_Update(string CLASSID, string MAXORAL, string OBTORAL, string ACTIVITYMARKS, string OBTAINACTIVITY, string SCHOLARNO, string ROLLNO, string SUBCODE, string SUBNAME, string MAXMARKS, string OBTANMARKS, string PRACICALMARKS, string OBTAINPRACTICAL, string GRADE, string RESULT, string RTYPE, string RMONTH, string CLGID, string MAUTOID, string Absent)
        {
            if (!IsColumnSuffix(RTYPE))
            {
                return "0";
            }
            try
            {
                cmd1 = new SqlCommand("Update  MARKS2 SET MAXORAL" + RTYPE + "=@MAXORAL" + RTYPE + ",OBTORAL" + RTYPE + "=@OBTORAL" + RTYPE + ", " +
                             "ACTIVITYMARKS" + RTYPE + "=@ACTIVITYMARKS" + RTYPE + ",OBTAINACTIVITY" + RTYPE + "=@OBTAINACTIVITY" + RTYPE + "," +
                           "MAXMARKS" + RTYPE + "=@MAXMARKS" + RTYPE + ",OBTANMARKS" + RTYPE + "=@OBTANMARKS" + RTYPE + ",PRACICALMARKS" + RTYPE + "=@PRACICALMARKS" + RTYPE + ",OBTAINPRACTICAL" + RTYPE + "=@OBTAINPRACTICAL" + RTYPE + ",GRADE" + RTYPE + "=@GRADE" + RTYPE + ",RESULT" + RTYPE + "=@RESULT" + RTYPE + ",RMONTH=@RMONTH,RTYPE" + RTYPE + "=@RTYPE" + RTYPE + ", Absent" + RTYPE + "=@Absent" + RTYPE + " Where MAUTOID=@MAUTOID " +
                           "AND RTRIM(SUBCODE)=@SUBCODE and CLGID=@CLGID AND MCSID=@CLASSID ", con);
               
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                con.Open();
                trans = con.BeginTransaction();
                // Empty class text becomes "0" here, so it matches only a class stored as 0.
                cmd1.Parameters.AddWithValue("@CLASSID", (CLASSID == "" ? "0" : CLASSID));
                cmd1.Parameters.AddWithValue("@ACTIVITYMARKS" + RTYPE, ACTIVITYMARKS == "" ? "0" : ACTIVITYMARKS);
                cmd1.Parameters.AddWithValue("@OBTAINACTIVITY" + RTYPE, OBTAINACTIVITY == "" ? "0" : OBTAINACTIVITY);
                cmd1.Parameters.AddWithValue("@MAXORAL" + RTYPE, MAXORAL == "" ? "0" : MAXORAL);
                cmd1.Parameters.AddWithValue("@OBTORAL" + RTYPE, OBTORAL == "" ? "0" : OBTORAL);

                cmd1.Parameters.AddWithValue("@SCHOLARNO", SCHOLARNO);
                cmd1.Parameters.AddWithValue("@ROLLNO", ROLLNO);
                cmd1.Parameters.AddWithValue("@SUBCODE", SUBCODE.Trim());
                cmd1.Parameters.AddWithValue("@SUBNAME", SUBNAME);
                cmd1.Parameters.AddWithValue("@MAXMARKS" + RTYPE, MAXMARKS == "" ? "0" : MAXMARKS);
                cmd1.Parameters.AddWithValue("@OBTANMARKS" + RTYPE, OBTANMARKS == "" ? "0" : OBTANMARKS);
                cmd1.Parameters.AddWithValue("@PRACICALMARKS" + RTYPE, PRACICALMARKS == "" ? "0" : PRACICALMARKS);
                cmd1.Parameters.AddWithValue("@OBTAINPRACTICAL" + RTYPE, OBTAINPRACTICAL == "" ? "0" : OBTAINPRACTICAL);
                cmd1.Parameters.AddWithValue("@GRADE" + RTYPE, GRADE);
                cmd1.Parameters.AddWithValue("@RESULT" + RTYPE, RESULT);
                cmd1.Parameters.AddWithValue("@RTYPE" + RTYPE, RTYPE);
                cmd1.Parameters.AddWithValue("@Absent" + RTYPE, Absent);
                cmd1.Parameters.AddWithValue("@RMONTH", RMONTH);
                cmd1.Parameters.AddWithValue("@MAUTOID", MAUTOID);
                cmd1.Parameters.AddWithValue("@CLGID", CLGID);
                cmd1.Transaction = trans;
                a = cmd1.ExecuteNonQuery();
                trans.Commit();
                con.Close();
            }
            catch
            {
                a = 0;
                RollbackOpenTransaction();
                con.Close();
            }
            return a.ToString();

        }
        /// <summary>
        /// Grants a user every form listed in tbl_form_master. For each form it inserts a
        /// tbl_user_form row and, when that insert succeeds, one tbl_user_formBtn row per button of
        /// that form. There is no transaction, so rows written before a failure stay in place.
        /// </summary>
        public void givrole(String id)
        {
            SqlDataAdapter da = new SqlDataAdapter("select * from tbl_form_master",con);
            DataTable dt = new DataTable();
            da.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    try
                    {
                        // Ensures the Open below does not throw on a connection left open.
                        if (con.State.ToString() == "Open")
                        {
                            con.Close();
                        }
                        Query = "INSERT INTO tbl_user_form(UserId, formid)" +
                                "VALUES (@UserId,@formid) ";
                        SqlCommand cmd = new SqlCommand(Query, con);
                        cmd.Parameters.AddWithValue("@UserId", id ?? "");
                        cmd.Parameters.AddWithValue("@formid", Convert.ToString(dt.Rows[i]["Formid"]));
                        con.Open();
                        int ok = cmd.ExecuteNonQuery();
                        if (ok != 0)
                        {
                            // Fill leaves an already open connection open, so the button inserts
                            // below can still run on it.
                            SqlDataAdapter da1 = new SqlDataAdapter("select * from tbl_button_master where formid=@formid", con);
                            da1.SelectCommand.Parameters.AddWithValue("@formid", Convert.ToString(dt.Rows[i]["Formid"]));
                            DataTable dt1 = new DataTable();
                            da1.Fill(dt1);
                            if (dt1.Rows.Count > 0)
                            {
                                for (int j = 0; j < dt1.Rows.Count; j++)
                                {
                                    Query = "INSERT INTO tbl_user_formBtn(UserId, formid,btn_id)" +
                                           "VALUES (@UserId,@formid,@btnid) ";
                                    SqlCommand cmd1 = new SqlCommand(Query, con);
                                    cmd1.Parameters.AddWithValue("@UserId", id ?? "");
                                    cmd1.Parameters.AddWithValue("@formid", Convert.ToString(dt.Rows[i]["Formid"]));
                                    cmd1.Parameters.AddWithValue("@btnid", Convert.ToString(dt1.Rows[j]["btnid"]));
                                    cmd1.ExecuteNonQuery();
                                }

                            }


                        }

                        con.Close();
                    }
                    catch
                    {
                        // A failure in one form skips that form's remaining buttons, and the loop
                        // continues with the next form.
                        con.Close();
                    }
                }

                
            }
        }
        /// <summary>
        /// Inserts one Attendance row in a transaction. The time argument fills the Time column. It
        /// returns "1" on success and "0" on any failure.
        /// </summary>
        public string attandance_Insert(string Class,string time, string Date, string AttendanceDate, string StudentId, string ClgId, string LogBy, string LogType, string type, string Status)
        {
            try
            {
                cmd1 = new SqlCommand("INSERT INTO Attendance(Class,  Date,  AttendanceDate, StudentId, Time, ClgId, LogBy, LogType, type,Status)" +
                             "values(@Class, @Date, @AttendanceDate, @StudentId, @Time, @ClgId, @LogBy, @LogType, @type,@Status)", con);
               
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                con.Open();
                trans = con.BeginTransaction();
                cmd1.Parameters.AddWithValue("@Status", Status);
                cmd1.Parameters.AddWithValue("@Class", Class);
                cmd1.Parameters.AddWithValue("@Time", time);
                cmd1.Parameters.AddWithValue("@AttendanceDate", AttendanceDate);
                cmd1.Parameters.AddWithValue("@StudentId", StudentId);
                cmd1.Parameters.AddWithValue("@Date", Date);
                cmd1.Parameters.AddWithValue("@ClgId", ClgId);
                cmd1.Parameters.AddWithValue("@LogBy", LogBy);
                cmd1.Parameters.AddWithValue("@LogType", LogType);
                cmd1.Parameters.AddWithValue("@type", type);
                cmd1.Transaction = trans;
                a = cmd1.ExecuteNonQuery();
                trans.Commit();
                con.Close();
            }
            catch (Exception)
            {
                a = 0;
                RollbackOpenTransaction();
                con.Close();
            }
            return a.ToString();

        }
        /// <summary>
        /// Inserts one EmpAttandance row. AtDate takes AttendanceDate, Ondate takes Date, and
        /// Session is derived from AttendanceDate. It returns the inserted-row count as text, or
        /// "0".
        /// </summary>
        public string teacher_attandance_Insert(string Department, string Date, string AttendanceDate, string TeacherId, string ClgId, string LogBy, string LogType, string type, string Status)
        {
            try
            {
                cmd1 = new SqlCommand("INSERT INTO EmpAttandance(Staffid,Deptid,AtDate,Session,Ondate,Status,ClgId,LogBy,Logtype,type)" +
                       "values(@TeacherId,@Department, @AttendanceDate,@Session, @Date, @Status, @ClgId, @LogBy, @LogType, @type)", con);
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                con.Open();
                trans = con.BeginTransaction();
                cmd1.Parameters.AddWithValue("@Status", Status);                
                cmd1.Parameters.AddWithValue("@Department", Department);
                // The academic session of the attendance day, April to March, such as 2022-2023.
                DateTime day = Convert.ToDateTime(AttendanceDate);
                // For 10 Apr 2023 the month is 4 or later, giving sessionYear 2023 and the session
                // "2023-2024". Text that cannot be parsed as a date throws, and the method returns
                // "0".
                int sessionYear = day.Month >= 4 ? day.Year : day.Year - 1;
                cmd1.Parameters.AddWithValue("@Session", sessionYear + "-" + (sessionYear + 1));
                cmd1.Parameters.AddWithValue("@AttendanceDate", AttendanceDate);
                cmd1.Parameters.AddWithValue("@TeacherId", TeacherId);
                cmd1.Parameters.AddWithValue("@Date", Date);
                cmd1.Parameters.AddWithValue("@ClgId", ClgId);
                cmd1.Parameters.AddWithValue("@LogBy", LogBy);
                cmd1.Parameters.AddWithValue("@LogType", LogType);
                cmd1.Parameters.AddWithValue("@type", type);
                cmd1.Transaction = trans;
                a = cmd1.ExecuteNonQuery();
                trans.Commit();
                con.Close();
            }
            catch (Exception)
            {
                a = 0;
                RollbackOpenTransaction();
                con.Close();
            }
            return a.ToString();

        }
        /// <summary>
        /// Sets Status and AttendanceDate on the Attendance rows for the student, class, college
        /// and type whose stored date falls on the same calendar day as AttendanceDate. It returns
        /// the count of rows changed, so "0" can also mean no row matched.
        /// </summary>
        public string attandance_Update(string Class, string Date, string AttendanceDate, string StudentId, string time, string ClgId, string LogBy, string LogType, string type, string Status)
        {
            try
            {
                cmd1 = new SqlCommand("update Attendance set Status=@Status, AttendanceDate = @AttendanceDate where  Class=@Class  and Cast(AttendanceDate as date)=@AttendanceDay and StudentId=@StudentId  and ClgId= @ClgId and  type=@types", con);
                // For 5 March 2024 this gives "05-Mar-2024", which SQL Server converts to a date
                // for the comparison. The month abbreviation comes from the current culture. A
                // parse failure here happens before the connection opens, so the rollback check
                // sees only the previous, already finished transaction.
                string attendanceDay = Convert.ToDateTime(AttendanceDate).ToString("dd-MMM-yyyy");
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                con.Open();
                trans = con.BeginTransaction();
                cmd1.Parameters.AddWithValue("@Status", Status);
                cmd1.Parameters.AddWithValue("@Class", Class);

                // @Date, @LogBy and @LogType are added although the statement does not use them.
                cmd1.Parameters.AddWithValue("@Date", Date);
                cmd1.Parameters.AddWithValue("@AttendanceDate", AttendanceDate ?? "");
                cmd1.Parameters.AddWithValue("@AttendanceDay", attendanceDay);

                cmd1.Parameters.AddWithValue("@StudentId", StudentId);

                cmd1.Parameters.AddWithValue("@ClgId", ClgId);
                cmd1.Parameters.AddWithValue("@LogBy", LogBy);
                cmd1.Parameters.AddWithValue("@LogType", LogType);
                cmd1.Parameters.AddWithValue("@types", type);

                cmd1.Transaction = trans;
                a = cmd1.ExecuteNonQuery();
                trans.Commit();
                con.Close();
            }
            catch
            {
                a = 0;
                RollbackOpenTransaction();
                con.Close();
            }
            return a.ToString();
        }
        /// <summary>
        /// Sets Status, type and AtDate on the EmpAttandance rows for the teacher, department and
        /// college dated on the same calendar day as AttendanceDate. It returns the count changed
        /// as text, or "0".
        /// </summary>
        public string teacher_attandance_Update(string Department, string Date, string AttendanceDate, string TeacherId, string ClgId, string LogBy, string LogType, string type, string Status)
        {
            try
            {
                cmd1 = new SqlCommand("update EmpAttandance set Status=@Status,type=@types,AtDate = @AttendanceDate where  Deptid=@Department  and Cast(AtDate as date)=@AttendanceDay and StaffId=@TeacherId  and ClgId= @ClgId", con);
                string attendanceDay = Convert.ToDateTime(AttendanceDate).ToString("dd-MMM-yyyy");
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                con.Open();
                trans = con.BeginTransaction();
                cmd1.Parameters.AddWithValue("@Status", Status);
                cmd1.Parameters.AddWithValue("@Department", Department);

                cmd1.Parameters.AddWithValue("@Date", Date);
                cmd1.Parameters.AddWithValue("@AttendanceDate", AttendanceDate ?? "");
                cmd1.Parameters.AddWithValue("@AttendanceDay", attendanceDay);

                cmd1.Parameters.AddWithValue("@TeacherId", TeacherId);

                cmd1.Parameters.AddWithValue("@ClgId", ClgId);
                cmd1.Parameters.AddWithValue("@LogBy", LogBy);
                cmd1.Parameters.AddWithValue("@LogType", LogType);
                cmd1.Parameters.AddWithValue("@types", type);
                
                cmd1.Transaction = trans;
                a = cmd1.ExecuteNonQuery();
                trans.Commit();
                con.Close();
            }
            catch (Exception)
            {
                a = 0;
                RollbackOpenTransaction();
                con.Close();
            }
            return a.ToString();
        }
        /// <summary>
        /// Deletes the Attendance rows for the student, class, college and type on the given day.
        /// It returns the count deleted as text, so "0" covers both no match and failure.
        /// </summary>
        public string attandance_Delete(string Course, string AttendanceDate, string StudentId, string ClgId, string type)
        {
            try
            {
                // Style 103 reads the parameter text as day/month/year, so "05/03/2024" means 5
                // March 2024.
                cmd1 = new SqlCommand("delete from Attendance  where  Class=@Class and convert(date,AttendanceDate,103)=convert(Date, @AttendanceDate,103)" +
                              "and StudentId=@StudentId  and ClgId= @ClgId and  type=@types", con);
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                con.Open();
                trans = con.BeginTransaction();
                cmd1.Parameters.AddWithValue("@Class", Course);
                cmd1.Parameters.AddWithValue("@AttendanceDate", AttendanceDate);

                cmd1.Parameters.AddWithValue("@StudentId", StudentId);

                cmd1.Parameters.AddWithValue("@ClgId", ClgId);
                cmd1.Parameters.AddWithValue("@types", type);

                cmd1.Transaction = trans;
                a = cmd1.ExecuteNonQuery();
                trans.Commit();
                con.Close();
            }
            catch
            {
                a = 0;
                RollbackOpenTransaction();
                con.Close();
            }
            return a.ToString();
        }
}
