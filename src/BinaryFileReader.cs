using System;
using System.IO;

/// <summary>
/// Reads a whole firmware image into memory and hands it out block by block. The image is the
/// file's raw bytes; the HEX and S-record readers change only how the image is loaded.
/// </summary>
class BinaryFileReader : IFileReader
{
    #region Member Attributes
    protected string m_filename;    //File to read the image from
    private int m_blockSize;        //Bytes handed out by each GetBlock
    private byte[] m_image;         //The whole image, null when not open
    private int m_position;         //Bytes handed out so far
    #endregion

    #region Constructors
    public BinaryFileReader(string filename, int blockSize)
    {
        m_filename = filename;
        m_blockSize = blockSize;
    }
    #endregion

    #region Functions
    // load the whole image, null when the file cannot be converted
    protected virtual byte[] LoadImage()
    {
        return File.ReadAllBytes(m_filename);
    }

    public bool Open()
    {
        try
        {
            m_image = LoadImage();
        }
        catch
        {
            m_image = null;
        }
        m_position = 0;
        return m_image != null;
    }

    // reads the next block of data, the last block holds what is left
    public byte[] GetBlock()
    {
        int length = Math.Min(m_blockSize, m_image.Length - m_position);
        byte[] block = new byte[length];
        Array.Copy(m_image, m_position, block, 0, length);
        m_position += length;
        return block;
    }

    public bool HasMoreData()
    {
        return m_image != null && m_position < m_image.Length;
    }

    public void Close()
    {
        m_image = null;
    }

    public int GetPercentDone()
    {
        return (int)((long)m_position * 100 / m_image.Length);
    }

    public long GetTotalLength()
    {
        return m_image.Length;
    }
    #endregion
}
