/*
 * Drives BootManager's poll, query, program, upload and run jobs against a target process at the
 * far end of a TargetLink serial link, and checks both the target's printed log and the files that
 * uploads write. The class fixture shares one link across the tests. The constructor clears
 * AutoDisconnect and AutoRun first, so only the test that sets them sees automatic run and
 * disconnect. Images are written as Intel HEX into the temp directory and sent through SelectFile
 * and ProgramFlash, and each job is awaited by closing its closing message box. Some tests open
 * their own TargetLink with another target id, no target at all, or a set version byte.
 */
using System.IO;
using BootManagerGUI;
using Xunit;

// The device jobs, through BootManager as the window calls it, over the link to the stand-in
public class DeviceTests : IClassFixture<TargetLink>
{
    private TargetLink m_link;
    /// <summary>
    /// Set by the button callback given at Connect; it is read only after the auto-disconnect test,
    /// to see that the manager reported the link as closed.
    /// </summary>
    private bool m_connected = true;

    public DeviceTests(TargetLink link)
    {
        m_link = link;
        // These settings persist in the registry between tests, so an earlier true value would
        // otherwise make Program run and disconnect here too.
        RegistrySettings.SetBoolean("AutoDisconnect", false);
        RegistrySettings.SetBoolean("AutoRun", false);
    }

    private BootManager Connect()
    {
        return m_link.Connect(delegate(bool connected) { m_connected = connected; });
    }

    // A 100 byte image 0..99, written as Intel HEX records of 16 bytes
    private static string WriteHexFile(string name)
    {
        StringWriter hex = new StringWriter();
        for (int address = 0; address < 100; address += 16)
        {
            // Six full records of 16 bytes cover 0..95, and the last one holds 100 - 96 = 4 bytes.
            int length = System.Math.Min(16, 100 - address);
            // Adding the address as one number works only because every address stays below 256,
            // so its high byte is zero.
            int sum = length + address;
            hex.Write(":{0:X2}{1:X4}00", length, address);
            for (int i = 0; i < length; i++)
            {
                hex.Write("{0:X2}", address + i);
                sum += address + i;
            }
            // Checksum is the two's complement of the low byte of the sum; for the last record
            // 4+96+96+97+98+99 = 490, and (-490) & 0xFF = 0x16.
            hex.Write("{0:X2}\n", (-sum) & 0xFF);
        }
        // End-of-file record.
        hex.Write(":00000001FF\n");
        string file = Path.Combine(Path.GetTempPath(), name);
        File.WriteAllText(file, hex.ToString());
        return file;
    }

    private static void Program(BootManager manager, string file)
    {
        // The job runs as a background task. CloseMessageBox waits for the "Firmware Download" box
        // and then for the task to stop, so the next call starts from an idle manager. The
        // bad-file test relies on failed jobs showing this box too.
        manager.SelectFile(file);
        manager.ProgramFlash();
        TargetLink.CloseMessageBox(manager, "Firmware Download");
    }

    [Fact]
    public void PollFindsTheTargetAndNothingOnASilentPort()
    {
        BootManager manager = Connect();
        Assert.True(manager.PollUnit());
        manager.Disconnect();

        // With no target process, nothing answers on this link, so PollUnit returns false.
        using (TargetLink silent = new TargetLink(1, false))
        {
            manager = silent.Connect(delegate(bool connected) { });
            Assert.False(manager.PollUnit());
            manager.Disconnect();
        }
    }

    [Fact]
    public void QueryGivesVersionTargetAndTheProgrammedFirmware()
    {
        BootManager manager = Connect();
        // Initialised because ref arguments must be definitely assigned.
        string version = "", status = "", target = "", firmware = "";
        // Programmed first so the target has a firmware name to report back.
        Program(manager, WriteHexFile("query.hex"));
        manager.QueryUnit(ref version, ref status, ref target, ref firmware);
        Assert.Equal("Version 1", version);
        Assert.Equal("PIC18F4520-I/P", target);
        Assert.Equal("Valid Firmware", status);
        // The name comes back padded with NUL characters.
        Assert.Equal("query.hex", firmware.TrimEnd('\0'));
        manager.Disconnect();

        // Id 9 is absent from the target file, so the target is "Not supported" and programming it
        // sends no write.
        using (TargetLink unknown = new TargetLink(9, true))
        {
            manager = unknown.Connect(delegate(bool connected) { });
            manager.QueryUnit(ref version, ref status, ref target, ref firmware);
            Assert.Equal("Not supported", target);
            Assert.Equal("Invalid Firmware", status);
            Program(manager, WriteHexFile("query.hex"));
            Assert.DoesNotContain("write", unknown.Log);
            manager.Disconnect();
        }

        // Version and target adding up past a byte
        using (TargetLink target2 = new TargetLink(2, true, 250))
        {
            manager = target2.Connect(delegate(bool connected) { });
            manager.QueryUnit(ref version, ref status, ref target, ref firmware);
            Assert.Equal("Version 250", version);
            // Id 2 maps to its own device name, separate from id 1.
            Assert.Equal("PIC18F4620-I/P", target);
            manager.Disconnect();
        }
    }

