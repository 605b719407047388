/*
 * Declares the contract the host in Program.cs exposes, each member becoming one HTTP endpoint
 * that TemplateOperationSelector routes through the WebInvoke on its implementing method.
 * Parameter names matter: each parameter is filled from the URI template variable of the same
 * name, compared without case, and a parameter with no such variable is read from the request body
 * instead. Stream parameters take the raw body. Return values are serialized by
 * DataContractJsonSerializer, and in wrapped body style the method name becomes the reply key, so
 * renaming a member changes both routing and the JSON clients see.
 */
using System.IO;
using System.ServiceModel;

namespace RestService
{
    // The service contract: one operation for each endpoint. The [WebInvoke] attributes stay on RestServiceImpl.
    [ServiceContract]
    public interface IRestServiceImpl
    {
        /// <summary>
        /// PictureData is filled by deserializing the whole JSON request body into it, unless the
        /// template happens to declare a variable named imageData; the other RestServiceImpl-typed
        /// parameters below are read the same way.
        /// </summary>
        [OperationContract]
        RestServiceImpl.Sucessfully SENDASSIGNMENTDATA(RestServiceImpl.PictureData imageData);

        [OperationContract]
        RestServiceImpl.Sucessfully SENDASSIGNMENTDATABYFORMDATA(RestServiceImpl.PictureData imageData);

        [OperationContract]
        RestServiceImpl.Sucessfully SENDASSIGNMENTDATABYSTUDENT(RestServiceImpl.PictureData imageData);

        /// <summary>
        /// The template must name SchoolId, ClassID, Subject, FDate and ToDate; since names are
        /// compared case-insensitively, ClassID still binds to a {ClassId} variable.
        /// </summary>
        [OperationContract]
        RestServiceImpl.A_GetAllUploadVideo_Pdf_Audio[] GetAllUploadVideo_Pdf_Audio(string SchoolId, string ClassID, string Subject, string FDate, string ToDate);

        [OperationContract]
        RestServiceImpl.Success PostLiveStream(RestServiceImpl.A_GetStudentWiseLiveStream StudentWiseLiveStream);

        [OperationContract]
        RestServiceImpl.A_GetStudentWiseLiveStream[] GetStudentWiseLiveStream(string SchoolId, string StudentId, string Date);

        /// <summary>
        /// With no parameters the formatter's loop over message parts does nothing, so only the
        /// HTTP method and the path need to match.
        /// </summary>
        [OperationContract]
        RestServiceImpl.A_Term[] GetAllTerm();

        [OperationContract]
        RestServiceImpl.A_StudentFeeDepositDetail GetFeeDepositDetailsForReceipt(string StudentId);

        [OperationContract]
        RestServiceImpl.A_StudentFeeDepositDetail[] GetFeeDepositDetailsForReceiptGroup(string SchoolId, string GroupCode);

        [OperationContract]
        RestServiceImpl.Sucessfully PostUpdateFcmKey(RestServiceImpl.UpdateFcmKey UFCM);

        [OperationContract]
        RestServiceImpl.A_Alerts[] Alerts(string UserID);

        [OperationContract]
        RestServiceImpl.Sucessfully PostAlerts(RestServiceImpl.A_Alerts UAlerts);

        [OperationContract]
        RestServiceImpl.A_Village[] Village(string SchoolId);

        /// <summary>
        /// Parameters are bound by name, not by their position in the URI, so the template may list
        /// these nine variables in any order.
        /// </summary>
        [OperationContract]
        RestServiceImpl.A_StudentFee[] StudentFeeDeposit(string SchoolId, string LoginId, string LoginRole, string ClassID, string Section, string Mobile, string VillId, string ScholarNo, string GroupCode);

        [OperationContract]
        RestServiceImpl.A_GETALLSTUDENTS[] GETALLSTUDENTS_SchoolWise(string Mob, string ClgId);

        [OperationContract]
        RestServiceImpl.A_STUDENTINFO[] STUDENTINFO(string ClgId, string StudentId);

        [OperationContract]
        RestServiceImpl.A_STUDENTATTENDANCE[] STUDENTATTENDANCE(string Month, string StudentId);

        [OperationContract]
        RestServiceImpl.Success Post_Stu_ATTENDANCE(RestServiceImpl.CPostATTENDANCE S_Att);

        [OperationContract]
        RestServiceImpl.A_AllSchool[] GETALLSchool();

        [OperationContract]
        RestServiceImpl.A_AllClass[] GETALLClasses();

