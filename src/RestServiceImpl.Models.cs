/*
 * Defines plain data-carrier classes nested inside the partial RestServiceImpl, each made only of
 * public auto-properties with no constructors, validation or behaviour. Most fields are strings,
 * including ones that hold dates, amounts and identifiers, so any parsing, formatting or range
 * checking is left to whatever code fills or reads them. Four types act as containers:
 * A_Attendance, A_StudentFeeMaster, A_StudentFeeDepositDetail and A_MarksUpdateSubjectWise each
 * hold a List of a row type declared in this file. No property has an initializer, so every string
 * and List starts null, every bool false and every int zero until a caller assigns it.
 */
namespace RestService
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Security.Policy;
    using System.Net.NetworkInformation;

    public partial class RestServiceImpl : IRestServiceImpl
    {
        public partial class A_LOGIN
        {
            /// <summary>
            /// A_LOGIN is the only class here marked partial. The compiler merges every partial
            /// declaration of A_LOGIN inside RestServiceImpl into one type, so a property added
            /// here must not reuse a name already declared in another part of it.
            /// </summary>
            public string SchoolLogo { get; set; }

            public string AutoUpdate { get; set; }

        }


        /// <summary>
        /// One row per student that also carries the owning ClgId and ClassID. All five values are
        /// strings, so numeric-looking IDs compare as text: under ordinal ordering "10" sorts
        /// before "9".
        /// </summary>
        public class A_GETALLSTUDENTS
        {
            public string ClgId { get; set; }

            public string ClassID { get; set; }

            public string StudentId { get; set; }

            public string Stu_Name { get; set; }

            public string F_Name { get; set; }
        }

        /// <summary>
        /// Class, ClassId and ClassInRoman are three independent strings, and nothing in this type
        /// keeps them consistent with each other.
        /// </summary>
        public class A_STUDENTINFO
        {
            public string Name { get; set; }

            public string FatherName { get; set; }

            public string MotherName { get; set; }

            public string College { get; set; }

            public string Hostel { get; set; }

            /// <summary>
            /// Dob is plain text with no date format enforced, so a reader gets back exactly what
            /// the producer wrote.
            /// </summary>
            public string Dob { get; set; }

            /// <summary>
            /// The name is lowercase, unlike its siblings. C# member access is case-sensitive, so
            /// code must write mobile here, while A_AttendanceData and A_StudentFee spell it
            /// Mobile.
            /// </summary>
            public string mobile { get; set; }

            public string ClassId { get; set; }

            public string Class { get; set; }

            public string ClassInRoman { get; set; }

            public string Section { get; set; }

            public string Photo { get; set; }

            public string Village { get; set; }

            public string RollNo { get; set; }

            public string ScholarNo { get; set; }
        }

        public class CPostATTENDANCE
        {
            /// <summary>
            /// Both this StudentId and the Att_Date below are strings, so an attendance date is
            /// never checked or normalised by this type.
            /// </summary>
            public string StudentId { get; set; }

            public string Att_Date { get; set; }
        }
        public class Success
        {
            /// <summary>
            /// Status and Message are both free text. Sucessfully, further down, carries the same
            /// two fields plus an Id.
            /// </summary>
            public string Status { get; set; }
            public string Message { get; set; }
        }

        public class A_STUDENTATTENDANCE
        {
            /// <summary>
            /// SNo is a string here and in the other lookup rows, so a row number is not guaranteed
            /// to be numeric.
            /// </summary>
            public string SNo { get; set; }

            public string Date { get; set; }

            public string Status { get; set; }
        }

        public class A_AllSchool
        {
            /// <summary>
            /// Lookup row that pairs an ID and a code with a display name. A_AllTeacher,
            /// A_AllClass, A_AllDepartment, A_Class_Section and A_GetAllSubjectClass follow the
            /// same shape, with different field names.
            /// </summary>
            public string ClgId { get; set; }

            public string Clg_Code { get; set; }

            public string Clg_Name { get; set; }

        }

        public class A_AllTeacher
        {
            public string SNo { get; set; }

            public string StaffID { get; set; }

            public string TeacherName { get; set; }


        }


        public class A_AllClass
        {
            public string SNo { get; set; }

            public string Class_Stre_Code { get; set; }

            public string CName { get; set; }

        }

        public class A_AllDepartment
        {
            public string DepartmentID { get; set; }

            public string DepartmentName { get; set; }
        }

        public class A_Class_Section
        {
            public string SNo { get; set; }

            public string SectionID { get; set; }

            public string SectionName { get; set; }
        }

        public class A_GetAllSubjectClass
        {
            public string SubjectId { get; set; }

            public string SubjectCode { get; set; }

            public string SubjectName { get; set; }

        }

        public class PictureData
        {

            /// <summary>
            /// Base64 is an ordinary string. This class neither decodes nor checks it, so an empty
            /// or malformed value is held exactly as given.
            /// </summary>
            public string Base64 { get; set; }

            public string SchoolId { get; set; }

            public string ClassID { get; set; }

            public string Section { get; set; }

            public string Subject { get; set; }

            public string Type { get; set; }

            public string Text { get; set; }

            /// <summary>
            /// HWDate is text, like the other date fields in this file, so its format depends on
            /// whoever sets it.
            /// </summary>
            public string HWDate { get; set; }

            
            public string StudentId { get; set; }

            public string H_W_ID { get; set; }

            public string USER_ID { get; set; }

            public string Hyperlink { get; set; }

        }

        public class C_CheckASSIGNMENTDATA
        {
            public string SchoolId { get; set; }

            /// <summary>
            /// FDate and TDate are independent strings. Nothing here requires FDate to come before
            /// TDate or either of them to parse as a date.
            /// </summary>
            public string FDate { get; set; }

            public string TDate { get; set; }

            public string ClassID { get; set; }

            public string Section { get; set; }

            public string Subject { get; set; }

            /// <summary>
            /// HCheck is a string, whereas the check flags in C_Student_HomeWork and
            /// A_SENDASSIGNMENTDATAALLSUBJECT are bools. Code that copies between these types has
            /// to convert explicitly.
            /// </summary>
            public string HCheck { get; set; }

        }


        public class C_Student_HomeWork
        {
            public string Stu_HW_Id { get; set; }

            public string ScholarNo { get; set; }

            public string Roll_No { get; set; }

            public string Student_Name { get; set; }

            public string Fathers_Name { get; set; }

            public string SubjectName { get; set; }

            public string HWDate { get; set; }

            /// <summary>
            /// As a bool with no initializer, IS_CHECKED reads false on any instance where it was
            /// never set.
            /// </summary>
            public bool IS_CHECKED { get; set; }
            
        }

        public class P_StuHomeWork
        {
            public string Stu_HW_Id { get; set; }

            /// <summary>
            /// The Check_ fields and the Tech_ fields form two parallel groups, each with text,
            /// image, URL and date. Each of the eight is set on its own, and an unset one stays
            /// null.
            /// </summary>
            public string Check_Text { get; set; }

            public string Check_BaseImage { get; set; }
            
            public string Check_Url { get; set; }

            public string Check_Date { get; set; }
            
            public string Tech_Text { get; set; }

            public string Tech_BaseImage { get; set; }

            public string Tech_Url { get; set; }

            public string Tech_Date { get; set; }
        }
        

        public class Sucessfully
        {
            public string Status { get; set; }

            public string Message { get; set; }

            /// <summary>
            /// Id is the only field Sucessfully adds to the Success shape. Its Id is a string, so
            /// callers that need a number must parse it.
            /// </summary>
            public string Id { get; set; }
        }

        public class A_SENDASSIGNMENTDATA
        {
            public string H_W_ID { get; set; }

            public string SchoolId { get; set; }

            public string ClassID { get; set; }

            public string Section { get; set; }

            public string Subject { get; set; }

            public string Type { get; set; }

            public string Text { get; set; }

            public string HWDate { get; set; }

            /// <summary>
            /// Compared with PictureData, this shape replaces Base64 with BaseImage and Url and has
            /// no StudentId or USER_ID. Mapping one type to the other drops those fields.
            /// </summary>
            public string BaseImage { get; set; }

            public string Url { get; set; }

            public string Hyperlink { get; set; }
            
        }

        public class A_SENDASSIGNMENTDATAALLSUBJECT
        {
            public string H_W_ID { get; set; }

            public string SchoolId { get; set; }

            public string ClassID { get; set; }

            public string SubjectId { get; set; }

            public string SubjectCode { get; set; }

            public string SubjectName { get; set; }

            /// <summary>
            /// Status, IS_CHECKED and IS_SUBMITTED are independent fields. The class lets a row
            /// claim IS_CHECKED true while IS_SUBMITTED is false.
            /// </summary>
            public string Status { get; set; }

            public bool IS_CHECKED { get; set; }

            public bool IS_SUBMITTED { get; set; }

            /// <summary>
            /// Homework_CheckedID is the only string here that is not also a column of
            /// A_GetAllSubjectClass.
            /// </summary>
            public string Homework_CheckedID { get; set; }
        }

        public class A_Attendance
        {
            public string SchoolId { get; set; }

            public string SMSLanguage { get; set; }

            public string SMSTo { get; set; }

            public string Type { get; set; }

            public string ClassId { get; set; }

            public string ClassName { get; set; }

            public string SectionId { get; set; }
            
            public string AttendanceById { get; set; }

            /// <summary>
            /// The property name AttendaceByName must be used exactly as spelled.
            /// </summary>
            public string AttendaceByName { get; set; }

            public string SchoolName { get; set; }

            public string AttendanceDate { get; set; }

            public string AttendanceSubjectId { get; set; }

            public string AttendanceSubjectName { get; set; }

            /// <summary>
            /// Starts null. Iterating AttendanceData before it is assigned throws
            /// NullReferenceException, so a caller building an A_Attendance must set it, even to an
            /// empty list.
            /// </summary>
            public List<A_AttendanceData> AttendanceData { get; set; }

            public string DepartmentId { get; set; }

            public string DepartmentName { get; set; }
        }

        public class A_AttendanceData
        {
            /// <summary>
            /// ClassId and ClassName appear both on A_Attendance and on each row here, and nothing
            /// ties a row's values to its parent's.
            /// </summary>
            public string ClassId { get; set; }

            public string ClassName { get; set; }

            public string StudentId { get; set; }

            public string StudentName { get; set; }

            public string FatherName { get; set; }

            public string Village { get; set; }

            public string ScholarNo { get; set; }

            public string Mobile { get; set; }

            public string RollNo { get; set; }

            public string RegNo { get; set; }

            /// <summary>
            /// IsPresent defaults to false, so a row built without setting it reads as not present.
            /// </summary>
            public bool IsPresent { get; set; }

            public string Type { get; set; }

            public string DepartmentId { get; set; }

            public string DepartmentName { get; set; }

            public string TeacherId { get; set; }

            public string TeacherName { get; set; }
        }

        public class A_StudentFeeMaster
        {
            public string StudentId { get; set; }
            public string StudentName { get; set; }
            public string FatherName { get; set; }
            public string ClassId { get; set; }
            public string ClassName { get; set; }
            public string RollNo { get; set; }
            /// <summary>
            /// FEE_TOTAL, DepAmt and DisAmt are strings, so any arithmetic needs parsing first.
            /// Adding them directly concatenates, for example "1500" + "200" gives "1500200", not
            /// 1700.
            /// </summary>
            public string FEE_TOTAL { get; set; }
            public string DepAmt { get; set; }
            public string DisAmt { get; set; }
            public string Remark { get; set; }
            /// <summary>
            /// Both FeeDetails and FeeDepositHistory start null and are separate collections;
            /// nothing links a detail line to a deposit entry.
            /// </summary>
            public List<A_FeeDetails> FeeDetails { get; set; }
            public List<A_FeeDepositHistory> FeeDepositHistory { get; set; }
            public string clgId { get; set; }
            public string deposit_by { get; set; }
            public string deposit_by_roll { get; set; }
        }
        public class A_FeeDetails
        {
            public string FeeCode { get; set; }
            public string FeeType { get; set; }
            public string Fee { get; set; }
            public string FeeTime { get; set; }
            public string FeeTotal { get; set; }
            public string Recived { get; set; }
            public string Adjest { get; set; }
            /// <summary>
            /// Balance is stored, not computed. The class does not derive it from FeeTotal, Recived
            /// and Adjest, so it stays correct only if the producer sets all four together.
            /// </summary>
            public string Balance { get; set; }
        }
        public class A_FeeDepositHistory
        {
            public string ReciptNo { get; set; }
            /// <summary>
            /// PayAmount and Adjment are strings. A receipt total must be parsed from them, because
            /// the class holds no numeric value.
            /// </summary>
            public string PayAmount { get; set; }
            public string Adjment { get; set; }
            public string date { get; set; }
            public string PaymentType { get; set; }
        }

        public class A_StudentFeeDepositDetail
        {
            public string SchoolName { get; set; }
            public string SchoolAddress { get; set; }
            public string SchoolMobileNo { get; set; }
            public string SchoolEmail { get; set; }
            public string ReceiptNo { get; set; }
            public string ReceiptDate { get; set; }
            public string StudentId { get; set; }
            public string StudentName { get; set; }
            public string FatherName { get; set; }
            public string RollNo { get; set; }
            public string ClassName { get; set; }
            public string SectionName { get; set; }
            /// <summary>
            /// AmountInWords is set independently of DepositAmount, and this class does not check
            /// that the words match the figure.
            /// </summary>
            public string AmountInWords { get; set; }
            public string TotalFee { get; set; }
            public string FeeAmount { get; set; }
            public string DepositAmount { get; set; }
            public string DiscountAmount { get; set; }
            public string BalanceAmount { get; set; }
            public string PaymentType { get; set; }
            public string Remark { get; set; }
            /// <summary>
            /// The collection name feeSlipDetails is camel-cased, unlike the other properties here,
            /// and it must be used exactly as spelled. It starts null.
            /// </summary>
            public List<A_FeeDepositDetail> feeSlipDetails { get; set; }
        }
        public class A_FeeDepositDetail
        {
            public string Sno { get; set; }
            public string FeeType { get; set; }
            public string RecAmount { get; set; }
            public string AdjAmount { get; set; }
            public string BalAmount { get; set; }
        }

        public class UpdateFcmKey
        {
            public string UserName { get; set; }

            /// <summary>
            /// Fcm_Key is a plain string paired with UserName. The type itself does not check that
            /// either is present.
            /// </summary>
            public string Fcm_Key { get; set; }
        }

       
        public class A_Alerts
        {
            public string Id { get; set; }

            public string CreatedOn { get; set; }

            public string AssignedTo { get; set; }

            /// <summary>
            /// ReadStatus and Actionable default to false, while Deleted is a string and therefore
            /// starts null rather than false.
            /// </summary>
            public bool ReadStatus { get; set; }

            public bool Actionable { get; set; }

            public string Action { get; set; }

            /// <summary>
            /// Action and ActionId are independent strings. An instance can have Actionable true
            /// with both still null.
            /// </summary>
            public string ActionId { get; set; }

            public string Deleted { get; set; }

            public string Title { get; set; }

            public string Description { get; set; }
        }

        public class A_Village
        {
            /// <summary>
            /// Lookup row pairing VillID with VillName, in the same shape as the other ID/name
            /// rows.
            /// </summary>
            public string VillID { get; set; }

            public string VillName { get; set; }
        }

        public class A_StudentFee
        {
            public string GroupCode { get; set; }

            public string StudentId { get; set; }

            public string StudentName { get; set; }

            public string FatherName { get; set; }

            public string Mobile { get; set; }

            public string Village { get; set; }

            public string RollNo { get; set; }

            public string ClassName { get; set; }

            public string SectionName { get; set; }

            /// <summary>
            /// TotalFee and BalFee are strings, so comparing them as amounts requires parsing: as
            /// text, "900" orders after "1000".
            /// </summary>
            public string TotalFee { get; set; }

            public string BalFee { get; set; }

            public string StudentImage { get; set; }
            public string ScholarNo { get; set; }
            /// <summary>
            /// GroupItemClicked is the only int in this class and defaults to 0 on a fresh
            /// instance.
            /// </summary>
            public int GroupItemClicked { get; set; }

        }

        public class UploadedFile
        {
            public string FilePath { get; set; }

            /// <summary>
            /// FileLength is text, not a number, so a size check must parse it first.
            /// </summary>
            public string FileLength { get; set; }

            public string FileName { get; set; }

            public string Status { get; set; }

            /// <summary>
            /// Ext is stored separately from FileName, and nothing here keeps the two in agreement.
            /// </summary>
            public string Ext { get; set; }


        }


        public class A_GetAllUploadVideo_Pdf_Audio
        {
            public string H_W_ID { get; set; }
            
            public string SchoolId { get; set; }

            public string Class { get; set; }
            
            public string Title { get; set; }

            public string SubjectId { get; set; }

            public string SubjectCode { get; set; }
            
            public string SubjectName { get; set; }

            public string LinkUrl { get; set; }

            public string Ext { get; set; }
            
            /// <summary>
            /// LinkUrl and FileUrl are separate strings, and the class does not require either one
            /// to be set.
            /// </summary>
            public string FileUrl { get; set; }
        }

        public class A_GetStudentWiseLiveStream
        {
            public string Live_ID { get; set; }

            public string SchoolId { get; set; }

            public string ClassID { get; set; }

            public string Section { get; set; }

            public string Subject { get; set; }

            public string HWDate { get; set; }

            public string StaffID { get; set; }

            /// <summary>
            /// StartTime and EndTime are strings with no ordering enforced, so an end value earlier
            /// than the start is held as given.
            /// </summary>
            public string StartTime { get; set; }

            public string EndTime { get; set; }
            
            public string Hyperlink { get; set; }

            public string Text { get; set; }

            public string Status { get; set; }
        }


        public class A_Term
        {
            /// <summary>
            /// Lookup row pairing TermID with TermText.
            /// </summary>
            public string TermID { get; set; }

            public string TermText { get; set; }
        }

        public class A_MarksUpdateSubjectWise
        {
            public string SchoolId { get; set; }

            /// <summary>
            /// SubjectWiseStudentList starts null. SchoolId is held once on the parent, while
            /// class, term, section and subject repeat on every row.
            /// </summary>
            public List<A_SubjectWiseStudentList> SubjectWiseStudentList { get; set; }
        }

        public class A_SubjectWiseStudentList
        {
            public string ClassId { get; set; }

            public string TermId { get; set; }

            public string Section { get; set; }

            public string SubjectId { get; set; }

            public string SubjectName { get; set; }

            public string FatherName { get; set; }

            /// <summary>
            /// The Max_ fields are ints that pair with Obt, Pra, Act and Orl below. The class sets
            /// no range on either side, so Obt = 45 with Max_Obt = 40 is stored as given.
            /// </summary>
            public int Max_Obt { get; set; }

            public int Max_Pra { get; set; }

            public int Max_Act { get; set; }

            public int Max_Orl { get; set; }

            public string MAUTOID { get; set; }

            public string StudentId { get; set; }

            public string StudentName { get; set; }

            public string ScholarNo { get; set; }

            public string RollNo { get; set; }

            /// <summary>
            /// Obtained values default to 0, so an unset mark cannot be told apart from a real zero
            /// by reading this property.
            /// </summary>
            public int Obt { get; set; }

            public int Pra { get; set; }

            public int Act { get; set; }

            public int Orl { get; set; }

            /// <summary>
            /// Status is free text, set independently of the mark fields.
            /// </summary>
            public string Status { get; set; }
            
            public string ClassName { get; set; }
            
            public string SectionName { get; set; }
        }

        public class A_Notification
        {
            /// <summary>
            /// Each instance carries its school, class and section IDs along with one student's
            /// contact fields; the type has no list and describes a single recipient.
            /// </summary>
            public string SchoolId { get; set; }

            public string ClassId { get; set; }

            public string ClassName { get; set; }

            public string SchoolName { get; set; }

            public string StudentId { get; set; }

            public string SectionId { get; set; }

            public string StudentName { get; set; }

            public string Mobile { get; set; }

            public string RollNo { get; set; }

            public string RegNo { get; set; }
        }

        public class A_SignUp
        {
            /// <summary>
            /// Property names here are upper-case with underscores and must be used exactly as
            /// spelled.
            /// </summary>
            public string STUDENT_NAME { get; set; }

            public string FATHER_NAME { get; set; }

            public string SCHOOL_NAME { get; set; }

            public string SCHOOL_ADDRESS { get; set; }

            public string CLASS { get; set; }

            public string DOB { get; set; }

            public string ADDRESS { get; set; }

            public string MOBILE_USERID { get; set; }

            /// <summary>
            /// PASSWORD is an ordinary string property like the others, with no processing in this
            /// class.
            /// </summary>
            public string PASSWORD { get; set; }

            /// <summary>
            /// PHOTO is a plain string; this class does not check or transform its contents.
            /// </summary>
            public string PHOTO { get; set; }           
        }
    }
}
