/// <summary>
/// Flash layout of one target. EndAddress is one past the last usable byte. Example: start 0x1000,
/// size 0x800 gives end 0x1800.
/// </summary>
public class TargetDevice           //Class encapsulating information about the target device, inc: Name and Flash layout
{
    #region Member Attributes
    byte m_idCode;                  //Device's ID code
    string m_name;                  //Models Name inc speed grade and package
    uint m_flashSize;               //Number of bytes of flash available
    uint m_flashStart;              //Starting address in bytes of flash
    uint m_flashEnd;                //End address of useable, program space
    int m_blockSize;                //How many bytes go in a single erase block SHOULD BE AN EVEN NUMBER!!!
    #endregion 

    #region Constructors
    public TargetDevice(string Name, byte id, uint flashStart, uint flashSize, int blocksize)
    {
        m_name = Name;
        m_idCode = id;
        m_flashStart = flashStart;
        m_flashSize = flashSize;
        // uint addition, so it wraps if start + size goes past 0xFFFFFFFF.
        m_flashEnd = flashStart + flashSize;
        m_blockSize = blocksize;
    }
    #endregion 

    #region Properties
    // Name
    public string Name
    {
        get { return m_name; }
    }
    // ID Code
    public byte ID
    {
        get { return m_idCode; }
    }
    // Size
    public uint Size
    {
        get { return m_flashSize; }
    }
    // Start Address
    public uint StartAddress
    {
        get { return m_flashStart; }
    }
    // End Address
    public uint EndAddress
    {
        get { return m_flashEnd; }
    }
    // Block Size
    public int BlockSize
    {
        get { return m_blockSize; }
    }
    #endregion
}
