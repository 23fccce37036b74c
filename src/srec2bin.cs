/*
 * Turns a Motorola S-record text file into one contiguous byte image. Convert reads the file one
 * line at a time with ReadLine and passes each line to srec2bin, a per-character state machine
 * that uses chk_hex to decode hex digits, checks the record checksum and passes back the record's
 * kind, address and decoded bytes. Convert copies data bytes into the shared m_MemoryFile buffer,
 * offset by the optional start address, and tracks the lowest and highest addresses loaded. It
 * then copies that range out as the result. The setters must be called before Convert, which reads
 * the fill byte, start address and buffer during the run.
 */
using System.Collections;
using System.IO;

class Srec2Bin
{
#region Constants

    /// <summary>
    /// States of the srec2bin parser. CHK_DATA, CHK_NAME and CHK_TFR_ADR also serve as the record
    /// kind reported back to Convert through srec2bin's last parameter, and CHK_DATA, CHK_NAME and
    /// CHK_END_REC serve as record_type values.
    /// </summary>
    private const int CHK_START    = 1;
    private const int CHK_NEXT_REC = 2;
    private const int CHK_CNT      = 3;
    private const int CHK_ADDR     = 4;
    private const int CHK_DATA     = 5;
    private const int CHK_END_REC  = 6;
    private const int CHK_NAME     = 7;
    private const int CHK_TFR_ADR  = 8;

    /// <summary>
    /// Convert writes this byte to every buffer slot before loading, so gaps between records come
    /// out as this value; it is 0xFF unless SetFillByte changes it.
    /// </summary>
    private byte m_fillByte;
    /// <summary>
    /// Lowest load address and exclusive end address of the data from the last Convert; for
    /// example, one 16-byte record at 0x1000 leaves 0x1000 and 0x1010.
    /// </summary>
    private uint m_lowestAddress;
    private uint m_highestAddress;

    private int m_MaxImageSize;
    /// <summary>
    /// Scratch image indexed by load address minus the start address. It holds m_MaxImageSize bytes
    /// and is refilled on every Convert.
    /// </summary>
    public byte[] m_MemoryFile;

    /// <summary>
    /// When set, loads below m_startAddress fail, and the buffer is offset so that m_startAddress
    /// lands at index 0, letting high addresses fit in the buffer.
    /// </summary>
    private bool m_useStartAddress;
    private uint m_startAddress;

    /// <summary>
    /// Data bytes stored by the last Convert; it is only tested against zero to tell whether any
    /// data was loaded.
    /// </summary>
    private int m_byteCount;

#endregion

#region Constructors
    public Srec2Bin()
    {
        m_fillByte = 0xFF;
        m_lowestAddress = 0;
        m_highestAddress = 0;

        m_MaxImageSize = 10 * 1024 * 1024;          //10Mb
        m_MemoryFile = new byte[m_MaxImageSize];

        m_useStartAddress = false;
        m_startAddress = 0;

        m_byteCount = 0;
    }

#endregion

#region Functions
    public void SetFillByte(byte fill)
    {
        m_fillByte = fill;
    }

    public uint GetLowestAddress()
    {
        return m_lowestAddress;
    }

    public uint GetHighestAddress()
    {
        return m_highestAddress;
    }

    /// <summary>
    /// Replaces the buffer with one of the given size; the old contents need no copying because
    /// Convert refills every slot with the fill byte.
    /// </summary>
    public void SetMaxImageSize(int size)
    {
        m_MaxImageSize = size;
        m_MemoryFile = null;
        m_MemoryFile = new byte[m_MaxImageSize];
    }

    public void SetStartAddress(uint addr)
    {
        m_useStartAddress = true;
        m_startAddress = addr;
    }

