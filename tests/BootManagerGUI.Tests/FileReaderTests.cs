using System.IO;
using BootManagerGUI;
using Xunit;

public class FileReaderTests
{
    // Writes a file of the given lines to a new temporary file with the given extension
    private static string WriteFile(string extension, params string[] lines)
    {
        string file = Path.ChangeExtension(Path.GetTempFileName(), extension);
        File.WriteAllText(file, string.Join("\n", lines) + "\n");
        return file;
    }

    // Reads the image 0..20 in blocks of 8 and checks each block and the progress
    private static void AssertBlocks(IFileReader reader)
    {
        Assert.True(reader.Open());
        Assert.Equal(21, reader.GetTotalLength());
        int next = 0;
        int[] sizes = { 8, 8, 5 };
        foreach (int size in sizes)
        {
            Assert.True(reader.HasMoreData());
            byte[] block = reader.GetBlock();
            Assert.Equal(size, block.Length);
            foreach (byte b in block)
            {
                Assert.Equal(next++, b);
            }
        }
        Assert.False(reader.HasMoreData());
        Assert.Equal(100, reader.GetPercentDone());
        reader.Close();
    }

    [Fact]
    public void BinaryReaderGivesBlocksOfTheFile()
    {
        string file = Path.ChangeExtension(Path.GetTempFileName(), ".bin");
        byte[] image = new byte[21];
        for (int i = 0; i < image.Length; i++)
        {
            image[i] = (byte)i;
        }
        File.WriteAllBytes(file, image);
        AssertBlocks(new BinaryFileReader(file, 8));
    }

    [Fact]
    public void HexReaderGivesBlocksOfTheImage()
    {
        AssertBlocks(new HexFileReader(WriteFile(".hex",
            ":10000000000102030405060708090A0B0C0D0E0F78",
            ":05001000101112131491",
            ":00000001FF"), 8));
    }

    [Fact]
    public void HexReaderRefusesABadChecksum()
    {
        Assert.False(new HexFileReader(WriteFile(".hex",
            ":10000000000102030405060708090A0B0C0D0E0F79",
            ":00000001FF"), 8).Open());
    }

    [Fact]
    public void SrecReaderGivesBlocksOfTheImage()
    {
        AssertBlocks(new SrecFileReader(WriteFile(".srec",
            "S1130000000102030405060708090A0B0C0D0E0F74",
            "S108001010111213148D",
            "S9030000FC"), 8));
    }

    [Theory]
    [InlineData("fw.bin", "Bin")]
    [InlineData("fw.HEX", "IntelHex")]
    [InlineData("fw.sr", "Srec")]
    [InlineData("fw.s19", "Srec")]
    [InlineData("fw", "Unknown")]
    public void FileNameDecodesToItsType(string name, string type)
    {
        Assert.Equal(type, BootManager.DecodeFilenameToType(new FileInfo(name)).ToString());
    }
}
