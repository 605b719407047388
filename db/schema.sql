-- The service's own tables and its three stored procedures (as functions), for PostgreSQL.
-- Load stubs/sqlserver/tsql.sql first: it makes schema dbo and puts it on the search path.
SET search_path = dbo, public;

CREATE TABLE tbl_college (ClgId serial PRIMARY KEY, Clg_Code text, Clg_Name text, shortname text, Clg_Address text, Clg_Mobile text, Clg_Email text, FeeShowMobile integer DEFAULT 0);
CREATE TABLE Department (DepartmentID serial PRIMARY KEY, DepartmentName text, ClgId integer);
CREATE TABLE Employee (StaffID serial PRIMARY KEY, ClgId integer, UserName text, StaffName text, FatherName text, MobileNo text, DateOfJoining date, Department integer);
CREATE TABLE MasterClass (Class_Code serial PRIMARY KEY, Class_Name text);
CREATE TABLE MasterStream (Stre_Code serial PRIMARY KEY, Stre_Name text);
CREATE TABLE Master_Class_Stream (Class_Stre_Code serial PRIMARY KEY, Class_Code integer, Stre_Code integer, Class_Name text);
CREATE TABLE Section (SectionID serial PRIMARY KEY, SectionName text, MCSID integer, ClgId integer);
CREATE TABLE MOBILE_APP_CLASS_SECTION_PERMISSION (ClgId integer, MCSID integer, SectionID integer, LoginId integer, LoginRole text);
CREATE TABLE MyVillage (VillAutoID serial PRIMARY KEY, VillName text);
CREATE TABLE Vill_Clg_Wise (VillAutoID integer, ClgId integer);
CREATE TABLE Hostel (HostelID serial PRIMARY KEY, HostelName text);
CREATE TABLE Hostelers (HostelID integer, StudentId integer, ClgId integer);
CREATE TABLE Student (StudentId serial PRIMARY KEY, ClgId integer, MCSID integer, Section integer, Student_name text, Fathers_Name text, Mother_Name text, Contact_No text,
  Roll_No integer, ScholarNo text, DOB date, DateOfAdmission date, Photo bytea, VillAutoID integer, DeActivate text DEFAULT 'P', LogBy text);
CREATE TABLE StudentGroupMaster (GroupCode text, stuid integer, MCSID integer, COLID integer);
CREATE TABLE Attendance (AttendanceID serial PRIMARY KEY, Class integer, Session text, Date date, AttendanceDate timestamp, StudentId integer, Time text, Status text,
  ClgId integer, LogBy text, LogType text, type text);
CREATE TABLE EmpAttandance (AutoID serial PRIMARY KEY, Staffid integer, Deptid integer, AtDate timestamp, Session text, Ondate date, Status text, ClgId integer,
  LogBy text, Logtype text, type text);

CREATE TABLE Class_Wise_Fee_Structure (FeeStrAutoId serial PRIMARY KEY, FeeCode text, FeeType text);
CREATE TABLE FEE_STUDENT_MASTER (SWFID serial PRIMARY KEY, StudentId integer, MCSID integer, FEE_TOTAL integer);
CREATE TABLE FEE_DETAILS_STUDENTS (FDID serial PRIMARY KEY, SWFID integer, StudentId integer, FeeStrAutoId integer, Fee integer, FTime integer, FTotal integer,
  FREC_AMT integer DEFAULT 0, F_ADJ integer DEFAULT 0, FBAL_AMT integer);
CREATE TABLE FEE_DepositMaster (AutoID serial PRIMARY KEY, ReciptNo integer, StudentId integer, SWFID integer, FeeAmount integer, PayAmount numeric, AmtInWord text,
  Date date, RecTimeStamp timestamp, ClgId integer, BalAmount integer, Remark text, Adjment numeric, PaymentType text);
CREATE TABLE Fee_DepositDetails (AutoID serial PRIMARY KEY, ReciptNo integer, FDID integer, SWFID integer, RecivedAmt integer, AdjAmt integer, BalAmt integer,
  ClgId integer, FeeType text);
CREATE TABLE StudentPTAFeeDeposit (id serial PRIMARY KEY, RecieptNo integer, clgId integer, StudentId integer, PTA_Fee integer, deposit_remark text, deposit_type text,
  deposit_date date, deposit_by text, deposit_by_roll text);
CREATE TABLE E_LedgerTrans (LedgerTransID serial PRIMARY KEY, TypID text, GrpID text, GrpNam text, ChildID text, ChildNam text, ClgID integer, ScholarNo text,
  StudentID integer, FeeDepositMstID integer, StaffID integer, SallaryID integer, VouchNum integer, VouchNarr text, VouchDat timestamp, VouchAmt numeric,
  AmtTypID integer, AmtTyp text, AmtPaid boolean, PaidNarr text, BankID text, BankNam text, BankCod text, BranchID text, BranchNam text, CheqNum text,
  CheqDat text, CheqStsID integer, CheqSts text, CheqRmk text, EntrByID integer);

