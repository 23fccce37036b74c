/*
 * Checks that TargetSupport reads TargetDevices.xml from the test binaries' directory, giving id
 * 1's name, end address and block size and null for an unknown id. It also checks that when the
 * file is missing, TargetSupport creates it with no targets.
 */
using System;
using System.IO;
using BootManagerGUI;
using Xunit;

public class TargetSupportTests
{
    [Fact]
    public void ShippedFileGivesTargetOneAndRefusesAnUnknownId()
    {
        TargetSupport support = new TargetSupport();
        Assert.True(support.IsTargetSupported(1));
        TargetDevice dev = support.GetTargetFromID(1);
        Assert.Equal("PIC18F4520-I/P", dev.Name);
        Assert.Equal(32768u, dev.EndAddress);
        Assert.Equal(64, dev.BlockSize);
        Assert.False(support.IsTargetSupported(99));
        Assert.Null(support.GetTargetFromID(99));
    }

    [Fact]
    public void MissingFileIsCreatedEmpty()
    {
        string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TargetDevices.xml");
        // Moved aside and restored in finally so later tests see the shipped file. The created
        // file is deleted first, since File.Move fails when the destination exists.
        File.Move(file, file + ".keep");
        try
        {
            TargetSupport support = new TargetSupport();
            Assert.True(File.Exists(file));
            Assert.False(support.IsTargetSupported(1));
            Assert.Empty(new TargetSupportXML(file).GetTargets());
        }
        finally
        {
            File.Delete(file);
            File.Move(file + ".keep", file);
        }
    }
}