    [Fact]
    public void ProgramFromHexThenUploadGivesTheImage()
    {
        BootManager manager = Connect();
        Program(manager, WriteHexFile("fw.hex"));
        string log = m_link.Log;
        int invalid = log.LastIndexOf("status programmed=0");
        // The image splits by the 64 byte block size into 64 then 36 bytes. The programmed flag is
        // cleared before the first write and set, with the file name, only after the last write.
        Assert.True(invalid >= 0 && invalid < log.LastIndexOf("write 0x0000 64 bytes"));
        Assert.True(log.LastIndexOf("write 0x0040 36 bytes") < log.LastIndexOf("status programmed=1 \"fw.hex\""));

        string output = Path.Combine(Path.GetTempPath(), "upload.bin");
        manager.UploadFirmware(output);
        TargetLink.CloseMessageBox(manager, "Firmware Upload");
        byte[] image = File.ReadAllBytes(output);
        // The upload reads the whole flash, which is 32768 bytes for target 1, not just the
        // programmed part.
        Assert.Equal(32768, image.Length);
        for (int i = 0; i < image.Length; i++)
        {
            // The unprogrammed rest reads back as 0xFF.
            Assert.Equal(i < 100 ? i : 0xFF, image[i]);
        }
        manager.Disconnect();
    }

    [Fact]
    public void UploadReadsTheFlashOfATargetNotStartingAtZero()
    {
        using (TargetLink link = new TargetLink(2, true))
        {
            BootManager manager = link.Connect(delegate(bool connected) { });
            Program(manager, WriteHexFile("target2.hex"));
            string output = Path.Combine(Path.GetTempPath(), "upload2.bin");
            manager.UploadFirmware(output);
            TargetLink.CloseMessageBox(manager, "Firmware Upload");
            byte[] image = File.ReadAllBytes(output);
            Assert.Equal(63488, image.Length);
            // Only the first 200 bytes are compared, enough to show the image starts with the
            // programmed data followed by fill.
            for (int i = 0; i < 200; i++)
            {
                Assert.Equal(i < 100 ? i : 0xFF, image[i]);
            }
            manager.Disconnect();
        }
    }

    [Fact]
    public void RunIsAcknowledged()
    {
        BootManager manager = Connect();
        Assert.True(manager.RunApplication());
        // The target logs the run after RunApplication returns, so the log is polled for up to
        // about 30 seconds.
        TargetLink.WaitFor(delegate { return m_link.Log.Contains("run application"); });
        manager.Disconnect();
    }

    [Fact]
    public void ProgramRunsAndDisconnectsAsSet()
    {
        RegistrySettings.SetBoolean("AutoDisconnect", true);
        RegistrySettings.SetBoolean("AutoRun", true);
        BootManager manager = Connect();
        Program(manager, WriteHexFile("auto.hex"));
        // With AutoRun, the run follows the final programmed status. With AutoDisconnect, the port
        // is closed and the callback is told false.
        Assert.True(m_link.Log.LastIndexOf("status programmed=1 \"auto.hex\"") < m_link.Log.LastIndexOf("run application"));
        Assert.False(manager.GetComms().IsOpen());
        Assert.False(m_connected);
        // Reset so the shared registry values do not carry into other tests.
        RegistrySettings.SetBoolean("AutoDisconnect", false);
        RegistrySettings.SetBoolean("AutoRun", false);
    }

    [Fact]
    public void ProgramRefusesBadFilesAndReportsATargetThatStopsAnswering()
    {
        BootManager manager = Connect();
        string unknown = Path.Combine(Path.GetTempPath(), "fw.txt");
        File.WriteAllText(unknown, "data");
        string badHex = Path.Combine(Path.GetTempPath(), "bad.hex");
        // The data and header bytes sum to 0x0E, so the valid checksum would be 0xF2, not 0xF1.
        File.WriteAllText(badHex, ":0400000001020304F1\n:00000001FF\n");
        string tooBig = Path.Combine(Path.GetTempPath(), "big.bin");
        File.WriteAllBytes(tooBig, new byte[32768]);

        // Later checks look only at log text added after this point.
        int before = m_link.Log.Length;
        // The target is shown to answer, so the absence of any writes comes from the file checks
        // alone.
        Assert.True(manager.PollUnit());
        foreach (string file in new string[] { unknown, badHex, tooBig })
        {
            Program(manager, file);
        }
        Assert.DoesNotContain("write", m_link.Log.Substring(before));
        Assert.DoesNotContain("status", m_link.Log.Substring(before));

        // The target found above, then nothing answers the writes: the failure is shown
        using (TargetLink silent = new TargetLink(1, false))
        {
            // The manager is moved to a port with no target, so programming fails after the target
            // has already been found once.
            manager.ChangeSerialPort(silent.Port, 115200);
            Program(manager, WriteHexFile("silent.hex"));
        }
        manager.Disconnect();
    }
}
