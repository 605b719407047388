using Xunit;

namespace RestService.Tests;

[Collection("service")]
public class StudentTests(ServiceFixture service)
{
    // A white 24-bit BMP of the given size.
    static byte[] Bmp(int width, int height)
    {
        int row = (width * 3 + 3) / 4 * 4;
        var stream = new MemoryStream();
        var w = new BinaryWriter(stream);
        w.Write("BM"u8.ToArray()); w.Write(54 + row * height); w.Write(0); w.Write(54);
        w.Write(40); w.Write(width); w.Write(height); w.Write((short)1); w.Write((short)24); w.Write(0); w.Write(row * height); w.Write(new byte[16]);
        w.Write(Enumerable.Repeat((byte)255, row * height).ToArray());
        return stream.ToArray();
    }

    [Fact]
    public void StudentInfoScalesThePhotoTo150AndFallsBackToThePlaceholder()
    {
        service.Sql("UPDATE Student SET Photo = decode('" + Convert.ToHexString(Bmp(300, 200)) + "', 'hex') WHERE StudentId = 102");
        var info = service.Get("STUDENTINFO/ClgId=105,StudentId=102").AsArray().Single();
        Assert.Equal("Bina", (string)info["Name"]);
        Assert.Equal("VI-None", (string)info["Class"]);
        Assert.Equal("Rampur", (string)info["Village"]);
        byte[] png = Convert.FromBase64String((string)info["Photo"]);
        Assert.Equal((150, 100), (System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20))));

        info = service.Get("STUDENTINFO/ClgId=5,StudentId=103").AsArray().Single();
        Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(Path.Combine(service.Root, "img/Photo.jpg"))), (string)info["Photo"]);
    }

    [Fact]
    public void GetAllTermAnswersTheEightTerms()
    {
        var terms = service.Get("GetAllTerm").AsArray();
        Assert.Equal(8, terms.Count);
        Assert.Equal("1", (string)terms[0]["TermID"]);
        Assert.Equal("I Term", (string)terms[0]["TermText"]);
        Assert.Equal("8", (string)terms[7]["TermID"]);
        Assert.Equal("Unit Test IInd", (string)terms[7]["TermText"]);
    }
}
