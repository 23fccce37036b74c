using BootManagerGUI;

/// <summary>
/// Wraps a Comms link with the bootloader's framed packet protocol. Every request starts with STX
/// then a command byte, and ends with a checksum of 0xFF minus the byte sum of everything after
/// STX.
/// </summary>
class BootloaderComms
{
    private Comms m_comms;

    public BootloaderComms(Comms comms)
    {
        m_comms = comms;
    }

    public enum Responses : int //All define the type of response sent by the bootloader to the PC
    {
        Ack = 0x02,             //Sent in response to a generic acknowledge
        Version = 0x04,         //Sent in response to version inquiry - Contains the version number of the bootloader on the target
        Read = 0x23,            //Sent in response to a read command (when to do this command implementation is up to the bootloader)
        ReadStatus = 0x25,      //Sent to report current status of the upgrade.
    };

    //The protocol is a simple void request - response pattern
    //e.g. A request is sent the Comms layer will response appropriately with a response type or possibly timeout, or fail outright.
    //If the response was not going to match the protocol like a read datablock of the wrong size or something the Comms layer chould
    //timeout and mark this as a failure.

    public enum Requests : int //All define the type of request sent to the bootloader from the PC
    {
          Ack = 0x01,             //Acknowledge (normally just for testing a comms link)
          Bootloader = 0x10,      //This requests the bootloader to run if it's not already... no ack is returned
          StartApplication = 0x11,//This tells the bootloader to finish working and start the application... no ack returned
          Version = 0x03,         //This requests the version number and related data from the bootloader
          Write = 0x20,           //This requests a 16 bit word is written to the indicated address (This is not a ACKable packet)
          Read = 0x21,            //This requests a block of data from the target device.
          Erase = 0x22,           //This requests that target device, Bulk erase the flash.
          ReadStatus = 0x24,      //This requests the current status information, such as last address etc..
          WriteStatus = 0x26,     //This requests that the status block be written on the flash memory.
    };

    #region High Level Fuctions
    /// <summary>
    /// Sends a bare ACK packet and returns without waiting. 0xFE is 0xFF - 0x01.
    /// </summary>
    public bool SendAck()
    {
        if (m_comms.IsOpen())
        {
            // Each send flushes first so a stale reply from an earlier exchange is not read as the
            // answer to this one.
            m_comms.FlushBuffer();
            m_comms.SendByte(STX);     //STX
            m_comms.SendByte((byte)Requests.Ack);    //ACK
            m_comms.SendByte(0xFE);    //Checksum

            return true;
        }
        return false;
    }

    /// <summary>
    /// 0xEE is 0xFF - 0x11. Unlike the bootloader request, this one waits for an ACK.
    /// </summary>
    public bool SendRunRequest(int timeout)
    {
        if (m_comms.IsOpen())
        {
            m_comms.FlushBuffer();
            m_comms.SendByte(STX);     //STX
            m_comms.SendByte((byte)Requests.StartApplication);    //Start Application
            m_comms.SendByte(0xEE);    //Checksum

            return WaitForACKResponse(timeout);
        }
        return false;
    }

    /// <summary>
    /// Fire and forget, because the target returns no ACK for this request. 0xEF is 0xFF - 0x10.
    /// </summary>
    public bool SendBootloaderRequest()
    {
        if (m_comms.IsOpen())
        {
            m_comms.FlushBuffer();
            m_comms.SendByte(STX);     //STX
            m_comms.SendByte((byte)Requests.Bootloader);    //Run Bootloader
            m_comms.SendByte(0xEF);    //Checksum

            return true;
        }
        return false;
    }

    /// <summary>
    /// Only sends the request. GetVersionTarget reads the 5 byte reply.
    /// </summary>
    public bool SendVersionRequest()
    {
        if (m_comms.IsOpen())
        {
            m_comms.FlushBuffer();
            m_comms.SendByte(STX);  //STX
            m_comms.SendByte((byte)Requests.Version); //Version request
            m_comms.SendByte(0xFC); //Checksum

            return true;
        }
        return false;
    }

    /// <summary>
    /// Only sends the request. ReadStatusBlock reads the 34 byte reply. 0xDB is 0xFF - 0x24.
    /// </summary>
    public bool SendStatusReadRequest()
    {
        if (m_comms.IsOpen())
        {
            m_comms.FlushBuffer();
            m_comms.SendByte(STX);      //STX
            m_comms.SendByte((byte)Requests.ReadStatus);     //Status Block read
            m_comms.SendByte(0xDB);     //Checksum

            return true;
        }
        return false;
    }

