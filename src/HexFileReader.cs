/// <summary>
/// Reads an Intel HEX file as a firmware image through Hex2Bin.
/// </summary>
class HexFileReader : BinaryFileReader
{
    public HexFileReader(string filename, int blockSize) : base(filename, blockSize)
    {
    }

    // null when the file fails to convert, e.g. a bad checksum
    protected override byte[] LoadImage()
    {
        return new Hex2Bin().Convert(m_filename);
    }
}
