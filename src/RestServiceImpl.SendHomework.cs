/*
 * Three POST endpoints take a PictureData JSON body and store teacher homework rows or student
 * submissions, tagging each row with the VERSION, USER_ID, PHONE_NO, User-Agent and hashed
 * PASSWORD request headers. The two teacher endpoints first resolve a 10-character SchoolId to a
 * college code and read the school's HWByPass setting into Visible. They then insert one or more
 * rows through HomeworkInsert and HomeworkValues, varying class, section or subject per row. After
 * a successful insert, ImageResize or ImageResizeStudents scans rows whose HFleg is 0, writes
 * their base64 images to .jpg files and marks those rows. The newest row for the caller is then
 * read back so its id can be returned. Every database step sets the shared IUD.Query just before
 * the call that runs it, so that assignment and the call must stay together and in that order.
 */
using System;
using System.Data;
using System.Net;
using System.ServiceModel.Web;
using System.ServiceModel;
using System.Net.Mail;
using System.IO;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace RestService
{
    // ---------Web Service is exposed as a REST service------
    public partial class RestServiceImpl : IRestServiceImpl
    {
        #region Homework
        /// <summary>
        /// Teacher homework endpoint with four insert paths. Section "0" fans out to every section
        /// that has students in the class. A "::"-separated Section list fans out per section. A
        /// "::"-separated ClassID list fans out per class, section and subject row found by a join.
        /// Anything else inserts a single row.
        /// </summary>
        [WebInvoke(Method = "POST",
                 BodyStyle = WebMessageBodyStyle.Bare,
                 ResponseFormat = WebMessageFormat.Json,
                 RequestFormat = WebMessageFormat.Json,
                 UriTemplate = "SENDASSIGNMENTDATA")]

        public Sucessfully SENDASSIGNMENTDATA(PictureData imageData)
        {
            // The header collection is taken here, but its values are read later inside the try
            // block below.
            WebHeaderCollection myWebHeaderCollection = WebOperationContext.Current.IncomingRequest.Headers;
            // Visible defaults to 0 and becomes 1 only when the school's HWByPass setting reads as
            // true.
            int Visible = 0;

            //By UserName
            if (imageData.SchoolId.Length == 10)
            {
                // A SchoolId of exactly 10 characters is treated as an employee UserName and
                // swapped for that employee's college code. A null SchoolId would throw here,
                // outside the try block that builds the reply.
                IUD.Query = "SELECT tbl_college.Clg_Code FROM Employee INNER JOIN tbl_college ON Employee.ClgId = tbl_college.ClgId WHERE (Employee.UserName = @SchoolId)";
                DataTable dtSC = IUD.FetchToDataBase(new SqlParameter("@SchoolId", imageData.SchoolId));
                if (dtSC.Rows.Count > 0)
                {
                    // Only the first matching row is used. When no employee matches, SchoolId
                    // stays as sent.
                    imageData.SchoolId = dtSC.Rows[0]["Clg_Code"].ToString();
                }

            }

            ///////////--------------Homework By Pass or Date Wise-----////////////
            IUD.Query = "SELECT MobileByHomeWork.HWByPass, tbl_college.Clg_Code FROM MobileByHomeWork INNER JOIN  tbl_college ON MobileByHomeWork.ClgId = tbl_college.ClgId WHERE  (tbl_college.Clg_Code = @SchoolId)";
            // Runs against the college code, which at this point may already have been resolved
            // from a user name above.
            DataTable dtHWForm = IUD.FetchToDataBase(new SqlParameter("@SchoolId", imageData.SchoolId));
            // With no settings row for the school, Visible keeps its default of 0.
            if (dtHWForm.Rows.Count > 0)
            {
                // The upper-cased text is compared, so a bit column that reads "True" gives "TRUE"
                // and Visible = 1, while "False" or any other text gives 0.
                if (dtHWForm.Rows[0]["HWByPass"].ToString().ToUpper() == "TRUE")
                {
                    Visible = 1;
                }
                else
                {
                    Visible = 0;
                }
            }

            // These start as empty strings. A header that is absent reads as null, and if a read
            // throws, the remaining values stay empty.
            string version = "", USER_ID = "", PHONE_NO = "", PASSWORD = "", User_Agent = "";
            try
            {
                version = myWebHeaderCollection["VERSION"];
                USER_ID = myWebHeaderCollection["USER_ID"];
                PHONE_NO = myWebHeaderCollection["PHONE_NO"];
                // PasswordHash draws a new random salt on every call, so the same password is
                // stored as a different string each time.
                PASSWORD = PasswordHash(myWebHeaderCollection["PASSWORD"]);
                User_Agent = myWebHeaderCollection["User-Agent"];
            }
            catch (Exception ex)
            {
            }

            // A missing Content-Length header is parsed as 0 instead of failing.
            HttpRequestMessageProperty requestProps = OperationContext.Current.IncomingMessageProperties[HttpRequestMessageProperty.Name] as HttpRequestMessageProperty;
            int headerCount = requestProps.Headers.Count;
            int ContentLength = int.Parse(requestProps.Headers["Content-Length"] ?? "0");

            // Status, Message and Id stay unset unless one of the outcome branches below assigns
            // them.
            Sucessfully sucessfully = new Sucessfully();
            try
            {
                DataTable dt = new DataTable();
                // r receives only the value of the most recent IUD.Insert call. When several rows
                // are inserted, the outcome depends on the last one alone, and it stays 0 if no
                // insert runs.
                int r = 0;
                // Section "0" with a single class means every section of that class. The query
                // lists the distinct sections that actually have students in the class, and one
                // row is inserted per section. If no students are found, nothing is inserted and
                // the reply is Faild.
                if (imageData.Section == "0" && !imageData.Section.Contains("::") && !imageData.ClassID.Contains("::"))
                {
                    IUD.Query = "SELECT DISTINCT Section.SectionName, Section.SectionID FROM tbl_college INNER JOIN Student ON tbl_college.ClgId = Student.ClgId INNER JOIN  Section ON Student.MCSID = Section.MCSID AND Student.Section = Section.SectionID WHERE (tbl_college.Clg_Code = @SchoolId) AND (Student.MCSID = @ClassID)";
                    DataTable dtSec = IUD.FetchToDataBase(new SqlParameter("@SchoolId", imageData.SchoolId), new SqlParameter("@ClassID", imageData.ClassID));
                    for (int i = 0; i < dtSec.Rows.Count; i++)
                    {
                        IUD.Query = HomeworkInsert;
                        r = IUD.Insert(HomeworkValues(imageData, imageData.ClassID, dtSec.Rows[i]["SectionID"].ToString(), imageData.Subject, USER_ID, PASSWORD, version, PHONE_NO, User_Agent, Visible));
                    }

                }
                else if (imageData.Section.Contains("::") && !imageData.ClassID.Contains("::"))
                {
                    // Both "::" and a single ':' act as separators here. For example, "3::5"
                    // becomes "3:5" and then ["3", "5"], giving two rows for the same class and
                    // subject.
                    String[] SectionNo = imageData.Section.Replace("::", ":").Split(':');
                    for (int i = 0; i < SectionNo.Length; i++)
                    {
                        IUD.Query = HomeworkInsert;
                        r = IUD.Insert(HomeworkValues(imageData, imageData.ClassID, SectionNo[i], imageData.Subject, USER_ID, PASSWORD, version, PHONE_NO, User_Agent, Visible));
                    }
                }
                else if (imageData.ClassID.Contains("::"))
                {
                    // For example, "12::14" becomes "12,14", then ["12", "14"], and the loop
                    // rebuilds ClassID as "'12','14'" with each value quoted.
                    String[] ClassID = imageData.ClassID.Replace("::", ",").Split(',');
                    for (int i = 0; i < ClassID.Length; i++)
                    {
                        if (i == 0)
                        {
                            imageData.ClassID = "'" + ClassID[i] + "'";
                        }
                        else
                        {
                            imageData.ClassID = imageData.ClassID + ",'" + ClassID[i] + "'";
                        }
                    }

                    //************Section*************

                    String[] SectionNo = imageData.Section.Replace("::", ",").Split(',');
                    // Sections are joined back without quotes. For example, "A::B" becomes "A,B",
                    // or stays "0" when all sections are meant.
                    for (int i = 0; i < SectionNo.Length; i++)
                    {
                        if (i == 0)
                        {
                            imageData.Section = SectionNo[i];
                        }
                        else
                        {
                            imageData.Section = imageData.Section + "," + SectionNo[i];
                        }
                    }


                    // ListValues is passed to each InsertUpdateDelete.InList call, and whatever it
                    // then holds becomes the parameter set for the query run further down.
                    List<SqlParameter> ListValues = new List<SqlParameter> { new SqlParameter("@SchoolId", imageData.SchoolId), new SqlParameter("@Subject", imageData.Subject) };
                    // Finds each distinct class, section and subject-id combination at the school
                    // where students exist, the class is in the list, and the subject code equals
                    // the Subject sent.
                    IUD.Query = @"SELECT DISTINCT Student.MCSID, Section.SectionID, SubjectInfo.SubjectId, SubjectInfo.Sub_Code FROM MasterClass INNER JOIN
                         Master_Class_Stream ON MasterClass.Class_Code = Master_Class_Stream.Class_Code INNER JOIN
                         MasterStream ON Master_Class_Stream.Stre_Code = MasterStream.Stre_Code INNER JOIN
                         tbl_college INNER JOIN
                         Student ON tbl_college.ClgId = Student.ClgId INNER JOIN
                         Section ON Student.MCSID = Section.MCSID AND Student.Section = Section.SectionID ON Master_Class_Stream.Class_Stre_Code = Student.MCSID INNER JOIN
                         SubjectInfo ON Student.MCSID = SubjectInfo.MCSID AND Student.ClgId = SubjectInfo.ClgId
                         WHERE  (tbl_college.Clg_Code = @SchoolId) AND (Student.MCSID IN (" + InsertUpdateDelete.InList("@ClassID", imageData.ClassID, ListValues) + ")) AND (SubjectInfo.Sub_Code = @Subject)";
                    // A Section of "0" leaves the query unfiltered by section, so every section of
                    // the listed classes is included.
                    if (imageData.Section != "0")
                    {
                        IUD.Query = IUD.Query + " AND (Section.SectionID IN (" + InsertUpdateDelete.InList("@Section", imageData.Section, ListValues) + ")) ";
                    }
                    // The query is run with every parameter collected in ListValues.
                    DataTable dt1 = IUD.FetchToDataBase(ListValues.ToArray());
                    for (int i = 0; i < dt1.Rows.Count; i++)
                    {
                        IUD.Query = HomeworkInsert;
                        // In this path the stored Subject is SubjectInfo.SubjectId from the join,
                        // not the Sub_Code sent by the client. The other paths store
                        // imageData.Subject unchanged.
                        r = IUD.Insert(HomeworkValues(imageData, dt1.Rows[i]["MCSID"].ToString(), dt1.Rows[i]["SectionID"].ToString(), dt1.Rows[i]["SubjectId"].ToString(), USER_ID, PASSWORD, version, PHONE_NO, User_Agent, Visible));
                    }
                }

                else
                {
                    // A single class and a single section, with no "::" in either value, produce
                    // exactly one row with the values as sent.
                    IUD.Query = HomeworkInsert;
                    r = IUD.Insert(HomeworkValues(imageData, imageData.ClassID, imageData.Section, imageData.Subject, USER_ID, PASSWORD, version, PHONE_NO, User_Agent, Visible));
                }

                // ImageResize processes every row still marked HFleg = 0, not only the rows
                // inserted by this request.
                if (r != 0)
                {
                    ImageResize();
                    // Reads the newest row for this USER_ID, ordered by H_W_ID descending. A null
                    // USER_ID is bound as an empty string.
                    SqlDataAdapter ada = new SqlDataAdapter(@"SELECT TOP (1) H_W_ID, SchoolId, ClassID, Subject, Type, Text, BaseImage, HWDate, RectimeStam FROM HomeWork_Class_DateWise WHERE USER_ID = @USER_ID ORDER BY H_W_ID DESC", con);
                    ada.SelectCommand.Parameters.AddWithValue("@USER_ID", USER_ID ?? "");
                    con.Open();
                    ada.Fill(dt);
                    con.Close();
                    // Each pass writes the same values taken from row 0. Success is set only when
                    // r equals 1. Any other non-zero r, or a read that returns no row, leaves the
                    // reply fields unset.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (r == 1)
                        {
                            sucessfully.Status = "Success";
                            sucessfully.Message = "Update Successfully";
                            sucessfully.Id = dt.Rows[0]["H_W_ID"].ToString();
                        }
                    }
                }
                else
                {
                    // Reached when the last insert returned 0 or when no insert ran at all.
                    sucessfully.Status = "Faild";
                    sucessfully.Message = "";
                    sucessfully.Id = "";
                }
            }
            catch (Exception ie)
            {
                // Any exception, including one thrown inside ImageResize after the rows were
                // inserted, returns Faild with the exception text.
                sucessfully.Status = "Faild";
                sucessfully.Message = ie.Message;
                sucessfully.Id = "";
            }
            return sucessfully;
        }

        /// <summary>
        /// Same flow as SENDASSIGNMENTDATA, without the multi-class path. A ClassID containing "::"
        /// is stored as one row with the text unchanged unless Section is "0" or itself contains
        /// "::".
        /// </summary>
        [WebInvoke(Method = "POST",
        BodyStyle = WebMessageBodyStyle.Bare,
        ResponseFormat = WebMessageFormat.Json,
        RequestFormat = WebMessageFormat.Json,
        UriTemplate = "SENDASSIGNMENTDATABYFORMDATA")]

        public Sucessfully SENDASSIGNMENTDATABYFORMDATA(PictureData imageData)
        {
            // Header values are read only after the school lookups below, inside the try block.
            WebHeaderCollection myWebHeaderCollection = WebOperationContext.Current.IncomingRequest.Headers;
            string version = "", USER_ID = "", PHONE_NO = "", PASSWORD = "", User_Agent = "";

            //By UserName
            if (imageData.SchoolId.Length == 10)
            {
                IUD.Query = "SELECT tbl_college.Clg_Code FROM Employee INNER JOIN tbl_college ON Employee.ClgId = tbl_college.ClgId WHERE (Employee.UserName = @SchoolId)";
                DataTable dtSC = IUD.FetchToDataBase(new SqlParameter("@SchoolId", imageData.SchoolId));
                if (dtSC.Rows.Count > 0)
                {
                    imageData.SchoolId = dtSC.Rows[0]["Clg_Code"].ToString();
                }

            }


            ///////////--------------Homework By Pass or Date Wise-----////////////

            IUD.Query = "SELECT MobileByHomeWork.HWByPass, tbl_college.Clg_Code FROM MobileByHomeWork INNER JOIN  tbl_college ON MobileByHomeWork.ClgId = tbl_college.ClgId WHERE  (tbl_college.Clg_Code = @SchoolId)";
            DataTable dtHWForm = IUD.FetchToDataBase(new SqlParameter("@SchoolId", imageData.SchoolId));
            // Same rule as the if/else in SENDASSIGNMENTDATA: 1 only when a settings row exists
            // and its HWByPass text upper-cases to "TRUE".
            int Visible = dtHWForm.Rows.Count > 0 && dtHWForm.Rows[0]["HWByPass"].ToString().ToUpper() == "TRUE" ? 1 : 0;

            try
            {
                version = myWebHeaderCollection["VERSION"];
                USER_ID = myWebHeaderCollection["USER_ID"];
                PHONE_NO = myWebHeaderCollection["PHONE_NO"];
                // Stored as a salted hash. A missing or empty header is passed through unchanged.
                PASSWORD = PasswordHash(myWebHeaderCollection["PASSWORD"]);
                User_Agent = myWebHeaderCollection["User-Agent"];
            }
            catch (Exception ex)
            {
            }

            HttpRequestMessageProperty requestProps = OperationContext.Current.IncomingMessageProperties[HttpRequestMessageProperty.Name] as HttpRequestMessageProperty;
            int headerCount = requestProps.Headers.Count;
            // A missing Content-Length header is parsed as 0.
            int ContentLength = int.Parse(requestProps.Headers["Content-Length"] ?? "0");

            Sucessfully sucessfully = new Sucessfully();
            try
            {
                DataTable dt = new DataTable();
                int r = 0;
                // In this endpoint, Section "0" alone triggers the per-section fan-out, whatever
                // ClassID holds.
                if (imageData.Section == "0")
                {
                    IUD.Query = "SELECT DISTINCT Section.SectionName, Section.SectionID FROM tbl_college INNER JOIN Student ON tbl_college.ClgId = Student.ClgId INNER JOIN  Section ON Student.MCSID = Section.MCSID AND Student.Section = Section.SectionID WHERE (tbl_college.Clg_Code = @SchoolId) AND (Student.MCSID = @ClassID)";
                    DataTable dtSec = IUD.FetchToDataBase(new SqlParameter("@SchoolId", imageData.SchoolId), new SqlParameter("@ClassID", imageData.ClassID));
                    for (int i = 0; i < dtSec.Rows.Count; i++)
                    {
                        IUD.Query = HomeworkInsert;
                        r = IUD.Insert(HomeworkValues(imageData, imageData.ClassID, dtSec.Rows[i]["SectionID"].ToString(), imageData.Subject, USER_ID, PASSWORD, version, PHONE_NO, User_Agent, Visible));
                    }

                }
                else if (imageData.Section.Contains("::") && !imageData.ClassID.Contains("::"))
                {
                    // "A::B" becomes "A:B" and then ["A", "B"], giving one row per section for the
                    // same class.
                    String[] SectionNo = imageData.Section.Replace("::", ":").Split(':');
                    for (int i = 0; i < SectionNo.Length; i++)
                    {
                        IUD.Query = HomeworkInsert;
                        r = IUD.Insert(HomeworkValues(imageData, imageData.ClassID, SectionNo[i], imageData.Subject, USER_ID, PASSWORD, version, PHONE_NO, User_Agent, Visible));
                    }
                }
                else
                {
                    // Also covers a "::"-separated ClassID paired with a single section, stored as
                    // the raw text.
                    IUD.Query = HomeworkInsert;
                    r = IUD.Insert(HomeworkValues(imageData, imageData.ClassID, imageData.Section, imageData.Subject, USER_ID, PASSWORD, version, PHONE_NO, User_Agent, Visible));
                }
                // As in SENDASSIGNMENTDATA, pending images from all rows are written to files
                // before the newest row for this USER_ID is read back.
                if (r != 0)
                {
                    ImageResize();
                    SqlDataAdapter ada = new SqlDataAdapter(@"SELECT TOP (1) H_W_ID, SchoolId, ClassID, Subject, Type, Text, BaseImage, HWDate, RectimeStam FROM HomeWork_Class_DateWise WHERE USER_ID = @USER_ID ORDER BY H_W_ID DESC", con);
                    ada.SelectCommand.Parameters.AddWithValue("@USER_ID", USER_ID ?? "");
                    con.Open();
                    ada.Fill(dt);
                    con.Close();
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Success requires r to equal exactly 1. Other non-zero values leave
                        // Status, Message and Id unset.
                        if (r == 1)
                        {
                            sucessfully.Status = "Success";
                            sucessfully.Message = "Update Successfully";
                            sucessfully.Id = dt.Rows[0]["H_W_ID"].ToString();
                        }
                    }
                }
                else
                {
                    sucessfully.Status = "Faild";
                    sucessfully.Message = "";
                    sucessfully.Id = "";
                }
            }
            catch (Exception ie)
            {
                // Exceptions, including a null Text inside HomeworkValues, become a Faild reply
                // carrying the exception message.
                sucessfully.Status = "Faild";
                sucessfully.Message = ie.Message;
                sucessfully.Id = "";
            }
            return sucessfully;
        }

        // Inserts one homework row; HomeworkValues gives its parameters.
        const string HomeworkInsert = "INSERT INTO HomeWork_Class_DateWise (SchoolId, ClassID,Section, Subject, Type, Text, LinkUrl, BaseImage,HWDate,USER_ID,PASSWORD,VERSION,PHONE_NO,User_Agent,Visible) VALUES (@SchoolId,@ClassID,@Section,@Subject,@Type,@Text,@LinkUrl,@BaseImage,@HWDate,@USER_ID,@PASSWORD,@VERSION,@PHONE_NO,@User_Agent,@Visible)";

        private static SqlParameter[] HomeworkValues(PictureData imageData, string ClassID, string Section, string Subject, string USER_ID, string PASSWORD, string version, string PHONE_NO, string User_Agent, int Visible)
        {
            return new[] { new SqlParameter("@SchoolId", imageData.SchoolId), new SqlParameter("@ClassID", ClassID), new SqlParameter("@Section", Section), new SqlParameter("@Subject", Subject),
                new SqlParameter("@Type", imageData.Type), new SqlParameter("@Text", imageData.Text.Replace("'", "@123")), new SqlParameter("@LinkUrl", imageData.Hyperlink), new SqlParameter("@BaseImage", imageData.Base64),
                new SqlParameter("@HWDate", imageData.HWDate), new SqlParameter("@USER_ID", USER_ID), new SqlParameter("@PASSWORD", PASSWORD), new SqlParameter("@VERSION", version),
                new SqlParameter("@PHONE_NO", PHONE_NO), new SqlParameter("@User_Agent", User_Agent), new SqlParameter("@Visible", Visible.ToString()) };
        }

        // The password header is kept only as a salted PBKDF2 hash (salt and hash in base64, joined by ':').
        private static string PasswordHash(string password)
        {
            // Null or empty input is returned as is, so a missing password header is stored as
            // null or empty, not hashed.
            if (string.IsNullOrEmpty(password))
            {
                return password;
            }
            // Uses a 16-byte random salt and 10000 iterations. Rfc2898DeriveBytes uses HMAC-SHA1
            // by default. The 20-byte hash adds 28 base64 characters to the 24 from the salt,
            // giving a 53-character string including the ':'.
            using (Rfc2898DeriveBytes hash = new Rfc2898DeriveBytes(password, 16, 10000))
            {
                return Convert.ToBase64String(hash.Salt) + ":" + Convert.ToBase64String(hash.GetBytes(20));
            }
        }

        // An image that is not valid base64 is kept as no image.
        private static bool IsBase64(string data)
        {
            // Only FormatException is caught, so a null argument would still throw. ImageResize
            // checks for null or empty before calling this.
            try
            {
                Convert.FromBase64String(data);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Moves stored images out of the table. HFleg 0 marks a pending row, 2 marks a row whose
        /// image was written to a file, and 1 marks a row with nothing to write. Once a row leaves
        /// 0, it is not looked at again.
        /// </summary>
        protected void ImageResize()
        {
            string Dataimg = "";
            // Rows are taken newest first, by H_W_ID descending.
            IUD.Query = "SELECT H_W_ID FROM HomeWork_Class_DateWise Where (HFleg = 0) Order By H_W_ID DESC";
            DataTable dt_R = IUD.FetchToDataBase();
            for (int i = 0; i < dt_R.Rows.Count; i++)
            {
                // Each row's image is fetched separately by its H_W_ID.
                IUD.Query = "SELECT BaseImage, H_W_ID FROM HomeWork_Class_DateWise Where (H_W_ID=" + dt_R.Rows[i]["H_W_ID"].ToString() + ") ";
                DataTable dt1_R = IUD.FetchToDataBase();
                // Converts the URL-safe base64 alphabet to the standard one, so "ab-_" becomes
                // "ab+/". Rows[0] is read before any count check, so an empty result throws out of
                // ImageResize and into the caller's catch.
                Dataimg = dt1_R.Rows[0]["BaseImage"].ToString().Replace('-', '+').Replace('_', '/');

                // The text "True" means the image was already moved to a file, so such a row goes
                // to the else branch.
                if (!string.IsNullOrEmpty(Dataimg) && IsBase64(Dataimg) && dt1_R.Rows.Count > 0 && dt1_R.Rows[0]["BaseImage"].ToString() != "True")
                {
                    if (!string.IsNullOrEmpty(Dataimg))
                    {
                        byte[] buffer2 = Convert.FromBase64String(Dataimg);
                        // The file is named after the row id, so row 42 is written as 42.jpg,
                        // replacing any existing file with that name.
                        File.WriteAllBytes("C:\\Solnora Com\\eduindialogin\\Homework/" + dt_R.Rows[i]["H_W_ID"].ToString() + ".jpg", buffer2);
                    }
                    // The image text is replaced by 'True' and HFleg is set to 2, so later scans
                    // skip this row.
                    IUD.Query = "UPDATE HomeWork_Class_DateWise SET BaseImage = 'True', HFleg = '2' WHERE (H_W_ID = " + dt_R.Rows[i]["H_W_ID"].ToString() + ")";
                    IUD.Update();

                }
                else
                {
                    // Empty, non-base64 or already-moved images leave BaseImage unchanged and set
                    // HFleg to 1.
                    IUD.Query = "UPDATE HomeWork_Class_DateWise SET HFleg = '1' WHERE (H_W_ID = " + dt_R.Rows[i]["H_W_ID"].ToString() + ")";
                    IUD.Update();
                }

            }
        }
        #endregion

        #region Homework Check Students
        /// <summary>
        /// Student submission endpoint. A non-empty Text or Base64 is required. H_W_ID selects the
        /// target: an id containing "V" goes to the video submission table, any other id to the
        /// homework submission table.
        /// </summary>
        [WebInvoke(Method = "POST",
                 BodyStyle = WebMessageBodyStyle.Bare,
                 ResponseFormat = WebMessageFormat.Json,
                 RequestFormat = WebMessageFormat.Json,
                 UriTemplate = "SENDASSIGNMENTDATABYSTUDENT")]

        public Sucessfully SENDASSIGNMENTDATABYSTUDENT(PictureData imageData)
        {
            WebHeaderCollection myWebHeaderCollection = WebOperationContext.Current.IncomingRequest.Headers;
            // Unlike the teacher endpoints, SchoolId is stored as sent, with no user-name lookup
            // and no Visible flag.
            string version = "", USER_ID = "", PHONE_NO = "", PASSWORD = "", User_Agent = "";
            try
            {
                version = myWebHeaderCollection["VERSION"];
                USER_ID = myWebHeaderCollection["USER_ID"];
                PHONE_NO = myWebHeaderCollection["PHONE_NO"];
                PASSWORD = PasswordHash(myWebHeaderCollection["PASSWORD"]);
                User_Agent = myWebHeaderCollection["User-Agent"];
            }
            catch (Exception ex)
            {
            }
            HttpRequestMessageProperty requestProps = OperationContext.Current.IncomingMessageProperties[HttpRequestMessageProperty.Name] as HttpRequestMessageProperty;
            int headerCount = requestProps.Headers.Count;
            int ContentLength = int.Parse(requestProps.Headers["Content-Length"] ?? "0");

            Sucessfully sucessfully = new Sucessfully();
            try
            {
                // The Replace call does not change whether Text is empty, so this checks for any
                // text or any image. A null Text throws and is answered Faild by the catch below.
                if (imageData.Text.Replace("'", "@123") != string.Empty || !string.IsNullOrEmpty(imageData.Base64))
                {
                    DataTable dt = new DataTable();
                    int r = 0;


               if (imageData.H_W_ID.Contains("V"))
                    {
                        // After inserting, the batch copies school, class, section and subject
                        // from the parent UploadVideoByApp row, replacing the client's values. If
                        // no parent row matches, the client's values remain.
                        IUD.Query = "INSERT INTO UploadVideoByAppSubmitByStudents (VH_W_ID,StudentId,SchoolId, ClassID,Section, Subject, Text, BaseImage,USER_ID,PASSWORD,VERSION,PHONE_NO,User_Agent) VALUES (@H_W_ID,@StudentId,@SchoolId,@ClassID,@Section,@Subject,@Text,@BaseImage,@USER_ID,@PASSWORD,@VERSION,@PHONE_NO,@User_Agent);  " +
                            "UPDATE UploadVideoByAppSubmitByStudents SET SchoolId = UploadVideoByApp.SchoolId, ClassID = UploadVideoByApp.ClassID, Section = UploadVideoByApp.Section, Subject = UploadVideoByApp.Subject FROM UploadVideoByApp INNER JOIN UploadVideoByAppSubmitByStudents ON UploadVideoByApp.VH_W_ID = UploadVideoByAppSubmitByStudents.VH_W_ID WHERE (UploadVideoByAppSubmitByStudents.VH_W_ID = @H_W_ID); ";
                    }
                    else
                    {
                        // Same two-step pattern against HomeWork_Class_DateWise: the submission's
                        // school, class, section and subject are overwritten from the homework row
                        // it answers.
                        IUD.Query = "INSERT INTO HomeWorkSbmitStudentsWise (H_W_ID,StudentId,SchoolId, ClassID,Section, Subject, Text, BaseImage,USER_ID,PASSWORD,VERSION,PHONE_NO,User_Agent) VALUES (@H_W_ID,@StudentId,@SchoolId,@ClassID,@Section,@Subject,@Text,@BaseImage,@USER_ID,@PASSWORD,@VERSION,@PHONE_NO,@User_Agent); " +
                            "UPDATE HomeWorkSbmitStudentsWise SET SchoolId = HomeWork_Class_DateWise.SchoolId, ClassID = HomeWork_Class_DateWise.ClassID, Section = HomeWork_Class_DateWise.Section, Subject = HomeWork_Class_DateWise.Subject FROM HomeWork_Class_DateWise INNER JOIN HomeWorkSbmitStudentsWise ON HomeWork_Class_DateWise.H_W_ID = HomeWorkSbmitStudentsWise.H_W_ID where HomeWorkSbmitStudentsWise.H_W_ID = @H_W_ID; ";
                    }
                    // Every "V" is removed from H_W_ID before binding, so "V25" is stored as 25 in
                    // VH_W_ID.
                    r = IUD.Insert(new SqlParameter("@H_W_ID", imageData.H_W_ID.Replace("V", "")), new SqlParameter("@StudentId", imageData.StudentId), new SqlParameter("@SchoolId", imageData.SchoolId), new SqlParameter("@ClassID", imageData.ClassID),
                        new SqlParameter("@Section", imageData.Section), new SqlParameter("@Subject", imageData.Subject), new SqlParameter("@Text", imageData.Text.Replace("'", "@123")), new SqlParameter("@BaseImage", imageData.Base64),
                        new SqlParameter("@USER_ID", USER_ID), new SqlParameter("@PASSWORD", PASSWORD), new SqlParameter("@VERSION", version), new SqlParameter("@PHONE_NO", PHONE_NO), new SqlParameter("@User_Agent", User_Agent));
                    if (r > 0)
                    {
                        // Only HomeWorkSbmitStudentsWise rows are processed, so images in video
                        // submissions stay in the table.
                        ImageResizeStudents();
                        // Reads the student's newest submission. For the video table, VH_W_ID is
                        // aliased as H_W_ID so both queries return the same column names.
                        String q = "SELECT TOP (1) StuRet_H_W_ID,H_W_ID, SchoolId, ClassID, Subject,  Text, BaseImage, HWDate, RectimeStam FROM HomeWorkSbmitStudentsWise WHERE StudentId = @StudentId ORDER BY StuRet_H_W_ID DESC";
                        if (imageData.H_W_ID.Contains("V"))
                        {
                            q = "SELECT TOP (1) StuRet_H_W_ID,VH_W_ID As H_W_ID, SchoolId, ClassID, Subject,  Text, BaseImage, HWDate, RectimeStam FROM UploadVideoByAppSubmitByStudents WHERE StudentId = @StudentId ORDER BY StuRet_H_W_ID DESC";
                        }

                        SqlDataAdapter ada = new SqlDataAdapter(q, con);
                        // A null StudentId is bound as an empty string.
                        ada.SelectCommand.Parameters.AddWithValue("@StudentId", imageData.StudentId ?? "");
                        con.Open();
                        ada.Fill(dt);
                        con.Close();
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // The reply's Id is StuRet_H_W_ID, the submission's own id, not the
                            // homework id. Success needs r to equal exactly 1.
                            if (r == 1)
                            {
                                sucessfully.Status = "Success";
                                sucessfully.Message = "Update Successfully";
                                sucessfully.Id = dt.Rows[0]["StuRet_H_W_ID"].ToString();
                            }
                        }
                    }
                    else
                    {
                        // The insert batch returned zero or a negative value.
                        sucessfully.Status = "Faild";
                        sucessfully.Message = "";
                        sucessfully.Id = "";
                    }
                }
                else
                {
                    // Neither text nor image was sent, so nothing is inserted.
                    sucessfully.Status = "Faild";
                    sucessfully.Message = "";
                    sucessfully.Id = "";
                }
            }
            catch (Exception ie)
            {
                sucessfully.Status = "Faild";
                sucessfully.Message = ie.Message;
                sucessfully.Id = "";
            }
            return sucessfully;
        }

        /// <summary>
        /// Writes the student image (BaseImage) and the teacher's reply image (Tech_BaseImage) of
        /// each pending submission to files. flg is declared outside the loop, so a row with
        /// neither image gets the HFleg value left by the previous row, starting from 1.
        /// </summary>
        protected void ImageResizeStudents()
        {
            string DataImg = null;
            string DataImg2 = null;
            int flg = 1;
            IUD.Query = "SELECT StuRet_H_W_ID FROM HomeWorkSbmitStudentsWise Where (HFleg = 0) Order By StuRet_H_W_ID DESC";
            DataTable dtSt_R = IUD.FetchToDataBase();
            // Each row has its own try block. If decoding or writing fails, that row is not
            // updated and keeps HFleg 0, so the next call tries it again.
            for (int i = 0; i < dtSt_R.Rows.Count; i++)
            {
                try
                {
                    IUD.Query = "SELECT BaseImage,Tech_BaseImage, StuRet_H_W_ID FROM HomeWorkSbmitStudentsWise Where (StuRet_H_W_ID=" + dtSt_R.Rows[i]["StuRet_H_W_ID"].ToString() + ") ";
                    DataTable dt1 = IUD.FetchToDataBase();
                    // Both columns are converted from the URL-safe base64 alphabet, '-' to '+' and
                    // '_' to '/'. A null column becomes an empty string.
                    DataImg = dt1.Rows[0]["BaseImage"].ToString().Replace('-', '+').Replace('_', '/');
                    DataImg2 = dt1.Rows[0]["Tech_BaseImage"].ToString().Replace('-', '+').Replace('_', '/');
                    if (!string.IsNullOrEmpty(DataImg))
                    {
                        byte[] buffer2 = Convert.FromBase64String(DataImg);
                        // The student image is saved as id.jpg, for example 7.jpg.
                        File.WriteAllBytes("C:\\Solnora Com\\eduindialogin\\HomeworkCheckStudents/" + dtSt_R.Rows[i]["StuRet_H_W_ID"].ToString() + ".jpg", buffer2);
                        DataImg = "True";
                        flg = 1;
                    }
                    if (!string.IsNullOrEmpty(DataImg2))
                    {
                        byte[] buffer2 = Convert.FromBase64String(DataImg2);
                        // The teacher image is saved as id_R.jpg. Its flg of 2 takes precedence
                        // over the student image's 1.
                        File.WriteAllBytes("C:\\Solnora Com\\eduindialogin\\HomeworkCheckStudents/" + dtSt_R.Rows[i]["StuRet_H_W_ID"].ToString() + "_R.jpg", buffer2);
                        DataImg2 = "True";
                        flg = 2;
                    }
                    // Each column becomes 'True' when its image was written and '' when it was
                    // empty. A column that fails to decode is never reached here, because the
                    // exception skips this update.
                    IUD.Query = "UPDATE HomeWorkSbmitStudentsWise SET BaseImage = '" + DataImg + "', Tech_BaseImage='" + DataImg2 + "', HFleg=" + flg + " WHERE (StuRet_H_W_ID = " + dtSt_R.Rows[i]["StuRet_H_W_ID"].ToString() + ")";
                    IUD.Update();
                }
                catch (Exception ex)
                {

                }
            }
        }
        #endregion    
    }

}
