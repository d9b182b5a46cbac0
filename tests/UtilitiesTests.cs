/*
 * xUnit tests for the Utilities helpers and NetworkString. They cover random strings and numeric
 * ids, creating a data folder under the main directory, checking and deleting files, finding a
 * free port, and text-based equality.
 */
using System.IO;
using Xunit;

public class UtilitiesTests
{
    [Fact]
    public void RandomStringAndGuidHaveTheAskedLengthAndCharacters()
    {
        string s = Utilities.GenerateRandomString(40);
        Assert.Equal(40, s.Length);
        Assert.Matches("^[A-Za-z0-9]+$", s);
        // A length of 5 is expected to give a value of at most five digits.
        Assert.InRange(Utilities.CreateGuid(5), 0, 99999);
    }

    [Fact]
    public void FilesAreFoundDeletedAndDataFolderIsMade()
    {
        string dir = Utilities.GetDataDirectory("/utilities-test");
        Assert.True(Directory.Exists(dir));
        Assert.StartsWith(Utilities.GetMainDirectory(), dir);
        File.WriteAllText(Path.Combine(dir, "a.txt"), "x");

        Assert.True(Utilities.CheckIfFileExists(dir, "a.txt", false));
        // Passing true deletes the file once it is found, so the next check with false fails.
        Assert.True(Utilities.CheckIfFileExists(dir, "a.txt", true));
        Assert.False(Utilities.CheckIfFileExists(dir, "a.txt", false));
        Assert.True(Utilities.DeleteDirectory(dir));
        // The folder is already gone, so a second delete reports false.
        Assert.False(Utilities.DeleteDirectory(dir));
    }

    [Fact]
    public void NextPortSkipsOneInUse()
    {
        // Binding loopback port 7777 forces the search past it, and `using` frees the port when
        // the test ends.
        using var taken = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 7777));
        Assert.True(Utilities.NextAvaliablePort() > 7777);
    }

    [Fact]
    public void NetworkStringsCompareByText()
    {
        // `b` is built from a char array, so it is a separate string instance; the test checks
        // comparison by text, not by reference.
        NetworkString a = "hwid", b = new string("hwid".ToCharArray());
        Assert.True(a == b);
        Assert.True(a != (NetworkString)"other");
        Assert.True(default(NetworkString) == "");
    }
}
