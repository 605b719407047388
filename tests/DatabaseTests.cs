/*
 * Database tests check that endpoints built on joins and on data written by a POST answer through
 * the PostgreSQL-backed connection, and that a query failing on the server does not break the next
 * request. Each reply is compared with the rows inserted or already present for school 5.
 */
using Xunit;

namespace RestService.Tests;

// The SQL Server stand-in: compound-template GETs over joins, a POST read back, a TOP rewrite.
[Collection("service")]
public class DatabaseTests(ServiceFixture service)
{
    [Fact]
    public void ClassesOfASchoolComeFromThePermissionJoin()
    {
        var classes = service.Get("GETALLClassesSChoolWise/ClgId=5,LoginId=77,LoginRole=Teacher").AsArray();
        Assert.Equal("VI", (string)classes.Single(c => (string)c["Class_Stre_Code"] == "11")["CName"]);
        // Login 79 has no permission rows for the school's classes, so the list is empty.
        Assert.Empty(service.Get("GETALLClassesSChoolWise/ClgId=5,LoginId=79,LoginRole=Teacher").AsArray());
    }

    [Fact]
    public void SignUpIsStoredAndReadBack()
    {
        var reply = service.Post("PostSignUpUser", new { STUDENT_NAME = "Ravi", FATHER_NAME = "Mohan", SCHOOL_NAME = "Green School", SCHOOL_ADDRESS = "Main Road",
            CLASS = "VI", DOB = "04-05-2012", ADDRESS = "Rampur", MOBILE_USERID = "9898989898", PASSWORD = "secret", PHOTO = "" });
        Assert.Equal("Success", (string)reply["Status"]);
        // The sign-up stores the plain password it was given.
        Assert.Equal(new[] { "Ravi", "secret" }, service.Rows("SELECT STUDENT_NAME, PASSWORD FROM MobileDirectUser WHERE MOBILE_USERID = '9898989898'").Single());
        var user = service.Get("SignUpUserDetails/USERID=9898989898");
        Assert.Equal("Ravi", (string)user["STUDENT_NAME"]);
        Assert.Equal("Rampur", (string)user["ADDRESS"]);
        // Reading the user back masks the password as eight asterisks.
        Assert.Equal("********", (string)user["PASSWORD"]);
    }

    [Fact]
    public void ReceiptIsTheStudentsLatestDeposit()
    {
        // Receipt 8 has both the later date and the higher number, so either ordering picks it.
        service.Sql("""
            INSERT INTO FEE_DepositMaster (ReciptNo, StudentId, SWFID, FeeAmount, PayAmount, AmtInWord, Date, ClgId, BalAmount, Remark, Adjment, PaymentType)
              VALUES (7, 102, 202, 900, 100, 'ONE HUNDRED RUPEES ONLY/-', '2026-01-05', 5, 800, 'first', 0, 'CASH'),
                     (8, 102, 202, 800, 300, 'THREE HUNDRED RUPEES ONLY/-', '2026-02-05', 5, 500, 'second', 0, 'CASH');
            INSERT INTO FEE_STUDENT_MASTER VALUES (202, 102, 11, 900);
            INSERT INTO Fee_DepositDetails (ReciptNo, FDID, SWFID, RecivedAmt, AdjAmt, BalAmt, ClgId, FeeType) VALUES (8, 303, 202, 300, 0, 500, 5, 'Tuition');
            """);
        var receipt = service.Get("GetFeeDepositDetailsForReceipt/StudentId=102");
        // ReciptNo is the column name in the table, while the reply field is ReceiptNo.
        Assert.Equal("8", (string)receipt["ReceiptNo"]);
        Assert.Equal("05-Feb-2026", (string)receipt["ReceiptDate"]);
        Assert.Equal("VI-None", (string)receipt["ClassName"]);
        Assert.Equal("second", (string)receipt["Remark"]);
        // The slip line comes from Fee_DepositDetails of receipt 8 only, its 300 received.
        Assert.Equal("300", (string)receipt["feeSlipDetails"][0]["RecAmount"]);
    }

    [Fact]
    public void AQueryThatFailsLeavesTheNextRequestAnswering()
    {
        // The school id overflows an integer: the query fails inside Fill, with the connection open.
        Assert.Equal(System.Net.HttpStatusCode.InternalServerError, service.Http.GetAsync("GetAllSubjectClass/SchoolId=9999900000,ClassID=31").Result.StatusCode);
        // The school name is answered as code and name joined by a hyphen: 105 and Green School.
        Assert.Equal("105-Green School", (string)service.Get("GETALLSchool")[0]["Clg_Name"]);
    }
}