CREATE TABLE tblLogin (UserName text, Password text, ClgId integer, Active text, FcmKey text);
CREATE TABLE MobileDirectUser (STUDENT_NAME text, FATHER_NAME text, SCHOOL_NAME text, SCHOOL_ADDRESS text, CLASS text, DOB text, ADDRESS text,
  MOBILE_USERID text, PASSWORD text, CLGID integer, PHOTO text);
CREATE TABLE SMSSendActive (SMSCODE integer, Status boolean, ClgID integer);
CREATE TABLE SmsSend (AutoID serial PRIMARY KEY, Type text, MobileNo text, Message text, Status text, clgid integer);
CREATE TABLE MobAutoUpdate (AutoUpdate text);
INSERT INTO MobAutoUpdate VALUES ('False');
CREATE TABLE Alerts (AutoId serial PRIMARY KEY, Id text, CreatedOn timestamp, AssignedTo text, ReadStatus boolean, Actionable boolean, Action text, ActionId text,
  Deleted text, Title text, Description text);

CREATE TABLE MasterSubject (SubCode text, SubName text, Rank integer);
CREATE TABLE SubjectInfo (SubjectId serial PRIMARY KEY, Sub_Code text, SubjectName text, MCSID integer, ClgId integer,
  Marks1 integer, PracticalMarks1 integer, ActivityMarks1 integer, Oralmarks1 integer,
  Marks2 integer, PracticalMarks2 integer, ActivityMarks2 integer, Oralmarks2 integer,
  Marks3 integer, PracticalMarks3 integer, ActivityMarks3 integer, Oralmarks3 integer,
  Marks4 integer, PracticalMarks4 integer, ActivityMarks4 integer, Oralmarks4 integer,
  Marks5 integer, PracticalMarks5 integer, ActivityMarks5 integer, Oralmarks5 integer,
  Marks6 integer, PracticalMarks6 integer, ActivityMarks6 integer, Oralmarks6 integer,
  Marks7 integer, PracticalMarks7 integer, ActivityMarks7 integer, Oralmarks7 integer,
  Marks8 integer, PracticalMarks8 integer, ActivityMarks8 integer, Oralmarks8 integer);
CREATE TABLE MARKS2 (MAUTOID serial PRIMARY KEY, StudentId integer, SUBCODE text, SUBNAME text, SCHOLARNO text, ROLLNO text, CLGID integer, MCSID integer, RMONTH text,
  MAXORAL1 integer, OBTORAL1 integer, ACTIVITYMARKS1 integer, OBTAINACTIVITY1 integer, MAXMARKS1 integer, OBTANMARKS1 integer, PRACICALMARKS1 integer, OBTAINPRACTICAL1 integer, GRADE1 text, RESULT1 text, RTYPE1 text, Absent1 text,
  MAXORAL2 integer, OBTORAL2 integer, ACTIVITYMARKS2 integer, OBTAINACTIVITY2 integer, MAXMARKS2 integer, OBTANMARKS2 integer, PRACICALMARKS2 integer, OBTAINPRACTICAL2 integer, GRADE2 text, RESULT2 text, RTYPE2 text, Absent2 text,
  MAXORAL3 integer, OBTORAL3 integer, ACTIVITYMARKS3 integer, OBTAINACTIVITY3 integer, MAXMARKS3 integer, OBTANMARKS3 integer, PRACICALMARKS3 integer, OBTAINPRACTICAL3 integer, GRADE3 text, RESULT3 text, RTYPE3 text, Absent3 text,
  MAXORAL4 integer, OBTORAL4 integer, ACTIVITYMARKS4 integer, OBTAINACTIVITY4 integer, MAXMARKS4 integer, OBTANMARKS4 integer, PRACICALMARKS4 integer, OBTAINPRACTICAL4 integer, GRADE4 text, RESULT4 text, RTYPE4 text, Absent4 text,
  MAXORAL5 integer, OBTORAL5 integer, ACTIVITYMARKS5 integer, OBTAINACTIVITY5 integer, MAXMARKS5 integer, OBTANMARKS5 integer, PRACICALMARKS5 integer, OBTAINPRACTICAL5 integer, GRADE5 text, RESULT5 text, RTYPE5 text, Absent5 text,
  MAXORAL6 integer, OBTORAL6 integer, ACTIVITYMARKS6 integer, OBTAINACTIVITY6 integer, MAXMARKS6 integer, OBTANMARKS6 integer, PRACICALMARKS6 integer, OBTAINPRACTICAL6 integer, GRADE6 text, RESULT6 text, RTYPE6 text, Absent6 text,
  MAXORAL7 integer, OBTORAL7 integer, ACTIVITYMARKS7 integer, OBTAINACTIVITY7 integer, MAXMARKS7 integer, OBTANMARKS7 integer, PRACICALMARKS7 integer, OBTAINPRACTICAL7 integer, GRADE7 text, RESULT7 text, RTYPE7 text, Absent7 text,
  MAXORAL8 integer, OBTORAL8 integer, ACTIVITYMARKS8 integer, OBTAINACTIVITY8 integer, MAXMARKS8 integer, OBTANMARKS8 integer, PRACICALMARKS8 integer, OBTAINPRACTICAL8 integer, GRADE8 text, RESULT8 text, RTYPE8 text, Absent8 text);

