using System.Collections;
using System.IO;

/// <summary>
/// Converts Intel HEX into a binary image covering the lowest to highest written address. Gaps are
/// filled with 0xFF inside a 1 MB scratch buffer.
/// </summary>
class Hex2Bin
{
  const int MEMORY_SIZE = 1024 * 1024;      //Bytes
  /// <summary>
  /// Only address bits 16-19 come from extended linear records, which caps addresses to the 1 MB buffer.
  /// </summary>
  const uint ADDRESS_MASK = 0x000F0000;     //Salient address bits 
  const int MAX_LINE_SIZE = 1024;           //Maximum length of a hexfile line in bytes

 
//================================================================
//        hex2bin conversion constants and structures
//================================================================


  const int NO_ADDRESS_TYPE_SELECTED = 0;
  const int LINEAR_ADDRESS = 1;
  const int SEGMENTED_ADDRESS = 2;

    #region Member Attributes
    private bool m_useStartAddress;
    private uint m_startAddress;
    private bool m_verifyChecksum;
    #endregion

#region Constructors
    public Hex2Bin()
    {
        m_startAddress = 0;
        m_useStartAddress = false;
        m_verifyChecksum = true;
    }

#endregion

#region Functions

    public void SetStartAddress(uint address) 
    {
        m_startAddress = address;
        m_useStartAddress = true;
    }

    public void SetChecksumVerify(bool On)
    {
        m_verifyChecksum = On;
    }

    public byte[] Convert(string inputFile)
    {
        uint lineLength;
        
        //Attempting to convert file
        //..
        System.IO.FileInfo temp = new System.IO.FileInfo(inputFile);
        if (!temp.Exists)//Early exit when input doesn't exists
        {
            return null;
        }

  //---Open File Stream in
        System.IO.FileStream fileIn = File.OpenRead(inputFile);
        BinaryReader BinReaderIn = new BinaryReader(fileIn);
        char[] currentLine;
        bool csum_invalid = false;

        uint lowest_address;            //Lowest memory address written
        uint highest_address;           //Highest memory address written
        uint address, offset, length, normal_address, record_type, end_address;
        uint ext_addr_law = 0;			//Linear address 
        uint ext_addr_seg = 0;			//Segment address 
        uint ext_addr_rec = NO_ADDRESS_TYPE_SELECTED;	//Address record type selected
        int value;

//=== Initialize the memory array to 0xFF
        byte[] memory = new byte[MEMORY_SIZE];
        for (int x = 0; x < memory.Length; x++)
            memory[x] = 0xFF;

//===
        lowest_address = MEMORY_SIZE - 1;
        highest_address = 0;

        byte[] line = new byte[MAX_LINE_SIZE];
        int line_index;
        byte checksum;

//Begin to read the file
        do
        {
//Read Line in and store length
            currentLine = ReadLine(BinReaderIn);
            lineLength = (uint)currentLine.Length - 1;
            if (currentLine.Length > 0 && currentLine[lineLength] == '\r')  //Remove the carraige return
            {
                currentLine[lineLength] = (char)0x00;
            }

            if (currentLine.Length > 0 && currentLine[0] == ':')             //if have a line
            {
                length = CharsToHex(currentLine, 1, 2);
                offset = CharsToHex(currentLine, 3, 4);
                record_type = CharsToHex(currentLine, 7, 2);

//Fetch Data
                for (value = 9; value < currentLine.Length; value++)
                {
                    line[value - 9] = (byte)currentLine[value];
                }
            }
            else
            {
                length = 0;
                offset = 0;
                // Non-':' lines, such as blank ones, get a record type that nothing processes.
                record_type = 0xFF;
            }
            // The Intel HEX checksum is the two's complement, so the sum of all record bytes
            // including the checksum must be 0 mod 256.
            checksum = (byte)length;
            checksum += (byte)((offset >> 8));
            checksum += (byte)(offset & 0xFF);
            checksum += (byte)record_type;
            line_index = 0;

//Process data in line
            switch (record_type)
            {
//Data record
                case 0x00:     
                
                    normal_address = offset;
                    if (ext_addr_rec == SEGMENTED_ADDRESS)
                    {
                        // The segment is shifted by 4, as in a real-mode style address. Example:
                        // segment 0x1000 gives base 0x10000.
                        address = (ext_addr_seg << 4) + normal_address;
                    }
                    else 
                    { 
                        address = ((ext_addr_law << 16) & ADDRESS_MASK) + normal_address;
                    }
                    // Records reaching past the buffer are reported with a message box and
                    // skipped, not failed.
                    if ((address + length) <= MEMORY_SIZE)
                     //Data doesn't lie outside memory.
                    {
                        if (address < lowest_address)    //Track the lowest memory address
                        {
                            lowest_address = address;
                        }
                        end_address = address + length - 1;    //Last address of the data record 

                        if (end_address > highest_address)     //Track the highest memory address
                        {
                            highest_address = end_address;
                        }
                        lineLength = length;
                        while (lineLength > 0)
                        {
                            value = (byte)BytesToHex(line, line_index, 2);  //Convert the two ASCII bytes (1 byte) into 1 hex encoded value
                            line_index += 2;                        //Skip along
                            memory[address++] = (byte)value;        //Store in memory
                            checksum += (byte)value;
                            lineLength--;
                        }
                        value = (byte)BytesToHex(line, line_index, 2);
                        checksum += (byte)value;
                        if ((checksum) != 0 && m_verifyChecksum)//Each record should add up to 0 
                        { 
                            csum_invalid = true; 
                        }
                    }
                    else                            
                    {
                        if (ext_addr_rec == SEGMENTED_ADDRESS)
                        {
                            System.Windows.Forms.MessageBox.Show("Data record skipped at " + ext_addr_seg.ToString("X") + ":" + normal_address.ToString("X"));
                        }
                        else                        
                        {
                            System.Windows.Forms.MessageBox.Show("Data record skipped at " + address.ToString("X"));
                        }
                    }
                    break;


//Extended segment address record
                case 0x02:      //Segmented address, used for larger devices           Pages by 16Bytes
                    // The first extended record fixes the addressing mode. Later records of the
                    // other type are ignored.
                    if (ext_addr_rec == NO_ADDRESS_TYPE_SELECTED)
                    { 
                        ext_addr_rec = SEGMENTED_ADDRESS;
                    }
                    if (ext_addr_rec == SEGMENTED_ADDRESS)
                    { 
                        ext_addr_seg = BytesToHex(line, 0, 4);
                        value = (byte)BytesToHex(line, 4, 2);
                        checksum += (byte)(ext_addr_seg >> 8);
                        checksum += (byte)(ext_addr_seg & 0xFF);
                        checksum += (byte)value;
                        if ((checksum) != 0 && m_verifyChecksum) { csum_invalid = true; }
                    }
                    break;


//Extended linear address record
                case 0x04:      //Linear address, used for larger devices               Pages by 64kBytes
                    if (ext_addr_rec == NO_ADDRESS_TYPE_SELECTED) 
                    { 
                        ext_addr_rec = LINEAR_ADDRESS;
                    }
                    if (ext_addr_rec == LINEAR_ADDRESS) 
                    { 
                        ext_addr_law = BytesToHex(line, line_index, 4);
                        value = (byte)BytesToHex(line, line_index + 4, 2);
                        checksum += (byte)(ext_addr_law >> 8);
                        checksum += (byte)(ext_addr_law & 0xFF);
                        checksum += (byte)value;
                        if ((checksum) != 0 && m_verifyChecksum) 
                        { 
                            csum_invalid = true; 
                        }
                    }
                    break;


//Start linear address record
                case 0x05:
                    break;
            }
        } while (BinReaderIn.BaseStream.Position != BinReaderIn.BaseStream.Length);

        // Overrides the computed lowest address. The output then starts at m_startAddress even if
        // data lies below it.
        if (m_useStartAddress) { lowest_address = m_startAddress; }
        
        //Close Files
        BinReaderIn.Close();
        fileIn.Close();

        if (csum_invalid == true && m_verifyChecksum)   //EARLY EXIT CONVERTER
            return null;

        if (highest_address < lowest_address)  //No data at or above the start
            return null;

        //Calculate Size of new byte array
        byte[] data = new byte[(int)(highest_address - lowest_address) + 1];
        for (int z = 0; z < data.Length; z++)
        {
            data[z] = memory[(int)lowest_address + z];
        }
        return data;
    }

