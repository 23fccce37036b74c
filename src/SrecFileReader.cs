/// <summary>
/// Reads a Motorola S-record file as a firmware image through Srec2Bin.
/// </summary>
class SrecFileReader : BinaryFileReader
{
    public SrecFileReader(string filename, int blockSize) : base(filename, blockSize)
    {
    }

    // null when the file fails to convert
    protected override byte[] LoadImage()
    {
        byte[] data = null;
        int byteCount = 0;
        string failDetails = "";
        if (!new Srec2Bin().Convert(m_filename, ref data, ref byteCount, ref failDetails))
        {
            return null;
        }
        return data;
    }
}