CREATE TABLE MobileByHomeWork (ClgId integer, HWByPass boolean, VHWByPass boolean);
CREATE TABLE HomeWork_Class_DateWise (H_W_ID serial PRIMARY KEY, SchoolId text, ClassID integer, Section integer, Subject integer, Type text, Text text, LinkUrl text,
  BaseImage text, HWDate date, RectimeStam timestamp DEFAULT localtimestamp, USER_ID text, PASSWORD text, VERSION text, PHONE_NO text, User_Agent text,
  Visible integer, HFleg integer DEFAULT 0, Remark text);
CREATE TABLE HomeWorkSbmitStudentsWise (StuRet_H_W_ID serial PRIMARY KEY, H_W_ID integer, StudentId integer, SchoolId text, ClassID integer, Section integer,
  Subject integer, Text text, BaseImage text, HWDate date DEFAULT current_date, RectimeStam timestamp DEFAULT localtimestamp, USER_ID text, PASSWORD text,
  VERSION text, PHONE_NO text, User_Agent text, Tech_Text text, Tech_BaseImage text, Tech_HWDate date, HFleg integer DEFAULT 0);
CREATE TABLE UploadVideoByApp (VH_W_ID serial PRIMARY KEY, SchoolId text, ClassID integer, Section integer, Subject integer, VHWDate date, Title text,
  Hyperlink text, FileName text, FileEXT text, VERSION text, USER_ID text, PHONE_NO text, PASSWORD text, User_Agent text, Visibility boolean);
CREATE TABLE UploadVideoByAppSubmitByStudents (StuRet_H_W_ID serial PRIMARY KEY, VH_W_ID integer, StudentId integer, SchoolId text, ClassID integer,
  Section integer, Subject integer, Text text, BaseImage text, HWDate date DEFAULT current_date, RectimeStam timestamp DEFAULT localtimestamp, USER_ID text,
  PASSWORD text, VERSION text, PHONE_NO text, User_Agent text, Tech_Text text, Tech_BaseImage text, Tech_HWDate date, HFleg integer DEFAULT 0);
CREATE TABLE OnlineLiveStream (Live_ID serial PRIMARY KEY, SchoolId text, ClassID integer, Section integer, Subject integer, Live_Class_Date date, Title text,
  Stram_Url text, StaffID integer, StartTime text, EndTime text, VERSION text, USER_ID text, PHONE_NO text, PASSWORD text, User_Agent text, Status text);

-- Action 'Insert' writes one ledger row; answers the rows written.
CREATE FUNCTION SP_E_LedgerTrans_InsUpdSelDel_ByClgIDSessionVoucherNum(ledgertransid text, typid text, grpid text, grpnam text, childid text, childnam text,
  clgid integer, scholarno text, studentid integer, feedepositmstid integer, staffid integer, sallaryid integer, vouchnum integer, vouchnarr text,
  vouchdat timestamp, vouchamt numeric, amttypid integer, amttyp text, amtpaid boolean, paidnarr text, bankid text, banknam text, bankcod text,
  branchid text, branchnam text, cheqnum text, cheqdat text, cheqstsid integer, cheqsts text, cheqrmk text, entrbyid integer, action text) RETURNS integer AS $$
  WITH written AS (
    INSERT INTO E_LedgerTrans (TypID, GrpID, GrpNam, ChildID, ChildNam, ClgID, ScholarNo, StudentID, FeeDepositMstID, StaffID, SallaryID, VouchNum, VouchNarr,
      VouchDat, VouchAmt, AmtTypID, AmtTyp, AmtPaid, PaidNarr, BankID, BankNam, BankCod, BranchID, BranchNam, CheqNum, CheqDat, CheqStsID, CheqSts, CheqRmk, EntrByID)
    SELECT $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15, $16, $17, $18, $19, $20, $21, $22, $23, $24, $25, $26, $27, $28, $29, $30, $31
    WHERE $32 = 'Insert' RETURNING 1)
  SELECT count(*)::integer FROM written
$$ LANGUAGE sql;

-- The college's next voucher number.
CREATE FUNCTION SP_E_LedgerTrans_MaxVouchNum_ByClgIDSession(clgid integer) RETURNS TABLE (MaxVouchNum integer) AS $$
  SELECT coalesce(max(VouchNum), 0) + 1 FROM E_LedgerTrans WHERE ClgID = $1
$$ LANGUAGE sql;

-- Action 'SelectAutoID': the AutoID of that receipt of that college.
CREATE FUNCTION SP_Fee_DepositMaster_GetAutoIDByClgIDSessionReciptNo(action text, clgid integer, reciptno integer) RETURNS TABLE (AutoID integer) AS $$
  SELECT FEE_DepositMaster.AutoID FROM FEE_DepositMaster WHERE $1 = 'SelectAutoID' AND FEE_DepositMaster.ClgId = $2 AND FEE_DepositMaster.ReciptNo = $3
$$ LANGUAGE sql;
