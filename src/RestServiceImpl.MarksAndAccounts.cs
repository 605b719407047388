/*
 * Serves REST endpoints over SQL Server for reading and saving subject-wise marks, listing
 * students, texting a forgotten password, setting the auto-update flag, and reading, creating or
 * editing mobile sign-up profiles. Most endpoints build a SQL string, store it in the shared
 * IUD.Query, and then call FetchToDataBase, Insert or Update, so each assignment must come
 * directly before the call it feeds. Marks make a round trip. GetSubjectWiseMarks returns rows
 * holding maximum marks, obtained marks and MAUTOID. PostSubjectWiseMarks takes those rows back,
 * grades each through Grade, and inserts or updates each one depending on MAUTOID. Both read
 * endpoints first turn a ten-character SchoolId into a college code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;

namespace RestService
{
    public partial class RestServiceImpl : IRestServiceImpl
    {
        SqlConnection con = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["conWellato"].ToString());
        /// <summary>
        /// Shared by the endpoints below, which overwrite its Query before each fetch, insert or
        /// update; PostSubjectWiseMarks instead calls its result_Insert and result_Update helpers
        /// directly.
        /// </summary>
        InsertUpdateDelete IUD
            = new InsertUpdateDelete();

        /// <summary>
        /// Returns true only when every character is a Unicode letter or digit, so spaces, commas,
        /// quotes and punctuation make it false; an empty string returns true because the loop
        /// never runs. GetSubjectWiseMarks relies on it before splicing a term id into column
        /// names: "2" passes and becomes OBTANMARKS2, while " 2" fails because of its space.
        /// </summary>
        private static bool IsPlainToken(string value)
        {
            foreach (char ch in value)
            {
                if (!char.IsLetterOrDigit(ch))
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Returns students' marks for one school across one or more terms, optionally narrowed by
        /// comma-separated subject, class and section lists; a value of "0" for any of these means
        /// no filter. All rows are flattened into the SubjectWiseStudentList of a single result
        /// object, one entry per student, subject and term, ready to be edited and sent back to
        /// PostSubjectWiseMarks.
        /// </summary>
        [WebInvoke(Method = "GET",
                        ResponseFormat = WebMessageFormat.Json,
                        BodyStyle = WebMessageBodyStyle.Bare,
                        UriTemplate = "GetSubjectWiseMarks/SchoolId={SchoolId},ClassID={ClassID},Section={Section},TermId={TermId},SubjectId={SubjectId}")]

        public A_MarksUpdateSubjectWise[] GetSubjectWiseMarks(string SchoolId, string ClassID, string Section, string TermId, string SubjectId)
        {
            System.Data.DataTable dt = new System.Data.DataTable();

            List<A_MarksUpdateSubjectWise> Marks = new List<A_MarksUpdateSubjectWise>();
            // A ten-character SchoolId is treated as an Employee user name and replaced by that
            // employee's college Clg_Code; when no employee matches, the value is used unchanged.
            if (SchoolId.Length == 10)
            {

                IUD.Query = "SELECT tbl_college.Clg_Code FROM Employee INNER JOIN tbl_college ON Employee.ClgId = tbl_college.ClgId WHERE (Employee.UserName = '" + EscapeSqlLiteral(SchoolId) + "')";
                System.Data.DataTable dtClgCode = IUD.FetchToDataBase();

                if (dtClgCode.Rows.Count > 0)
                {
                    SchoolId = dtClgCode.Rows[0]["Clg_Code"].ToString();
                }
            }

            string Query = "";
            // Each comma-separated term becomes its own SELECT, and the SELECTs are chained with
            // UNION; a TermId of "0" leaves Query empty so the early return below fires.
            if (TermId != "0")
            {
                string[] strterm = TermId.Split(',');
                for (int i = 0; i < strterm.Length; i++)
                {
                    // Blank entries, and entries with any character other than a letter or digit
                    // (including surrounding spaces), are skipped silently; for example "1,,2"
                    // gives two SELECTs, while "1, 2" gives only the one for "1".
                    if (strterm[i].Trim() != "" && IsPlainToken(strterm[i]))
                    {
                        if (Query != "")
                        {
                            // UNION also drops identical rows, so a term listed twice, as in
                            // "1,1", yields one set of rows rather than two.
                            Query = Query + " UNION ";
                        }
                        // The term id is spliced into column names, so each branch reads that
                        // term's columns (term 2 reads OBTANMARKS2, Marks2 and so on) and renames
                        // them to fixed aliases, which keeps every UNION branch the same shape.
                        // ISNULL turns missing obtained marks into 0 and a missing Absent into
                        // '1'. The LEFT JOIN on MARKS2 keeps students with no saved marks, and
                        // their MAUTOID comes back as 0.
                        Query = Query + "SELECT Student.StudentId, Student.ScholarNo, ISNULL(Student.Roll_No, 0) AS Roll_No, Student.Student_name,Student.Fathers_Name as Father_name,  " +
                            "ISNULL(MARKS2.OBTANMARKS" + strterm[i] + ", 0) AS OBTANMARKS, ISNULL(MARKS2.OBTORAL" + strterm[i] + ", 0) AS OBTORAL,  " +
                            "ISNULL(MARKS2.OBTAINPRACTICAL" + strterm[i] + ", 0) AS OBTAINPRACTICAL, ISNULL(MARKS2.OBTAINACTIVITY" + strterm[i] + ", 0) AS OBTAINACTIVITY,  " +
                            "ISNULL(MARKS2.Absent" + strterm[i] + ", '1') AS Absent, ISNULL(MARKS2.MAUTOID, 0) AS MAUTOID, MasterSubject.SubCode,   MasterSubject.SubName,  " +
                            "SubjectInfo.Marks" + strterm[i] + " as marks,SubjectInfo.PracticalMarks" + strterm[i] + " as pmarks,isnull(SubjectInfo.ActivityMarks" + strterm[i] + ", 0) as Acmarks,  " +
                            "isnull(SubjectInfo.Oralmarks" + strterm[i] + ", 0) as Oralmarks,SubjectInfo.SubjectName,MasterSubject.Rank, Student.MCSID,Student.Section," + strterm[i] + " as termId, MCS.CLASS_NAME as ClassName,SEC.SectionName " +
                            "FROM Student INNER JOIN Master_Class_Stream(NOLOCK) MCS ON MCS.Class_Stre_Code = Student.MCSID INNER JOIN Section(NOLOCK) SEC ON SEC.MCSID = Student.MCSID " +
                            "AND SEC.SectionID = Student.Section INNER JOIN SubjectInfo ON Student.MCSID = SubjectInfo.MCSID AND Student.ClgId = SubjectInfo.ClgId  " +
                            "INNER JOIN MasterSubject ON SubjectInfo.Sub_Code = MasterSubject.SubCode  " +
                            "LEFT OUTER JOIN MARKS2 ON SubjectInfo.Sub_Code = MARKS2.SUBCODE AND Student.StudentId = MARKS2.StudentId AND SubjectInfo.MCSID = MARKS2.MCSID AND SubjectInfo.ClgId = MARKS2.CLGID " +
                            " WHERE Student.DeActivate = 'P' and Student.ClgId = '" + EscapeSqlLiteral(SchoolId) + "'";


                        // These filters are appended inside the term loop, right after the current
                        // branch's WHERE, so every UNION branch carries its own copy. Each list is
                        // trimmed item by item, passed through EscapeSqlLiteral, quoted and
                        // joined; for example SubjectId "M1, E2" becomes the IN items 'M1','E2'.
                        if (SubjectId != "0")
                        {
                            string[] sourceSubject = SubjectId.Split(',');
                            string sourceSubject1 = "";
                            for (int j = 0; j < sourceSubject.Length; j++)
                            {
                                if (sourceSubject[j].Trim() != "")
                                {
                                    sourceSubject1 = sourceSubject1 + (sourceSubject1 == "" ? "" : ",") + "'" + EscapeSqlLiteral(sourceSubject[j].Trim()) + "'";
                                }
                            }
                            Query = Query + " AND SubjectInfo.Sub_Code in(" + sourceSubject1 + ")";
                        }


                        if (ClassID != "0")
                        {
                            string[] sourceClass = ClassID.Split(',');
                            string sourceClass1 = "";
                            for (int j = 0; j < sourceClass.Length; j++)
                            {
                                if (sourceClass[j].Trim() != "")
                                {
                                    sourceClass1 = sourceClass1 + (sourceClass1 == "" ? "" : ",") + "'" + EscapeSqlLiteral(sourceClass[j].Trim()) + "'";
                                }
                            }
                            Query = Query + " AND Student.MCSID in(" + sourceClass1 + ")";
                        }

                        if (Section != "0")
                        {
                            string[] sourceSection = Section.Split(',');
                            string sourceSection1 = "";
                            for (int j = 0; j < sourceSection.Length; j++)
                            {
                                if (sourceSection[j].Trim() != "")
                                {
                                    sourceSection1 = sourceSection1 + (sourceSection1 == "" ? "" : ",") + "'" + EscapeSqlLiteral(sourceSection[j].Trim()) + "'";
                                }
                            }
                            Query = Query + " AND Student.Section in(" + sourceSection1 + ")";
                        }
                    }
                }
            }

            if (Query == "")
            {
                // No term to read: the same empty list as a term with no students.
                return new A_MarksUpdateSubjectWise[] { new A_MarksUpdateSubjectWise { SubjectWiseStudentList = new List<A_SubjectWiseStudentList>() } };
            }
            // Wrapping the union as derived table x lets one ORDER BY sort rows from all term
            // branches together: by roll number as an integer, then by subject Rank. A NULL roll
            // number arrives as 0 and so sorts first.
            Query = "select x.* from (" + Query + ") x order by Cast(x.Roll_No As int), x.Rank";
            IUD.Query = Query;
            System.Data.DataTable dt1 = IUD.FetchToDataBase();

            // All rows go into this one object, so the returned array always has exactly one
            // element; SchoolId is filled only when at least one row came back.
            A_MarksUpdateSubjectWise std = new A_MarksUpdateSubjectWise();
            std.SubjectWiseStudentList = new List<A_SubjectWiseStudentList>();
            if (dt1.Rows.Count > 0)
            {
                std.SchoolId = SchoolId;
            }
            for (int i = 0; i < dt1.Rows.Count; i++)
            {
                A_SubjectWiseStudentList stu = new A_SubjectWiseStudentList();
                stu.ClassId = dt1.Rows[i]["MCSID"].ToString();
                stu.Section = dt1.Rows[i]["Section"].ToString();
                stu.TermId = dt1.Rows[i]["termId"].ToString();
                stu.SubjectId = dt1.Rows[i]["SubCode"].ToString();
                stu.SubjectName = dt1.Rows[i]["SubjectName"].ToString();
                // A DBNull column gives "" through ToString, which is mapped to "0" before
                // Int32.Parse. The marks and pmarks columns are not ISNULL-wrapped in the SQL, so
                // this is where their nulls become 0; any stored value must be a whole number for
                // Int32.Parse.
                stu.Max_Obt = Int32.Parse(dt1.Rows[i]["marks"].ToString() == "" ? "0" : dt1.Rows[i]["marks"].ToString());
                stu.Max_Pra = Int32.Parse(dt1.Rows[i]["pmarks"].ToString() == "" ? "0" : dt1.Rows[i]["pmarks"].ToString());
                stu.Max_Act = Int32.Parse(dt1.Rows[i]["Acmarks"].ToString() == "" ? "0" : dt1.Rows[i]["Acmarks"].ToString());
                stu.Max_Orl = Int32.Parse(dt1.Rows[i]["Oralmarks"].ToString() == "" ? "0" : dt1.Rows[i]["Oralmarks"].ToString());
                // Kept as text; PostSubjectWiseMarks treats "0", which the SQL returns when no
                // MARKS2 row exists, as a row to insert rather than update.
                stu.MAUTOID = dt1.Rows[i]["MAUTOID"].ToString();
                stu.StudentId = dt1.Rows[i]["StudentId"].ToString();
                stu.ScholarNo = dt1.Rows[i]["ScholarNo"].ToString();
                stu.StudentName = dt1.Rows[i]["Student_name"].ToString();
                stu.FatherName = dt1.Rows[i]["Father_name"].ToString();
                stu.RollNo = dt1.Rows[i]["Roll_No"].ToString();
                stu.Obt = Int32.Parse(dt1.Rows[i]["OBTANMARKS"].ToString() == "" ? "0" : dt1.Rows[i]["OBTANMARKS"].ToString());
                stu.Pra = Int32.Parse(dt1.Rows[i]["OBTAINPRACTICAL"].ToString() == "" ? "0" : dt1.Rows[i]["OBTAINPRACTICAL"].ToString());
                stu.Act = Int32.Parse(dt1.Rows[i]["OBTAINACTIVITY"].ToString() == "" ? "0" : dt1.Rows[i]["OBTAINACTIVITY"].ToString());
                stu.Orl = Int32.Parse(dt1.Rows[i]["OBTORAL"].ToString() == "" ? "0" : dt1.Rows[i]["OBTORAL"].ToString());
                // Carries the stored Absent value, or '1' when the student has no MARKS2 row for
                // this subject.
                stu.Status = dt1.Rows[i]["Absent"].ToString();
                stu.ClassName = dt1.Rows[i]["ClassName"].ToString();
                stu.SectionName = dt1.Rows[i]["SectionName"].ToString();
                std.SubjectWiseStudentList.Add(stu);
            }

            Marks.Add(std);
            return Marks.ToArray();
        }


        /// <summary>
        /// Saves each posted student row in list order and reports Success only when every insert
        /// or update returned something other than "0". The loop never stops early, so all rows are
        /// attempted even after a failure. An empty list gives Saved 0, which equals Count 0, and
        /// so reports Success.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare,
                      ResponseFormat = WebMessageFormat.Json,
                      RequestFormat = WebMessageFormat.Json,
                       UriTemplate = "PostSubjectWiseMarks")]

        public Success PostSubjectWiseMarks(A_MarksUpdateSubjectWise Stu_MarksUpdate)
        {
            HttpRequestMessageProperty httpRequest = OperationContext.Current.IncomingMessageProperties[HttpRequestMessageProperty.Name] as HttpRequestMessageProperty;
            int headersCount = httpRequest.Headers.Count;
            int contentLength = Int32.Parse(httpRequest.Headers["Content-Length"] ?? "0");
            Success suc = new Success();

            // Counts rows whose insert or update call returned anything other than "0".
            int Saved = 0;
            for (int i = 0; i < Stu_MarksUpdate.SubjectWiseStudentList.Count; i++)
            {
                // Grade returns a flag character followed by the grade text, for example "0A2".
                // The calls below split it into Substring(1) = "A2" and Substring(0,1) = "0" and
                // pass the two parts as separate arguments.
                string ResultGrade = Grade(Stu_MarksUpdate.SubjectWiseStudentList[i].Max_Obt.ToString(), Stu_MarksUpdate.SubjectWiseStudentList[i].Max_Pra.ToString(), Stu_MarksUpdate.SubjectWiseStudentList[i].Max_Act.ToString(), Stu_MarksUpdate.SubjectWiseStudentList[i].Max_Orl.ToString(), Stu_MarksUpdate.SubjectWiseStudentList[i].Obt.ToString(), Stu_MarksUpdate.SubjectWiseStudentList[i].Pra.ToString(), Stu_MarksUpdate.SubjectWiseStudentList[i].Act.ToString(), Stu_MarksUpdate.SubjectWiseStudentList[i].Orl.ToString());

                // A MAUTOID of "0" marks a row with no saved record, so it is inserted and keyed
                // by StudentId; any other value is passed to result_Update as the record to
                // change. The two helpers take ClassId at different positions, so argument order
                // must follow each signature.
                if (Stu_MarksUpdate.SubjectWiseStudentList[i].MAUTOID == "0")
                {
                    // DateTime.Now.ToString("MMM") passes the abbreviated name of the current
                    // month in the server's current culture.
                    Saved += IUD.result_Insert(Stu_MarksUpdate.SubjectWiseStudentList[i].Max_Orl.ToString(), Stu_MarksUpdate.SubjectWiseStudentList[i].Orl.ToString(), Stu_MarksUpdate.SubjectWiseStudentList[i].ClassId, Stu_MarksUpdate.SubjectWiseStudentList[i].Max_Act.ToString(), Stu_MarksUpdate.SubjectWiseStudentList[i].Act.ToString(), Stu_MarksUpdate.SubjectWiseStudentList[i].ScholarNo, Stu_MarksUpdate.SubjectWiseStudentList[i].RollNo, Stu_MarksUpdate.SubjectWiseStudentList[i].SubjectId, Stu_MarksUpdate.SubjectWiseStudentList[i].SubjectName, Stu_MarksUpdate.SubjectWiseStudentList[i].Max_Obt.ToString(), Stu_MarksUpdate.SubjectWiseStudentList[i].Obt.ToString(), Stu_MarksUpdate.SubjectWiseStudentList[i].Max_Pra.ToString(), Stu_MarksUpdate.SubjectWiseStudentList[i].Pra.ToString(), ResultGrade.Substring(1), ResultGrade.Substring(0, 1), Stu_MarksUpdate.SubjectWiseStudentList[i].TermId, DateTime.Now.ToString("MMM"), Stu_MarksUpdate.SchoolId, Stu_MarksUpdate.SubjectWiseStudentList[i].StudentId, Stu_MarksUpdate.SubjectWiseStudentList[i].Status) != "0" ? 1 : 0;
                }
                else
                {
                    Saved += IUD.result_Update(Stu_MarksUpdate.SubjectWiseStudentList[i].ClassId, Stu_MarksUpdate.SubjectWiseStudentList[i].Max_Orl.ToString(), Stu_MarksUpdate.SubjectWiseStudentList[i].Orl.ToString(), Stu_MarksUpdate.SubjectWiseStudentList[i].Max_Act.ToString(), Stu_MarksUpdate.SubjectWiseStudentList[i].Act.ToString(), Stu_MarksUpdate.SubjectWiseStudentList[i].ScholarNo, Stu_MarksUpdate.SubjectWiseStudentList[i].RollNo, Stu_MarksUpdate.SubjectWiseStudentList[i].SubjectId, Stu_MarksUpdate.SubjectWiseStudentList[i].SubjectName, Stu_MarksUpdate.SubjectWiseStudentList[i].Max_Obt.ToString(), Stu_MarksUpdate.SubjectWiseStudentList[i].Obt.ToString(), Stu_MarksUpdate.SubjectWiseStudentList[i].Max_Pra.ToString(), Stu_MarksUpdate.SubjectWiseStudentList[i].Pra.ToString(), ResultGrade.Substring(1), ResultGrade.Substring(0, 1), Stu_MarksUpdate.SubjectWiseStudentList[i].TermId, DateTime.Now.ToString("MMM"), Stu_MarksUpdate.SchoolId, Stu_MarksUpdate.SubjectWiseStudentList[i].MAUTOID, Stu_MarksUpdate.SubjectWiseStudentList[i].Status) != "0" ? 1 : 0;
                }


            }
            // A partial count fails the whole response, although rows already written in this loop
            // are not undone here.
            if (Saved < Stu_MarksUpdate.SubjectWiseStudentList.Count)
            {
                suc.Status = "Faild";
                suc.Message = "Marks Not Saved For Every Student";
                return suc;
            }
            suc.Status = "Success";
            suc.Message = "Update Marks Successfully";
            return suc;
        }

        /// <summary>
        /// Computes the obtained percentage over the four maximum and four obtained parts and
        /// returns a flag character ('0' or '1') followed by a grade. Bands use strict
        /// greater-than, so exactly 90 gives "0A2". For example, maximum 80+20+0+0 and obtained
        /// 70+15+0+0 give 85 and so "0A2". Between 30 and 40 the flag splits at 33: 32.5 gives "1D"
        /// and 33 gives "0D". A conversion error, or a zero total that makes the decimal division
        /// throw, is swallowed and leaves "1E2".
        /// </summary>
        protected string Grade(string Max_Obt , string Max_Pra, string Max_Act, string Max_Orl, string Obt_Obt, string Obt_Pra, string Obt_Act, string Obt_Orl)
        {
            string ResultGrade = "1E2";
            try
            {
                int TotalMarks = Convert.ToInt32(Max_Obt) + Convert.ToInt32(Max_Pra) + Convert.ToInt32(Max_Act) + Convert.ToInt32(Max_Orl);
                // Multiplying by 100m makes this a decimal division, so fractions survive (17 of
                // 40 gives 42.5) instead of being truncated as integer division would; the result
                // is then cast to double for the band comparisons.
                double obmark = (double)((Convert.ToInt32(Obt_Obt) + Convert.ToInt32(Obt_Pra) + Convert.ToInt32(Obt_Act) + Convert.ToInt32(Obt_Orl)) * 100m / TotalMarks);


                if (obmark > 90)
                {
                    ResultGrade = "0A1";
                }
                else if (obmark > 80)
                {
                    ResultGrade = "0A2";
                }
                else if (obmark > 70)
                {
                    ResultGrade = "0B1";
                }
                else if (obmark > 60)
                {
                    ResultGrade = "0B2";
                }
                else if (obmark > 50)
                {
                    ResultGrade = "0C1";
                }
                else if (obmark > 40)
                {
                    ResultGrade = "0C2";
                }
                else if (obmark > 30)
                {
                    if (obmark >= 33)
                    {
                        ResultGrade = "0D";
                    }
                    else
                    {
                        ResultGrade = "1D";
                    }

                }
                else if (obmark > 20)
                {
                    ResultGrade = "1E1";
                }
                else
                {
                    ResultGrade = "1E2";
                }
            }
            catch
            {

            }

            return ResultGrade;
        }

        /// <summary>
        /// Lists the students of one school as A_Notification rows ordered by roll number,
        /// optionally narrowed to a single class and a single section. A ClassID or Section of "0"
        /// drops that filter; unlike GetSubjectWiseMarks, each filter takes one value, not a comma
        /// list.
        /// </summary>
        [WebInvoke(Method = "GET",
                       ResponseFormat = WebMessageFormat.Json,
                       BodyStyle = WebMessageBodyStyle.Bare,
                       UriTemplate = "GetStudentsList/SchoolId={SchoolId},ClassID={ClassID},Section={Section}")]

        public A_Notification[] GetStudentsList(string SchoolId, string ClassID, string Section)
        {

            System.Data.DataTable dt = new System.Data.DataTable();

            // Same lookup as in GetSubjectWiseMarks: a ten-character value is treated as an
            // Employee user name and resolved to its Clg_Code.
            if (SchoolId.Length == 10)
            {

                IUD.Query = "SELECT tbl_college.Clg_Code FROM Employee INNER JOIN tbl_college ON Employee.ClgId = tbl_college.ClgId WHERE (Employee.UserName = '" + EscapeSqlLiteral(SchoolId) + "')";
                System.Data.DataTable dtClgCode = IUD.FetchToDataBase();

                if (dtClgCode.Rows.Count > 0)
                {
                    SchoolId = dtClgCode.Rows[0]["Clg_Code"].ToString();
                }
            }
            List<A_Notification> Students = new List<A_Notification>();
            // In the nested join form, Student is joined to tbl_college first, and that pair is
            // then attached to Master_Class_Stream by MCSID. The base text contains no lowercase
            // "where", which the ordinal Contains checks below rely on to choose between starting
            // a WHERE clause and adding AND.
            string Query = "SELECT Student.Contact_No,Student.StudentId, 'False' AS IsPresent, Student.Student_name,  Student.ScholarNo, Student.DateOfAdmission, Student.Roll_No, Student.DOB, Student.MCSID, Student.Section, MasterClass.Class_Name AS ClassName, tbl_college.Clg_Name FROM  MasterClass INNER JOIN Master_Class_Stream ON MasterClass.Class_Code = Master_Class_Stream.Class_Code INNER JOIN  MasterStream ON Master_Class_Stream.Stre_Code = MasterStream.Stre_Code INNER JOIN Student INNER JOIN tbl_college ON Student.ClgId = tbl_college.ClgId ON Master_Class_Stream.Class_Stre_Code = Student.MCSID ";

            if (ClassID != "0")
            {
                if (Query.Contains("where"))
                {
                    Query = Query + " and Student.MCSID ='" + EscapeSqlLiteral(ClassID) + "'  ";
                }
                else
                {
                    Query = Query + "where Student.MCSID ='" + EscapeSqlLiteral(ClassID) + "' ";
                }
            }
            if (Section != "0")
            {
                if (Query.Contains("where"))
                {
                    Query = Query + " and Student.Section ='" + EscapeSqlLiteral(Section) + "'  ";
                }
                else
                {
                    Query = Query + "where Student.Section ='" + EscapeSqlLiteral(Section) + "' ";
                }
            }

            // The school filter is always added last and matches either Clg_Code or ClgId, so both
            // a resolved code and a raw ClgId find the school; roll numbers pass through ISNULL
            // before the cast, so students without one sort first as 0.
            Query = Query + (Query.Contains("where") ? " AND" : " where") + " ((tbl_college.Clg_Code = '" + EscapeSqlLiteral(SchoolId) + "') OR (tbl_college.ClgId = '" + EscapeSqlLiteral(SchoolId) + "')) ORDER BY CAST(ISNULL(Student.Roll_No, 0) AS int)";
            IUD.Query = Query;
            System.Data.DataTable dt1 = IUD.FetchToDataBase();

            for (int i = 0; i < dt1.Rows.Count; i++)
            {
                A_Notification student = new A_Notification();

                // Each row gets the SchoolId that the caller's value resolved to, not a value read
                // from the row.
                student.SchoolId = SchoolId;

                if(dt1.Rows.Count > 0)
                {
                    student.ClassName = dt1.Rows[i]["ClassName"].ToString().Trim();
                    student.SchoolName = dt1.Rows[i]["Clg_Name"].ToString().Trim();
                }

                student.ClassId = dt1.Rows[i]["MCSID"].ToString().Trim();
                student.SectionId = dt1.Rows[i]["Section"].ToString().Trim();
                student.StudentId = dt1.Rows[i]["StudentId"].ToString().Trim();
                student.StudentName = dt1.Rows[i]["Student_name"].ToString().Trim();
                student.Mobile = dt1.Rows[i]["Contact_No"].ToString().Trim();

                student.RollNo = dt1.Rows[i]["Roll_No"].ToString().Trim();
                student.RegNo = dt1.Rows[i]["ScholarNo"].ToString().Trim();

                Students.Add(student);
            }

            return Students.ToArray();
        }


        /// <summary>
        /// Looks up the password for a user name or mobile number. When SMSSendActive has SMSCODE
        /// 103 enabled for that user's college, it texts the password to that number and logs the
        /// send. Success is reported only when the log INSERT returns 1. When no user matches or
        /// sending is off, no status or message is set here. Any exception becomes status "Faild"
        /// carrying its message.
        /// </summary>
        [WebInvoke(Method = "POST",
                         BodyStyle = WebMessageBodyStyle.Bare,
                         ResponseFormat = WebMessageFormat.Json,
                         RequestFormat = WebMessageFormat.Json,
                          UriTemplate = "ForgetPassword/Mob={Mob}")]

        public Sucessfully ForgetPassword(string Mob)
        {
            // Stays empty unless the SmsSend INSERT runs; only a result of "1" leads to the
            // success message.
            string Status = "";
            Sucessfully sus = new Sucessfully();

            try
            {
                IUD.Query = "SELECT Password,ClgId From tblLogin Where UserName='" + EscapeSqlLiteral(Mob) + "' And Active='A'";
                System.Data.DataTable dt = IUD.FetchToDataBase();

                // tblLogin is searched first, for active users only, and MobileDirectUser is tried
                // only when that finds nothing. Its columns come back as PASSWORD and CLGID, which
                // the later "Password" and "ClgId" lookups still find because DataTable column
                // lookup ignores case.
                if (dt.Rows.Count == 0)
                {
                    IUD.Query = "SELECT MOBILE_USERID, PASSWORD, CLGID FROM  MobileDirectUser WHERE (MOBILE_USERID = '" + EscapeSqlLiteral(Mob) + "')";
                    dt = IUD.FetchToDataBase();
                }
                string PW = "";
                // Joins the passwords of all matched rows with ", ", skipping any whose text
                // already appears in PW; for example, rows "abc", "abc", "xyz" give "abc, xyz".
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (!PW.Contains(dt.Rows[i]["Password"].ToString()))
                    {
                        if (i == 0)
                        {
                            PW = dt.Rows[0]["Password"].ToString();
                        }
                        else
                        {
                            PW = PW + ", " + dt.Rows[i]["Password"].ToString();
                        }
                    }
                }

                try
                {
                    if (dt.Rows.Count > 0)
                    {
                        string SmsMessage = "";
                        SmsMessage = "प्रिय अभिभावक आपका मोबाइल " + Mob + " तथा पासवर्ड " + PW + " है |";

                        // The setting check, the SMS and the log row all use the first matched
                        // row's ClgId, even when several rows matched.
                        IUD.Query = "SELECT SMSCODE, Status FROM SMSSendActive WHERE (SMSCODE = 103) AND (ClgID = " + dt.Rows[0]["ClgId"].ToString() + ")";
                        System.Data.DataTable dtSendSms = IUD.FetchToDataBase();
                        if (dtSendSms.Rows.Count > 0)
                        {
                            // The comparison is made after ToUpper, so "True" or "true" also
                            // enables sending.
                            if (dtSendSms.Rows[0]["Status"].ToString().ToUpper() == "TRUE")
                            {
                                // The SMS object is built from the number, the message and the
                                // college, and is not kept afterwards.
                                new SMS(Mob, SmsMessage, dt.Rows[0]["ClgId"].ToString());

                                // The N prefix keeps the message as Unicode text, so its non-Latin
                                // characters are stored intact; Status becomes the Insert result
                                // as a string.
                                IUD.Query = "INSERT INTO SmsSend (Type, MobileNo, Message, Status, clgid) VALUES ('ForgetPassword','" + EscapeSqlLiteral(Mob) + "',N'" + EscapeSqlLiteral(SmsMessage) + "','Send','" + dt.Rows[0]["ClgId"].ToString() + "')";
                                Status = IUD.Insert().ToString();
                            }
                        }
                    }
                }
                catch
                {
                    // Rethrowing sends any failure in the sending block to the outer catch, which
                    // turns it into a "Faild" response.
                    throw;
                }

                if (Status == "1")
                {
                    sus.Status = "Sucess";
                    sus.Message = "Password Is Send Your Register Mobile No. Please Check SMS Inbox!";
                    sus.Id = "";
                }
            }
            catch (Exception ex)
            {
                sus.Status = "Faild";
                sus.Message = ex.Message;
                sus.Id = "";
            }

            return sus;
        }


        [WebInvoke(Method = "GET",
                        ResponseFormat = WebMessageFormat.Json,
                        BodyStyle = WebMessageBodyStyle.Bare,
                        UriTemplate = "MobileAutoUpdate/AutoUpdate={AutoUpdate}")]
        public Sucessfully MobileAutoUpdate(string AutoUpdate)
        {
            // The statement has no WHERE clause, so every row in MobAutoUpdate gets the new value;
            // any nonzero result from Update counts as success.
            IUD.Query = "UPDATE MobAutoUpdate SET AutoUpdate = '" + EscapeSqlLiteral(AutoUpdate) + "'";
            int Status = IUD.Update();

            Sucessfully su = new Sucessfully();

            if (Status != 0)
            {
                su.Status = "Sucess";
                su.Message = "AutoUpdate Successfully Update!";
                su.Id = "";
            }
            else
            {
                su.Status = "Faild";
                su.Message = "Not Update";
                su.Id = "";
            }

            return su;
        }


        #region SignUp
        public class I_StudentSubject
        {
            public string StudentId { get; set; }
            public string ClgId { get; set; }
            public string Term { get; set; }

        }

        public class R_ShowSubject
        {
            public string ExamDate { get; set; }
            public string Subject { get; set; }
            public string StartTime { get; set; }
            public string EndTime { get; set; }
            public string TotalMarks { get; set; }
            public string TotalQuestions { get; set; }
            

        }

        public class DisplayQuestions
        {
            public string SubjectId { get; set; }
            public string ClgId { get; set; }
            public string StudentId { get; set; }
            public string Term { get; set; }

        }

        public class ShowQuestions
        {
            public string Question { get; set; }
            public string OptA { get; set; }
            public string OptB { get; set; }
            public string OptC { get; set; }
            public string OptD { get; set; }
            public string Marks { get; set; }
        }

        public class P_QuestionAnsSaved
        {
            public string StudentId { get; set; }
            public string SubjectId { get; set; }
            public string Term { get; set; }
            public string ClgId { get; set; }
            public string QuestionId { get; set; }
            public string Answer { get; set; }
            public string FinalSave { get; set; }
            
        }

        #endregion SignUp

        #region Change Password


        public class ChangePassword
        {
            public string UName { get; set; }
            public string OldPassword { get; set; }
            public string NewPassword { get; set; }
            public string LoginRole { get; set; }
        }

        #endregion Change Password

        #region Login Check

        public class CPostLogin
        {
            public string USER_ID { get; set; }
            public string PASSWORD { get; set; }
            public string USER_TYPE { get; set; }
            public string APP_VERSION { get; set; }
        }

        public class A_LOGIN2
        {
            public string STATUS { get; set; }
            public string MESSAGE { get; set; }
            public string SchoolName { get; set; }
            public string SchoolLogo { get; set; }
            public string AutoUpdate { get; set; }

            public string ClgId { get; set; }
            public string UserId { get; set; }
            public string UserPassword { get; set; }


            public string LoginId { get; set; }
            public string LoginRole { get; set; }
            public bool Module_FeeDeposit { get; set; }
            public bool Module_Assignment { get; set; }
            public bool Module_Attendance { get; set; }
            public bool Module_Result { get; set; }
            public bool Module_LiveClass { get; set; }

        }

        public partial class A_LOGIN
        {
            public string Message { get; set; }
            public string SchoolName { get; set; }
        }


        /// <summary>
        /// Returns the MobileDirectUser profile for one USERID from its first matching row, with
        /// fields trimmed and the password replaced by a fixed mask, so the stored password is not
        /// returned. CLGID is selected but not copied. With no match, every property keeps its
        /// default.
        /// </summary>
        [WebInvoke(Method = "GET",
                    ResponseFormat = WebMessageFormat.Json,
                    BodyStyle = WebMessageBodyStyle.Bare,
                    UriTemplate = "SignUpUserDetails/USERID={USERID}")]
        public A_SignUp SignUpUserDetails(string USERID)
        {

            IUD.Query = "SELECT STUDENT_NAME, FATHER_NAME, SCHOOL_NAME, SCHOOL_ADDRESS, CLASS, DOB, ADDRESS, MOBILE_USERID, PASSWORD, CLGID, PHOTO FROM  MobileDirectUser WHERE (MOBILE_USERID = '" + EscapeSqlLiteral(USERID) + "')";
            System.Data.DataTable dt = IUD.FetchToDataBase();

            A_SignUp SignUp = new A_SignUp();
            if (dt.Rows.Count > 0)
            {
                SignUp.STUDENT_NAME = dt.Rows[0]["STUDENT_NAME"].ToString().Trim();
                SignUp.FATHER_NAME = dt.Rows[0]["FATHER_NAME"].ToString().Trim();
                SignUp.SCHOOL_NAME = dt.Rows[0]["SCHOOL_NAME"].ToString().Trim();
                SignUp.SCHOOL_ADDRESS = dt.Rows[0]["SCHOOL_ADDRESS"].ToString().Trim();
                SignUp.CLASS = dt.Rows[0]["CLASS"].ToString().Trim();
                SignUp.DOB = dt.Rows[0]["DOB"].ToString().Trim();
                SignUp.ADDRESS = dt.Rows[0]["ADDRESS"].ToString().Trim();
                SignUp.MOBILE_USERID = dt.Rows[0]["MOBILE_USERID"].ToString().Trim();
                SignUp.PASSWORD = "********";
                SignUp.PHOTO = dt.Rows[0]["PHOTO"].ToString().Trim();
            }

            return SignUp;
        }


        //  POST METHOD

        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare,
                       ResponseFormat = WebMessageFormat.Json,
                       RequestFormat = WebMessageFormat.Json,
                        UriTemplate = "PostSignUpUser")]

        public Success PostSignUpUser(A_SignUp SignUp)
        {
            HttpRequestMessageProperty httpRequest = OperationContext.Current.IncomingMessageProperties[HttpRequestMessageProperty.Name] as HttpRequestMessageProperty;
            int headersCount = httpRequest.Headers.Count;
            int contentLength = Int32.Parse(httpRequest.Headers["Content-Length"] ?? "0");

            // Registers a new MobileDirectUser unless its MOBILE_USERID already exists, returning
            // Success or "Faild" with a reason.
            Success suc = new Success();

            int Result = 0;
            try
            {

                // An existing MOBILE_USERID blocks registration; the insert runs only when no row
                // matches.
                IUD.Query = "SELECT STUDENT_NAME, FATHER_NAME, SCHOOL_NAME, SCHOOL_ADDRESS, CLASS, DOB, ADDRESS, MOBILE_USERID, PASSWORD, CLGID, PHOTO FROM  MobileDirectUser WHERE (MOBILE_USERID = '" + EscapeSqlLiteral(SignUp.MOBILE_USERID) + "')";
                System.Data.DataTable dt = IUD.FetchToDataBase();

                if (dt.Rows.Count == 0)
                {
                    // CLGID is not among the inserted columns.
                    IUD.Query = "INSERT INTO MobileDirectUser (STUDENT_NAME, FATHER_NAME, SCHOOL_NAME, SCHOOL_ADDRESS, CLASS, DOB, ADDRESS, MOBILE_USERID, PASSWORD, PHOTO) VALUES ('" + EscapeSqlLiteral(SignUp.STUDENT_NAME) + "','" + EscapeSqlLiteral(SignUp.FATHER_NAME) + "','" + EscapeSqlLiteral(SignUp.SCHOOL_NAME) + "','" + EscapeSqlLiteral(SignUp.SCHOOL_ADDRESS) + "','" + EscapeSqlLiteral(SignUp.CLASS) + "','" + EscapeSqlLiteral(SignUp.DOB) + "','" + EscapeSqlLiteral(SignUp.ADDRESS) + "','" + EscapeSqlLiteral(SignUp.MOBILE_USERID) + "','" + EscapeSqlLiteral(SignUp.PASSWORD) + "','" + EscapeSqlLiteral(SignUp.PHOTO) + "')";
                    Result = IUD.Insert();
                }
                else
                {
                    suc.Status = "Faild";
                    suc.Message = "User Id Is Already Exist!";
                }
            }
            catch (Exception ex)
            {
                suc.Status = "Faild";
                suc.Message = ex.Message;
            }

            // Result is checked first, so a successful insert always wins. The null-Status branch
            // covers an insert that returned 0 with no duplicate and no exception, while a
            // duplicate or an exception keeps the message set above.
            if (Result != 0)
            {
                suc.Status = "Success";
                suc.Message = "Registration Successfully";
            }
            else if (suc.Status == null)
            {
                suc.Status = "Faild";
                suc.Message = "Registration Not Saved";
            }
            return suc;
        }


        #endregion Login Check


        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare,
                       ResponseFormat = WebMessageFormat.Json,
                       RequestFormat = WebMessageFormat.Json,
                        UriTemplate = "PostUserEditProfile")]

        public Success PostUserEditProfile(A_SignUp SignUp)
        {
            HttpRequestMessageProperty httpRequest = OperationContext.Current.IncomingMessageProperties[HttpRequestMessageProperty.Name] as HttpRequestMessageProperty;
            int headersCount = httpRequest.Headers.Count;
            int contentLength = Int32.Parse(httpRequest.Headers["Content-Length"] ?? "0");

            Success suc = new Success();

            int Result = 0;
            try
            {

                IUD.Query = "SELECT STUDENT_NAME, FATHER_NAME, SCHOOL_NAME, SCHOOL_ADDRESS, CLASS, DOB, ADDRESS, MOBILE_USERID, PASSWORD, CLGID, PHOTO FROM  MobileDirectUser WHERE (MOBILE_USERID = '" + EscapeSqlLiteral(SignUp.MOBILE_USERID) + "')";
                System.Data.DataTable dt = IUD.FetchToDataBase();

                if (dt.Rows.Count == 0)
                {
                    IUD.Query = "INSERT INTO MobileDirectUser (STUDENT_NAME, FATHER_NAME, SCHOOL_NAME, SCHOOL_ADDRESS, CLASS, DOB, ADDRESS, MOBILE_USERID, PASSWORD, PHOTO) VALUES ('" + EscapeSqlLiteral(SignUp.STUDENT_NAME) + "','" + EscapeSqlLiteral(SignUp.FATHER_NAME) + "','" + EscapeSqlLiteral(SignUp.SCHOOL_NAME) + "','" + EscapeSqlLiteral(SignUp.SCHOOL_ADDRESS) + "','" + EscapeSqlLiteral(SignUp.CLASS) + "','" + EscapeSqlLiteral(SignUp.DOB) + "','" + EscapeSqlLiteral(SignUp.ADDRESS) + "','" + EscapeSqlLiteral(SignUp.MOBILE_USERID) + "','" + EscapeSqlLiteral(SignUp.PASSWORD) + "','" + EscapeSqlLiteral(SignUp.PHOTO) + "')";
                    Result = IUD.Insert();
                }
                else
                {
                    // The SET list leaves out PASSWORD and MOBILE_USERID, so a password sent in an
                    // edit is ignored for an existing user.
                    IUD.Query = "UPDATE MobileDirectUser SET  STUDENT_NAME ='" + EscapeSqlLiteral(SignUp.STUDENT_NAME) + "', FATHER_NAME ='" + EscapeSqlLiteral(SignUp.FATHER_NAME) + "', SCHOOL_NAME ='" + EscapeSqlLiteral(SignUp.SCHOOL_NAME) + "', SCHOOL_ADDRESS ='" + EscapeSqlLiteral(SignUp.SCHOOL_ADDRESS) + "', CLASS ='" + EscapeSqlLiteral(SignUp.CLASS) + "', DOB ='" + EscapeSqlLiteral(SignUp.DOB) + "', ADDRESS ='" + EscapeSqlLiteral(SignUp.ADDRESS) + "', PHOTO ='" + EscapeSqlLiteral(SignUp.PHOTO) + "' Where  MOBILE_USERID = '" + EscapeSqlLiteral(SignUp.MOBILE_USERID) + "'";    
                    Result = IUD.Update();
                }
            }
            catch (Exception ex)
            {
                suc.Status = "Faild";
                suc.Message = ex.Message;
            }

            // Same precedence as PostSignUpUser: a nonzero Insert or Update result means Success;
            // otherwise the response carries the caught exception's message or "Profile Update Not
            // Saved".
            if (Result != 0)
            {
                suc.Status = "Success";
                suc.Message = "Profile Update Successfully";
            }
            else if (suc.Status == null)
            {
                suc.Status = "Faild";
                suc.Message = "Profile Update Not Saved";
            }
            return suc;
        }
    }
}