    private uint BytesToHex(byte[] input, int start, int length)
    {
        string temp; //Stores the chars to convert

        if (start + length > input.Length)
        {
            temp = "";
            for (int x = 0; x < (input.Length - start); x++)
            {
                temp += ((char)input[start + x]).ToString();
            }
            // A field cut short by the buffer end is parsed from whatever digits remain.
            return uint.Parse(temp, System.Globalization.NumberStyles.HexNumber);
        }
        else
        {
            temp = "";

            for (int x = 0; x < length; x++)
            {
                temp += ((char)input[start + x]).ToString();
            }
            
            return uint.Parse(temp, System.Globalization.NumberStyles.HexNumber);
        }
         
    }

    private uint CharsToHex(char[] input, int start, int length)
    {
        string temp; //Stores the chars to convert

        if (start + length > input.Length)
        {
            temp = "";
            for (int x = 0; x < (input.Length - start); x++)
            {
                temp += input[start + x].ToString();
            }
            return uint.Parse(temp, System.Globalization.NumberStyles.HexNumber);
        }
        else
        {
            temp = "";

            for (int x = 0; x < length; x++)
            {
                temp += input[start + x].ToString();
            }

            return uint.Parse(temp, System.Globalization.NumberStyles.HexNumber);
        }

    }

    private byte[] ToByteArray(char[] data)
    {
        byte[] bytes = new byte[data.Length];
        for (int x = 0; x < bytes.Length; x++)
        {
            bytes[x] = (byte)data[x];
        }
        return bytes;
    }

    private char[] ReadLine(BinaryReader br)
    {
        ArrayList bytes = new ArrayList();

        while (true)        //Read an entire line, read until line feed..
        {
            if (br.BaseStream.Position >= br.BaseStream.Length)
            {
                break;
            }
            char temp = br.ReadChar();
            if (temp == '\n') { break; }
            bytes.Add(temp);
        }
        return (char[])bytes.ToArray(typeof(char));
    }
#endregion
}
