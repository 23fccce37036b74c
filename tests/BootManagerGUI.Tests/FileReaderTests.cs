/*
 * Checks the readers that turn binary, Intel HEX and S-record files into a stream of fixed-size
 * blocks, plus the S-record converter and filename-to-type decoding. Each reader test writes a
 * temp file, opens a reader with a block size, and AssertBlocks reads the 21 byte image 0..20 in
 * blocks of 8. Further cases cover CR-only and empty lines, a segment record, a bad checksum, long
 * and cut records, and gaps between records.
 */
using System.IO;
using BootManagerGUI;
using Xunit;

public class FileReaderTests
{
    // Writes a file of the given lines to a new temporary file with the given extension
    private static string WriteFile(string extension, params string[] lines)
    {
        // GetTempFileName creates an empty .tmp file. Changing the extension gives a separate name
        // whose extension picks the reader's format.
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
        // 21 bytes in blocks of 8 give 8, 8 and 5.
        int[] sizes = { 8, 8, 5 };
        foreach (int size in sizes)
        {
            Assert.True(reader.HasMoreData());
            byte[] block = reader.GetBlock();
            Assert.Equal(size, block.Length);
            foreach (byte b in block)
            {
                // next carries across blocks, so the order of the blocks is checked as well as
                // their content.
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
        // Sixteen bytes at 0x0000, then five at 0x0010.
        AssertBlocks(new HexFileReader(WriteFile(".hex",
            ":10000000000102030405060708090A0B0C0D0E0F78",
            ":05001000101112131491",
            ":00000001FF"), 8));
        // Blank lines are skipped, and segment 0x0001 puts the next record at 0x10
        AssertBlocks(new HexFileReader(WriteFile(".hex",
            ":10000000000102030405060708090A0B0C0D0E0F78\r",
            "\r",
            "",
            ":020000020001FB",
            ":050000001011121314A1",
            ":00000001FF"), 8));
    }

    [Fact]
    public void HexReaderRefusesABadChecksum()
    {
        // Same record as above with the checksum 0x78 changed to 0x79, so Open fails.
        Assert.False(new HexFileReader(WriteFile(".hex",
            ":10000000000102030405060708090A0B0C0D0E0F79",
            ":00000001FF"), 8).Open());
    }

    [Fact]
    public void SrecReaderGivesBlocksOfTheImage()
    {
        // The count 0x13 = 19 covers 2 address bytes, 16 data bytes and the checksum; S9 ends the
        // file.
        AssertBlocks(new SrecFileReader(WriteFile(".srec",
            "S1130000000102030405060708090A0B0C0D0E0F74",
            "S108001010111213148D",
            "S9030000FC"), 8));
        // A lone '\r' line is skipped, and a file with no termination record ends with the file
        AssertBlocks(new SrecFileReader(WriteFile(".srec",
            "S1130000000102030405060708090A0B0C0D0E0F74",
            "\r",
            "S108001010111213148D"), 8));
    }

    [Fact]
    public void SrecReaderTakesLongRecordsAndRefusesACutOne()
    {
        string record = "S1670000";
        // The count 0x67 = 103 is 2 address bytes, 100 data bytes and the checksum. The address
        // 0000 adds nothing to the sum, and the checksum is the ones' complement of its low byte.
        int sum = 0x67;
        for (int i = 0; i < 100; i++)
        {
            record += string.Format("{0:X2}", i);
            sum += i;
        }
        // A block size of 128 exceeds the record, so the first block is the whole 100 bytes.
        SrecFileReader reader = new SrecFileReader(WriteFile(".srec", record + string.Format("{0:X2}", ~sum & 0xFF), "S9030000FC"), 128);
        Assert.True(reader.Open());
        byte[] block = reader.GetBlock();
        Assert.Equal(100, block.Length);
        Assert.Equal(99, block[99]);

        // The count 0x08 asks for 8 bytes, but only 6 follow it, so the cut record fails Open.
        Assert.False(new SrecFileReader(WriteFile(".srec",
            "S1130000000102030405060708090A0B0C0D0E0F74",
            "S108001010111213",
            "S9030000FC"), 8).Open());
    }

    [Fact]
    public void SrecConverterPlacesRecordsFromTheStartAddress()
    {
        Srec2Bin converter = new Srec2Bin();
        // S2 records carry 24-bit addresses, and data at the start address lands at offset 0 of
        // the output.
        converter.SetStartAddress(0xA00000);
        byte[] data = null;
        int count = 0;
        string details = "";
        Assert.True(converter.Convert(WriteFile(".srec",
            "S214A00000000102030405060708090A0B0C0D0E0FD3",
            "S9030000FC"), ref data, ref count, ref details));
        Assert.Equal(new byte[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 }, data);
    }

    [Fact]
    public void SrecReaderPlacesRecordsPast256AndFillsTheGap()
    {
        // 0x000-0x17F: byte i holds i & 0xFF, then a gap to 0x1A0, then 16 bytes of 0xAA
        string[] lines = new string[26];
        for (int record = 0; record < 24; record++)
        {
            /// <summary>
            /// The sum takes the count 0x13 and both address bytes; for record 16 the address 256
            /// gives a high byte of 1 and a low byte of 0.
            /// </summary>
            int sum = 0x13 + (record * 16 >> 8) + (record * 16 & 0xFF);
            lines[record] = string.Format("S113{0:X4}", record * 16);
            for (int i = 0; i < 16; i++)
            {
                // Data wraps at 256, so byte 0x100 holds 0 again.
                lines[record] += string.Format("{0:X2}", (record * 16 + i) & 0xFF);
                sum += (record * 16 + i) & 0xFF;
            }
            lines[record] += string.Format("{0:X2}", ~sum & 0xFF);
        }
        // Sixteen bytes of 0xAA at 0x1A0, leaving 0x180..0x19F unwritten.
        lines[24] = "S11301A0AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAB";
        lines[25] = "S9030000FC";

        SrecFileReader reader = new SrecFileReader(WriteFile(".s19", lines), 64);
        Assert.True(reader.Open());
        MemoryStream image = new MemoryStream();
        while (reader.HasMoreData())
        {
            byte[] block = reader.GetBlock();
            image.Write(block, 0, block.Length);
        }
        byte[] bytes = image.ToArray();
        // 0x1A0 + 16 = 0x1B0 bytes, with the gap filled with 0xFF.
        Assert.Equal(0x1B0, bytes.Length);
        for (int i = 0; i < bytes.Length; i++)
        {
            Assert.Equal(i < 0x180 ? i & 0xFF : i < 0x1A0 ? 0xFF : 0xAA, bytes[i]);
        }
    }

    [Theory]
    [InlineData("fw.bin", "Bin")]
    [InlineData("fw.HEX", "IntelHex")]
    [InlineData("fw.sr", "Srec")]
    [InlineData("fw.s19", "Srec")]
    [InlineData("fw", "Unknown")]
    public void FileNameDecodesToItsType(string name, string type)
    {
        // The extension match ignores case, both .sr and .s19 give Srec, and a name without an
        // extension is Unknown.
        Assert.Equal(type, BootManager.DecodeFilenameToType(new FileInfo(name)).ToString());
    }
}