    /// <summary>
    /// Returns true with the image, its length and "None", or false with a null image, a zero count
    /// and an error text; the ref outputs are set only after the file is closed.
    /// </summary>
    public bool Convert(string inputFile, ref byte[] data, ref int byteCount, ref string failDetails)
    {
        char[] currentLine;
 
        //Check the input exists
        System.IO.FileInfo temp = new System.IO.FileInfo(inputFile);
        if (!temp.Exists)       //Early exit input not found
        {
            return false;
        }

    //1 Open Input File Stream        
        System.IO.FileStream fileIn = File.OpenRead(inputFile);
        BinaryReader BinReaderIn = new BinaryReader(fileIn);
        // The range starts inverted so that the first data record sets both bounds; a file with no
        // data leaves it inverted, which the byteCount check at the end covers.
        m_lowestAddress = 0xFFFFFFFF;
        m_highestAddress = 0;
        m_byteCount = 0;
        //Gaps between records read as the fill byte
        for (int x = 0; x < m_MemoryFile.Length; x++)
        {
            m_MemoryFile[x] = m_fillByte;
        }

         bool srecValid = true;
         string error = "Unknown";
         // 256 bytes hold any single record, because the one-byte count limits a record's address,
         // data and checksum to 255 bytes.
         byte[] lineData = new byte[256];    //Data decoded from a single record


    //Begin conversion loop
        int endRecordRead = 0;       //Set when the termination record is read
        // result takes srec2bin's return value, nonzero when the line parsed and its checksum
        // matched. chk_state receives the kind of record found, which is 0 when the line held no
        // record.
        int result = 1;
        int chk_state = 0;
        uint load_addr = 0;
        do
        {
            currentLine = ReadLine(BinReaderIn);     //Read in a line from the SRec file at input
            if (currentLine.Length > 0)
            {
                // index must start at 0 because srec2bin sets it only for data records, so name
                // and termination records leave it at 0.
                int index = 0;
                result = this.srec2bin(currentLine, ref load_addr, lineData, ref index, ref chk_state);
                if (result != 0)
                {
                    switch (chk_state)
                    {
                        case CHK_NAME:
                            break;
                        case CHK_DATA:
                            if (index != 0)
                            {
                                uint startaddress = 0;
                                //Test for address in valid range .. if used..
                                if (m_useStartAddress) { startaddress = m_startAddress; }

                                    // The break statements in this section leave only the switch;
                                    // the cleared srecValid then ends the read loop, and Convert
                                    // returns the error text.
                                    if (load_addr < startaddress) //Test for too low an address or..
                                    {
                                        srecValid = false;
                                        error = "Address " + load_addr.ToString("X2") + " too low";
                                        break;
                                    }
                                    // The bound is checked against the start-offset address.
                                    if (load_addr - startaddress + (uint)index >= m_MemoryFile.Length)  //Test for too high an address
                                    {
                                        srecValid = false;
                                        error = "Address " + load_addr.ToString("X2") + " too big";
                                        break;
                                    }

                                // Example: with start address 0x8000, a 16-byte record at 0x8010
                                // fills buffer slots 0x10 to 0x1F.
                                for (int x = 0; x < index; x++)        //Save data
                                {
                                    m_MemoryFile[load_addr + x - startaddress] = lineData[x];
                                }

                                m_byteCount += index;   //Increment number of bytes of data loaded


                                if (m_lowestAddress > load_addr) { m_lowestAddress = load_addr; }
                                // m_highestAddress is kept one past the last byte loaded, so the
                                // final size is a plain subtraction.
                                if ((load_addr + index) > m_highestAddress) { m_highestAddress = load_addr + (uint)index; }
                            }
                            break;

                        case CHK_TFR_ADR:
                            // A termination record (S7, S8 or S9) stops the reading, and any lines
                            // after it are ignored.
                            endRecordRead = 1;
                            break;

                        // Only a line with no record on it, such as a lone '\r', gets here: it is
                        // skipped.
                        default:
                            break;
                    }
                }
            }
        } while (endRecordRead == 0 && result != 0 && srecValid != false && BinReaderIn.BaseStream.Position != BinReaderIn.BaseStream.Length);


  //Close file on completion
        BinReaderIn.Close();
        fileIn.Close();



        // After a failed parse, error still reads "Unknown", since only the address checks set it.
        // A record type other than S0-S3 or S7-S9, such as S5, makes srec2bin return 0 and ends up
        // here too.
        if (result == 0 || srecValid == false)  //Early exit Disaster
        {
            failDetails = error;
            byteCount = 0;
            data = null;
            return false;
        }

        //Begin copying the memory into it's own array
        // The image runs from the lowest to the highest address loaded; gaps hold the fill byte.
        byteCount = m_byteCount > 0 ? (int)(m_highestAddress - m_lowestAddress) : 0;
        // Example: 16-byte records at 0x1000 and 0x1020 give a 0x30-byte image, with 0x1010-0x101F
        // holding the fill byte. With no data loaded the image is empty, and Convert still returns
        // true.
        data = new byte[byteCount];
        for (int x = 0; x < byteCount; x++)
        {
            // Subtracting m_startAddress matches the offset that was used when the data was
            // stored.
            data[x] = m_MemoryFile[m_lowestAddress - m_startAddress + x];
        }
        failDetails = "None";
        return true;
    }