    /// <summary>
    /// Payload is 1 flag byte plus exactly 30 text bytes, matching the 0x001F length. Longer text
    /// is cut at 30 chars, shorter text is zero padded. Each char is cast to a byte, so anything
    /// above 0xFF loses its high bits.
    /// </summary>
    public bool SendStatusWrite(bool programmed, string text, int timeout)
    {
        if (m_comms.IsOpen())
        {
            m_comms.FlushBuffer();
            m_comms.SendByte(STX);      //STX
            m_comms.SendByte((byte)Requests.WriteStatus);     //Status Block write
            m_comms.SendByte(0x00);     //MSB Length
            m_comms.SendByte(0x1F);     //LSB Length
            byte flag;
            if (programmed)             //Device is programmed
            {
                flag = 1;
                m_comms.SendByte(0x01);
            }
            else                        //Device is virgin
            {
                m_comms.SendByte(0x00);
                flag = 0;
            }
            // The sum starts with the command byte and the flag. The length bytes are left out,
            // and 0x00 adds nothing anyway.
            byte checksum = (byte)Requests.WriteStatus;
            checksum += flag;
            //Now Send text
            char[] chars = text.ToCharArray();
            for (int x = 0; x < 30; x++)   //Length of default string
            {

                if (x >= chars.Length)  //Send remaining bytes with zero pad  (text is less than 30 bytes in length)
                {
                    m_comms.SendByte(0);  //Pad
                }
                else                    //Send bytes with data from the text
                {
                    m_comms.SendByte((byte)chars[x]);  //Data
                    checksum += (byte)chars[x];
                }
            }
            //Now Send Checksum
            m_comms.SendByte((byte)(0xFF - checksum));      //Now Send CRC

            return WaitForACKResponse(timeout);         //Wait for ACK, if required....
        }
        return false;
    }

    public bool PollUnit(int timeout)   //Just send an ACK and wait for one back, bascially a poll
    {
        return (SendAck() && WaitForACKResponse(timeout));
    }

    /// <summary>
    /// Reply is STX, 0x04, version, target, checksum. version and target are written to the refs
    /// even when the header or checksum fails, so callers must check the return value.
    /// </summary>
    public bool GetVersionTarget(ref byte version, ref byte target, int timeout)
    {
        if (SendVersionRequest())                           //Attmept to send a version packet
        {
            bool valid = true;
            byte[] data = new byte[5];                      //5 Byte response
            if (m_comms.GetData(ref data, 5, timeout))      //Attempt to get 5 Bytes If it came back quick enough
            {
                if (data[0] != STX) { valid = false; }      //Packet Header
                if (data[1] != (byte)Responses.Version) { valid = false; }     //Result Code for version
                version = data[2];                          //Get Version
                target = data[3];                           //Get Target
                //Do Checsum
                if (data[4] != (byte)(0xFF - (byte)Responses.Version - version - target)) { valid = false; }

                return valid;
            }
        }
        return false;
    }

    /// <summary>
    /// Reply is STX, 0x25, flag, 30 text bytes, checksum, for 34 bytes in total. Any flag other
    /// than 0x01 counts as not programmed. The text always comes back as 30 chars, including any
    /// zero padding.
    /// </summary>
    public bool ReadStatusBlock(ref bool programmed, ref string text, int timeout)
    {        
        if (SendStatusReadRequest())                           //Attmept to send a status read
        {
            bool valid = true;
            byte[] data = new byte[32+2];                      //32 byte response  + 2bytes protocol
            if (m_comms.GetData(ref data, 34, timeout))      //Attempt to get 32 Bytes + 2 byte wrapper If it came back quick enough
            {
                if (data[0] != STX) { valid = false; }      //Packet Header
                if (data[1] != (byte)Responses.ReadStatus) { valid = false; }     //Result Code for status read
                if (data[2] == 0x01) { programmed = true; } //Get Programmed status
                else { programmed = false; }

#region convert response to text
                char[] chars = new char[30];
                // Unlike the request side, the sum here includes the response code 0x25.
                byte checksum = data[1];
                checksum += data[2];
                for (int x = 0; x < 30; x++)
                {
                    checksum += data[x+3];
                    chars[x] = (char)data[x + 3];
                }
#endregion
                //Do Checsum
                if (data[33] != (0xFF - checksum)) { valid = false; }
                text = new string(chars);  //Convert to a string

                return valid;
            }
        }
        return false;
    }

