/*
 * Checks that two resource properties return their stored text and relative bitmap path.
 */
using JournalResources;
using Xunit;

public class JournalResourcesTests
{
    [Fact]
    public void ResourcesReturnTheirTexts()
    {
        Assert.Equal("Add a New Record", JournalGUIRes.jmAddNew);
        Assert.Equal("../Bitmaps/attach.bmp", Hints.btnAttach);
    }
}