        [OperationContract]
        RestServiceImpl.A_AllTeacher[] GETALLTeacher(string ClgId);

        [OperationContract]
        RestServiceImpl.A_AllClass[] GETALLClassesSChoolWise(string ClgId, string LoginId, string LoginRole);

        [OperationContract]
        RestServiceImpl.A_Class_Section[] School_Class_Section(string SchoolId, string LoginId, string LoginRole, string ClassID);

        [OperationContract]
        RestServiceImpl.A_GetAllSubjectClass[] GetAllSubjectClass(string SchoolId, string ClassID);

        [OperationContract]
        RestServiceImpl.A_SENDASSIGNMENTDATAALLSUBJECT[] GetASSIGNMENTDATA_AllSubject(string SchoolId, string StudentId, string Date);

        /// <summary>
        /// Returns a single object rather than an array; in wrapped style the reply is
        /// {"GetAttendanceResult": {...}}, with the key taken from this method name.
        /// </summary>
        [OperationContract]
        RestServiceImpl.A_Attendance GetAttendance(string SchoolId, string LoginId, string LoginRole, string ClassID, string Section, string AttendanceDate, string Type, string OrderBy);

        [OperationContract]
        RestServiceImpl.Sucessfully PostAttendance(RestServiceImpl.A_Attendance Attendance);

        [OperationContract]
        RestServiceImpl.A_AllDepartment[] GETALLDepartmentSchoolWise(string SchoolId);

        [OperationContract]
        RestServiceImpl.C_Student_HomeWork[] StudentCheckHomework(RestServiceImpl.C_CheckASSIGNMENTDATA[] Chk_Hw);

        [OperationContract]
        RestServiceImpl.P_StuHomeWork StudentCheckHomeworkDetails(string Stu_HW_Id);

        [OperationContract]
        RestServiceImpl.Success StudentHomeworkChecked(RestServiceImpl.P_StuHomeWork PStu_HW);

        [OperationContract]
        RestServiceImpl.P_StuHomeWork HOMEWORK_RESPONSE(string Stu_HW_Id);

        [OperationContract]
        RestServiceImpl.A_SENDASSIGNMENTDATA GetASSIGNMENTDATA(string H_W_ID);

        [OperationContract]
        RestServiceImpl.A_Attendance GetTeacherAttendance(string SchoolId, string LoginId, string LoginRole, string DepartmentID, string AttendanceDate, string OrderBy);

        [OperationContract]
        RestServiceImpl.Sucessfully PostTeacherAttendance(RestServiceImpl.A_Attendance Attendance);

        [OperationContract]
        RestServiceImpl.A_StudentFeeMaster GetFeeDetails(string StudentId);

        [OperationContract]
        RestServiceImpl.A_StudentFeeMaster GetFeeDetailsPTA(string StudentId);

        [OperationContract]
        RestServiceImpl.A_MarksUpdateSubjectWise[] GetSubjectWiseMarks(string SchoolId, string ClassID, string Section, string TermId, string SubjectId);

        [OperationContract]
        RestServiceImpl.Success PostSubjectWiseMarks(RestServiceImpl.A_MarksUpdateSubjectWise Stu_MarksUpdate);

        [OperationContract]
        RestServiceImpl.A_Notification[] GetStudentsList(string SchoolId, string ClassID, string Section);

        [OperationContract]
        RestServiceImpl.Sucessfully ForgetPassword(string Mob);

        [OperationContract]
        RestServiceImpl.Sucessfully MobileAutoUpdate(string AutoUpdate);

        [OperationContract]
        RestServiceImpl.A_SignUp SignUpUserDetails(string USERID);

        [OperationContract]
        RestServiceImpl.Success PostSignUpUser(RestServiceImpl.A_SignUp SignUp);

        [OperationContract]
        RestServiceImpl.Success PostUserEditProfile(RestServiceImpl.A_SignUp SignUp);

        [OperationContract]
        RestServiceImpl.A_StudentFeeDepositDetail PostFeeDeposit(RestServiceImpl.A_StudentFeeMaster FeeMaster);

        /// <summary>
        /// A Stream parameter is filled with the message's own stream when the message type exposes
        /// one, otherwise with bytes decoded from a base64 body element.
        /// </summary>
        [OperationContract]
        RestServiceImpl.UploadedFile Upload(Stream Uploading);

        /// <summary>
        /// The bool result is written as JSON true or false, or under a PostVideoUploadResult key
        /// when the style is wrapped.
        /// </summary>
        [OperationContract]
        bool PostVideoUpload(Stream stream);
    }
}