 //***********************************************************************
 //* convert character strings and place them in a buffer
 //***********************************************************************
    public int srec2bin
    (
        char[] line,
        ref uint address,
        byte[] image,
        ref int total,
        ref int result
    )
    {
        // Parses one record character by character. Characters before the first 'S' are skipped,
        // and the next character picks the record type and address width. Then the count, address
        // and data or name bytes are read as hex pairs. It returns count_check: 1 for a record
        // whose checksum matched or for a line with no 'S', and 0 for a bad hex digit, an unknown
        // record type, a wrong checksum or a record cut short. result receives CHK_DATA, CHK_NAME,
        // CHK_TFR_ADR or 0, and total receives the data byte count for S1-S3.
        int str_index, digit_count, name_index, done;
        int count_check, record_type, upper_nibble;
        int chk_state = CHK_START;

        record_type = CHK_DATA;

        done = digit_count = name_index = str_index = 0;
        // upper_nibble toggles on every hex digit, so each pair of digits forms one byte: the
        // first digit is held in value (or count), and the second completes it.
        upper_nibble = count_check = 1;
        address = 0;
        byte digit, count, checksum, value;
        checksum = count = value = 0;
        result = 0;
        int data_index = 0;
        digit = 0;
        char ch;

        for (int index = 0; index < line.Length; str_index++, index++)
        {
           ch = line[str_index];

           // This is checked before the character is used, so once the checksum matches, a
           // trailing '\r' kept by ReadLine is never parsed.
           if (count_check == 0 || done == 1)
               break;

            switch (chk_state)
            {
                case CHK_START:  //! looking for "S"
                    if (ch == 'S')                 //! Have start code?  so go on to next
                        chk_state = CHK_NEXT_REC;  //! record type next
                    break;

                case CHK_NEXT_REC:  //! check the record type 
                    switch (ch)
                    {
                        case '0':     //! S0--description record
                            // digit_count is the number of address hex digits: 4, 6 or 8 for 16,
                            // 24 or 32-bit addresses.
                            digit_count = 4;
                            record_type = CHK_NAME;
                            chk_state = CHK_CNT;
                            break;

                        case '1':  //! S1--data record
                            digit_count = 4;
                            chk_state = CHK_CNT;
                            break;

                        case '2':  //! S2--data record
                            digit_count = 6;
                            chk_state = CHK_CNT;
                            break;

                        case '3':  //! S3--data record
                            digit_count = 8;
                            chk_state = CHK_CNT;
                            break;

                        case '7':  //! S7--termination record (32 bit addr)
                            digit_count = 8;
                            record_type = CHK_END_REC;
                            chk_state = CHK_CNT;
                            break;

                        case '8':  //! S8--termination record (24 bit addr)
                            digit_count = 6;
                            record_type = CHK_END_REC;
                            chk_state = CHK_CNT;
                            break;

                        case '9':  //! S9--termination record (16 bit addr)
                            digit_count = 4;
                            record_type = CHK_END_REC;
                            chk_state = CHK_CNT;
                            break;

                        default:
                            count_check = 0;
                            break;
                    }
                    break;

                case CHK_CNT:  //! get the byte count characters
                    if ((count_check = chk_hex(ref digit, ch)) != 0)
                    {
                        if (upper_nibble != 0)
                        {
                            count = digit;
                            upper_nibble = 0;
                        }
                        else
                        {
                            upper_nibble = 1;
                            // The count byte seeds the checksum, which then adds the record's
                            // address, data and checksum bytes.
                            checksum = count = (byte)((count << 4) + digit);
                            chk_state = CHK_ADDR;
                            address = 0;
                        }
                    }
                    break;

                case CHK_ADDR:   //! get the address characters
                    if ((count_check = chk_hex(ref digit, ch)) != 0)
                    {
                        // The whole address is kept: 4, 6 or 8 hex digits for S1, S2 or S3.
                        address = (address << 4) + digit;
                        digit_count--;

                        if (upper_nibble != 0)
                        {
                            upper_nibble = 0;
                            value = digit;
                        }
                        else
                        {
                            upper_nibble = 1;
                            checksum += (byte)((value << 4) + digit);
                            // count drops by one per byte, so after the address it holds the
                            // number of data bytes plus the checksum byte.
                            count--;
                        }
                        if (digit_count < 1)
                        {
                            switch (record_type)
                            {
                                case CHK_END_REC:
                                    chk_state = CHK_TFR_ADR;
                                    break;

                                case CHK_DATA:
                                    // Example: an S1 record with count 0x13 has 2 address bytes,
                                    // which leaves count at 17 and total at 16 data bytes.
                                    total = count - 1;
                                    chk_state = CHK_DATA;
                                    break;

                                case CHK_NAME:
                                    name_index = 0;
                                    chk_state = CHK_NAME;
                                    break;

                                default:
                                    count_check = 0;
                                    break;
                            }
                        }
                    }
                    break;

                case CHK_DATA:   //! get the data
                    if ((count_check = chk_hex(ref digit, ch)) != 0)
                    {
                        if (upper_nibble != 0)
                        {
                            upper_nibble = 0;
                            value = digit;
                        }
                        else
                        {
                            upper_nibble = 1;
                            value = (byte)((value << 4) + digit);
                            checksum += value;
                            count--;

                            if (count < 1)
                            {
                                // The checksum byte is the one's complement of the other bytes'
                                // sum, so a valid record sums to 0xFF modulo 256, and adding 1
                                // wraps it to 0.
                                ++checksum;

                                if (checksum == 0)
                                {
                                    result = CHK_DATA;
                                    done = 1;
                                } //! checksum ok
                                else
                                    count_check = 0;  //! sum wrong
                            } //! I/O record done
                            else
                                image[data_index++] = value;  //! store data in buffer
                        }
                    }
                    break;
                case CHK_NAME:   //! get null name characters
                    if ((count_check = chk_hex(ref digit, ch)) != 0)
                    {
                        if (upper_nibble != 0)
                        {
                            upper_nibble = 0;
                            value = digit;
                        }
                        else
                        {
                            upper_nibble = 1;
                            value = (byte)((value << 4) + digit);
                            checksum += value;
                            count--;

                            if (count < 1)
                            {
                                ++checksum;

                                if (checksum == 0)
                                {
                                    done = 1;  //! checksum ok
                                    // The name is stored zero-terminated in image, but Convert
                                    // does nothing with it.
                                    image[name_index] = 0;
                                    result = CHK_NAME;
                                }
                                else
                                    count_check = 0;    //! sum wrong
                            }    //! name record done
                            else
                            {
                                image[name_index] = value;
                                name_index++;
                            }
                        }
                    }
                    break;

                // After the address of an S7, S8 or S9 record, only the checksum byte remains. The
                // address is passed back through address, but Convert stores no data for this
                // record.
                case CHK_TFR_ADR:   //! get termination record checksum

                    if ((count_check = chk_hex(ref digit, ch)) != 0)
                    {
                        if (upper_nibble != 0)
                        {
                            upper_nibble = 0;
                            value = digit;
                        }
                        else
                        {
                            upper_nibble = 1;
                            value = (byte)((value << 4) + digit);
                            checksum += value;
                            count--;
                            if (count < 1)
                            {
                                ++checksum;
                                if (checksum == 0)
                                {
                                    done = 1;  //! checksum ok
                                    result = CHK_TFR_ADR;
                                }
                                else
                                    count_check = 0;  //! sum wrong
                            }  //! eof record
                        }
                    }
                    break;
            }
        }  //! while line valid

        // A record cut short before its checksum fails the line.
        return (done == 1 || chk_state == CHK_START ? count_check : 0);
    }

    //***********************************************************************
    //* Read in lines until a CR happens
    //***********************************************************************
    private char[] ReadLine(BinaryReader br)
    {
        // Reads characters up to '\n' or the end of the stream. The '\n' is dropped, but a '\r'
        // before it stays in the line; at the end of the stream it returns an empty array.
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

    //***********************************************************************
    //* compute equivalent hex digit
    //***********************************************************************
    public int chk_hex(ref byte digit, char ch)
    {
        // Returns 1 with digit set to the value of a hex character, or 0 with digit 0 for any
        // other character.
        int ok = 1;
        digit = 0;

        if ((ch >= '0') && (ch <= '9'))
            digit = (byte)(ch - '0');
        else
        {
            // Clearing bit 5 turns lowercase letters into uppercase, so 'c' (0x63) becomes 'C'
            // (0x43) and gives 12.
            ch &= (char)0xDF;

            if ((ch >= 'A') && (ch <= 'F'))
                digit = (byte)(ch - 'A' + 10);
            else
                ok = 0;
        }
        return (ok);
    }

#endregion
}
