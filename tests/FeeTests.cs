using Xunit;

namespace RestService.Tests;

[Collection("service")]
public class FeeTests(ServiceFixture service)
{
    // Student 104 with a Tuition head of 1000 (FDID 311) and an Exam head of 500 (FDID 312).
    void AddStudentWithTwoHeads()
    {
        service.Sql("""
            INSERT INTO Student (StudentId, ClgId, MCSID, Section, Student_name, Fathers_Name, Contact_No, Roll_No, ScholarNo, VillAutoID)
              VALUES (104, 5, 11, 21, 'Dev', 'Kishan', '9876543214', 4, 'S104', 3);
            INSERT INTO FEE_STUDENT_MASTER VALUES (204, 104, 11, 1500);
            INSERT INTO FEE_DETAILS_STUDENTS (FDID, SWFID, StudentId, FeeStrAutoId, Fee, FTime, FTotal, FBAL_AMT)
              VALUES (311, 204, 104, 1, 100, 10, 1000, 1000), (312, 204, 104, 2, 500, 1, 500, 500);
            """);
    }

    [Fact]
    public void FeeDepositWritesReceiptBalancesAndLedger()
    {
        AddStudentWithTwoHeads();
        var fees = service.Get("GetFeeDetails/StudentId=104");
        fees["DepAmt"] = "650";
        fees["DisAmt"] = "100";
        fees["clgId"] = "5";
        fees["Remark"] = "term fee";
        var receipt = service.Post("PostFeeDeposit", fees.ToJsonString());
        Assert.Equal("1", (string)receipt["ReceiptNo"]);
        Assert.Equal("1500", (string)receipt["FeeAmount"]);
        Assert.Equal("650", (string)receipt["DepositAmount"]);
        Assert.Equal("100", (string)receipt["DiscountAmount"]);
        Assert.Equal("750", (string)receipt["BalanceAmount"]);
        Assert.Equal("SEVEN HUNDRED AND FIFTY RUPEES ONLY/-", (string)receipt["AmountInWords"]);
        Assert.Equal("term fee", (string)receipt["Remark"]);
        var slip = Assert.Single(receipt["feeSlipDetails"].AsArray());
        Assert.Equal(new[] { "Tuition", "650", "100", "250" }, new[] { (string)slip["FeeType"], (string)slip["RecAmount"], (string)slip["AdjAmount"], (string)slip["BalAmount"] });
        Assert.Equal(new[] { new[] { "311", "650", "100", "250" }, new[] { "312", "0", "0", "500" } },
            service.Rows("SELECT FDID, FREC_AMT, F_ADJ, FBAL_AMT FROM FEE_DETAILS_STUDENTS WHERE SWFID = 204 ORDER BY FDID"));
        var ledger = Assert.Single(service.Rows("SELECT StudentID, VouchNum, VouchAmt, FeeDepositMstID = (SELECT AutoID FROM FEE_DepositMaster WHERE StudentId = 104) FROM E_LedgerTrans"));
        Assert.Equal(new[] { "104", "1", "650", "True" }, ledger);
        Assert.Contains("650", (string)Assert.Single(service.Sms("9876543214"))["text"]);
    }
}
