/*
 * Fee tests seed a student with fee heads, read the student's fees with GetFeeDetails, set the
 * deposit and discount on that reply, and post it back to PostFeeDeposit. The receipt that comes
 * back is then compared with the rows of the deposit master, the fee heads, the ledger and the
 * captured SMS. The other tests read the fee listings, the PTA history and the group receipts for
 * students 101 to 103 of school 5.
 */
using System.Text.Json.Nodes;
using Xunit;

namespace RestService.Tests;

[Collection("service")]
public class FeeTests(ServiceFixture service)
{
    // A student (id, and SWFID id + 100) of the school in class VI with fee heads of these balances, FDID id * 10 + 1, 2, ...,
    // Tuition, Exam, Tuition, ... whose fee deposit of depAmt with discount disAmt answers this receipt.
    JsonNode Deposit(int id, int[] heads, string depAmt, string disAmt, int school = 5)
    {
        // Contact_No ends with the id's last two digits, so 104 gives 9876543204, the number the
        // SMS is checked for. FeeStrAutoId alternates 1, 2, 1, … from i % 2 + 1.
        service.Sql($"""
            INSERT INTO Student (StudentId, ClgId, MCSID, Section, Student_name, Fathers_Name, Contact_No, Roll_No, ScholarNo, VillAutoID)
              VALUES ({id}, {school}, 11, 21, 'Dev', 'Kishan', '98765432{id % 100:00}', {id}, 'S{id}', 3);
            INSERT INTO FEE_STUDENT_MASTER VALUES ({id + 100}, {id}, 11, {heads.Sum()});
            """ + string.Concat(heads.Select((fee, i) => $"""
            INSERT INTO FEE_DETAILS_STUDENTS (FDID, SWFID, StudentId, FeeStrAutoId, Fee, FTime, FTotal, FBAL_AMT) VALUES ({id * 10 + i + 1}, {id + 100}, {id}, {i % 2 + 1}, {fee}, 1, {fee}, {fee});
            """)));
        var fees = service.Get("GetFeeDetails/StudentId=" + id);
        // The reply of GetFeeDetails is posted back whole, so the deposit carries the heads and
        // balances that were just read.
        fees["DepAmt"] = depAmt;
        fees["DisAmt"] = disAmt;
        fees["clgId"] = school.ToString();
        fees["Remark"] = "term fee";
        return service.Post("PostFeeDeposit", fees.ToJsonString());
    }

    [Fact]
    public void FeeDepositWritesReceiptBalancesAndLedgerAndSmsWhereTheSchoolSendsIt()
    {
        var receipt = Deposit(104, [1000, 500], "650", "100");
        Assert.Equal(service.Rows("SELECT ReciptNo FROM FEE_DepositMaster WHERE StudentId = 104").Single()[0], (string)receipt["ReceiptNo"]);
        Assert.Equal("1500", (string)receipt["FeeAmount"]);
        Assert.Equal("650", (string)receipt["DepositAmount"]);
        Assert.Equal("100", (string)receipt["DiscountAmount"]);
        // Fees of 1000 + 500 = 1500, less 650 paid and 100 discount, leave 750.
        Assert.Equal("750", (string)receipt["BalanceAmount"]);
        // The words give deposit plus discount: 650 + 100 = 750.
        Assert.Equal("SEVEN HUNDRED AND FIFTY RUPEES ONLY/-", (string)receipt["AmountInWords"]);
        Assert.Equal("term fee", (string)receipt["Remark"]);
        var slip = Assert.Single(receipt["feeSlipDetails"].AsArray());
        // Only the first head appears on the slip: 1000 − 650 − 100 = 250 left. The exam head,
        // untouched, is left out.
        Assert.Equal(new[] { "Tuition", "650", "100", "250" }, new[] { (string)slip["FeeType"], (string)slip["RecAmount"], (string)slip["AdjAmount"], (string)slip["BalAmount"] });
        // FDIDs 1041 and 1042 come from id * 10 + 1 and + 2. The second head keeps its whole 500.
        Assert.Equal(new[] { new[] { "1041", "650", "100", "250" }, new[] { "1042", "0", "0", "500" } },
            service.Rows("SELECT FDID, FREC_AMT, F_ADJ, FBAL_AMT FROM FEE_DETAILS_STUDENTS WHERE SWFID = 204 ORDER BY FDID"));
        // The comparison in the SELECT list reads back as True when the ledger row points at this
        // student's deposit master.
        var ledger = Assert.Single(service.Rows("SELECT VouchAmt, FeeDepositMstID = (SELECT AutoID FROM FEE_DepositMaster WHERE StudentId = 104) FROM E_LedgerTrans WHERE StudentID = 104"));
        Assert.Equal(new[] { "650", "True" }, ledger);
        Assert.Contains("650", (string)Assert.Single(service.Sms("9876543204"))["text"]);

        // SMS is switched off for school 6, so the deposit below is saved but sends no message.
        service.Sql("INSERT INTO tbl_college (ClgId, Clg_Code, Clg_Name) VALUES (6, '106', 'Quiet School'); INSERT INTO SMSSendActive VALUES (104, false, 6);");
        Assert.Equal("300", (string)Deposit(108, [500], "300", "0", 6)["DepositAmount"]);
        Assert.Equal("300", service.Rows("SELECT PayAmount FROM FEE_DepositMaster WHERE StudentId = 108").Single()[0]);
        // Student 108's number, 9876543208, receives nothing.
        Assert.Empty(service.Sms("9876543208"));

        Deposit(109, [500], "250.50", "0");
        // The ledger keeps the decimal amount, and 250.50 reads back as 250.5.
        Assert.Equal("250.5", service.Rows("SELECT VouchAmt FROM E_LedgerTrans WHERE StudentID = 109").Single()[0]);
    }