    /// <summary>
    /// A valid ACK is exactly STX, 0x02, 0xFD, where 0xFD is 0xFF - 0x02. Returns false if the port
    /// is closed, the read times out, or any byte differs.
    /// </summary>
    public bool WaitForACKResponse(int timeout)    //Block and wait for an ACK
    {
        if (m_comms.IsOpen())
        {
            byte[] response = new byte[3];

            //Should return 3 bytes   
            //XX 02 FD
            if (m_comms.GetData(ref response, 3, timeout))
            {
                bool valid = true;

                if (response[0] != STX) { valid = false; }
                if (response[1] != (byte)Responses.Ack) { valid = false; }
                if (response[2] != 0xFD) { valid = false; }

                return valid;
            }
        }
        return false;
    }

    /// <summary>
    /// The length field counts the 4 address bytes plus the data. That is why data is capped at
    /// 65531, so the total fits a ushort.
    /// </summary>
    public bool SendWritePacket(uint address, byte[] data, int timeout)  //Writes a packet to the device, adjusts for the multiple bytes per address on PIC processors
    {
        if (data.Length > 65531)    //Max int size = 65535 less 4 due to the protocol
        {
            return false;
        }
        if (m_comms.IsOpen())
        {
            m_comms.FlushBuffer();
            m_comms.SendByte(STX);      //STX
            m_comms.SendByte((byte)Requests.Write);     //Write Request
            ushort count = (ushort)(data.Length + 4); //Length Field
            m_comms.SendByte((byte)(count >> 8));     //Length MSB byte
            m_comms.SendByte((byte)count);            //Length LSB byte

            //Send Address
            m_comms.SendByte((byte)(address >> 24)); //Append Address
            m_comms.SendByte((byte)(address >> 16)); //Append Address
            m_comms.SendByte((byte)(address >> 8));  //Append Address
            m_comms.SendByte((byte)(address & 0xFF));//Append Address
            // The length bytes are left out of the checksum, but the command and address bytes are
            // included.
            byte checksum = (byte)Requests.Write;
            checksum += (byte)(address >> 24);
            checksum += (byte)(address >> 16);
            checksum += (byte)(address >> 8);
            checksum += (byte)(address & 0xFF);

            //Append Data to the send
            for (int x = 0; x < data.Length; x++)
            {

                m_comms.SendByte(data[x]);  //Data
                checksum += data[x];
            }
            //Now Send Checksum
            checksum = (byte)(0xFF - checksum); //Calculate
            m_comms.SendByte(checksum);      //Now Send

            return WaitForACKResponse(timeout);
        }
        return false;
    }
    #endregion

    #region Flash Fuctions
    /// <summary>
    /// length counts 2-byte words, so the reply carries length*2 data bytes. data must already hold
    /// at least that many bytes.
    /// </summary>
    public bool ReadFlash(uint address, ref byte[] data, byte length, int timeout) //Reads a variable length of data from the devices flash in words, where length < 0xFF
    {
        if (data.Length < (length * 2))
        {
            return false;
        }
        if (m_comms.IsOpen())
        {
            //Send Request
            m_comms.FlushBuffer();
            m_comms.SendByte(STX);      //STX
            m_comms.SendByte((byte)Requests.Read);     //Read Request
            // Length 5 covers the 4 address bytes plus the 1 word count byte.
            m_comms.SendByte(0x00);     //Length Field - MSB
            m_comms.SendByte(0x05);     //Length Field - LSB
            m_comms.SendByte((byte)(address >> 24)); //Append Address
            m_comms.SendByte((byte)(address >> 16)); //Append Address
            m_comms.SendByte((byte)(address >> 8));  //Append Address
            m_comms.SendByte((byte)(address & 0xFF));//Append Address
            m_comms.SendByte(length);
            byte checksum = (byte)Requests.Read;
            checksum += (byte)(address >> 24);
            checksum += (byte)(address >> 16);
            checksum += (byte)(address >> 8);
            checksum += (byte)(address & 0xFF);
            checksum += length;
            checksum = (byte)(0xFF - checksum);                         //Calculate
            m_comms.SendByte(checksum);      //Now Send

            //Retrieve Request
            byte[] dataout = new byte[(length * 2) + 3];  //3 byte header + int bytes data
            // The reply is 2 header bytes, then the data, then 1 trailing byte. The header and
            // trailing checksum are not checked here, only the read count.
            if (m_comms.GetData(ref dataout, (length * 2) + 3, timeout))
            {
                for (int x = 0; x < (length * 2); x++)  //Remove the 2 bytes of the comms header
                {
                    data[x] = dataout[2 + x];
                }
                return true;
            }
            else
                return false;
        }
        return false;
    }
    #endregion

    #region Constants
    // Import the constants
    public const int STX = 0xF1;          //Start of packet identifier
    #endregion
}
