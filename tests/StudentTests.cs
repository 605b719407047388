using Xunit;

namespace RestService.Tests;

[Collection("service")]
public class StudentTests(ServiceFixture service)
{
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