    [Fact]
    public void DiscountGoesOnTheHeadsFirstThenThePaymentInOrder()
    {
        // Heads of 300, nothing due, 500; a discount of 400 and an over-large payment of 1000.
        var receipt = Deposit(105, [300, 0, 500], "1000", "400");
        // Discount 400 first clears head 1051 (300) and takes 100 from 1053. The payment then goes
        // to 1053's remaining 400. Head 1052 owes nothing, so it takes nothing.
        Assert.Equal(new[] { new[] { "1051", "0", "300", "0" }, new[] { "1052", "0", "0", "0" }, new[] { "1053", "400", "100", "0" } },
            service.Rows("SELECT FDID, FREC_AMT, F_ADJ, FBAL_AMT FROM FEE_DETAILS_STUDENTS WHERE SWFID = 205 ORDER BY FDID"));
        // The slip lists only heads that received or adjusted something, so 1052 is absent.
        Assert.Equal(new[] { "0/300/0", "400/100/0" }, receipt["feeSlipDetails"].AsArray().Select(d => $"{d["RecAmount"]}/{d["AdjAmount"]}/{d["BalAmount"]}"));
        // 800 due − 1000 paid − 400 discount = −600, the overpayment shown as a negative balance.
        Assert.Equal("-600", (string)receipt["BalanceAmount"]);
    }

    [Fact]
    public void AmountInWordsSaysLakhsThousandsHundredsAndTeens()
    {
        var receipt = Deposit(106, [200000], "112215", "100");
        // The amount in words is deposit plus discount: 112215 + 100 = 112315, that is 1,12,315 in
        // lakhs, thousands and hundreds, with the teens read as fifteen.
        Assert.Equal("ONE LAKES TWELVE THOUSAND THREE HUNDRED AND FIFTEEN RUPEES ONLY/-", (string)receipt["AmountInWords"]);
    }

    [Fact]
    public void GetFeeDetailsListsTheHeadsAndDeposits()
    {
        var fees = service.Get("GetFeeDetails/StudentId=101");
        Assert.Equal("1500", (string)fees["FEE_TOTAL"]);
        // The two heads of 1000 and 500 make up the FEE_TOTAL of 1500, and DepAmt is 0 because
        // nothing has been deposited.
        Assert.Equal(new[] { "TF/Tuition/1000", "EF/Exam/500" }, fees["FeeDetails"].AsArray().Select(f => $"{f["FeeCode"]}/{f["FeeType"]}/{f["Balance"]}"));
        Assert.Equal("0", (string)fees["DepAmt"]);
    }

    [Fact]
    public void GetFeeDetailsPTAListsThePTADeposits()
    {
        service.Sql("""
            INSERT INTO StudentPTAFeeDeposit (RecieptNo, clgId, StudentId, PTA_Fee, deposit_type, deposit_date) VALUES (1, 5, 103, 50, 'CASH', '2026-07-01'), (2, 5, 103, 70, 'CASH', '2026-08-01');
            """);
        var fees = service.Get("GetFeeDetailsPTA/StudentId=103");
        // The total is the sum of both PTA deposits, 50 + 70.
        Assert.Equal("120", (string)fees["FEE_TOTAL"]);
        // The history lists the newest deposit first, with dates as dd-MM-yyyy.
        Assert.Equal(new[] { "2/70/01-08-2026", "1/50/01-07-2026" }, fees["FeeDepositHistory"].AsArray().Select(f => $"{f["ReciptNo"]}/{f["PayAmount"]}/{f["date"]}"));
    }

    [Fact]
    public void StudentFeeDepositListsStudentsWithTheirFees()
    {
        // ScholarNo=S101 narrows the list to one student. The other filters are 0.
        var students = service.Get("StudentFeeDeposit/SchoolId=5,LoginId=77,LoginRole=Teacher,ClassID=11,Section=21,22,Mobile=0,VillId=0,ScholarNo=S101,GroupCode=0").AsArray();
        var asha = Assert.Single(students);
        // With nothing paid, the balance equals the total fee.
        Assert.Equal(new[] { "101", "1500", "1500", "Rampur", "VI-None", "A" },
            new[] { "StudentId", "TotalFee", "BalFee", "Village", "ClassName", "SectionName" }.Select(k => (string)asha[k]));
    }

    [Fact]
    public void ReceiptGroupGivesEachStudentOfTheGroupTheirBalance()
    {
        service.Sql("INSERT INTO StudentGroupMaster VALUES ('G1', 101, 11, 5)");
        var receipt = Assert.Single(service.Get("GetFeeDepositDetailsForReceiptGroup/SchoolId=5,GroupCode=G1").AsArray());
        // A group student with no deposit gets the full 1500 as balance and 01-Jan-1900 as receipt
        // date.
        Assert.Equal(new[] { "101", "1500", "01-Jan-1900" }, new[] { "StudentId", "BalanceAmount", "ReceiptDate" }.Select(k => (string)receipt[k]));
    }
}
