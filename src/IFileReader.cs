/// <summary>
/// A source of image data read block by block, with progress reporting.
/// </summary>
interface IFileReader
{
    #region Functions
    bool Open();

    // reads the next block of data
    byte[] GetBlock();

    // are there more blocks to read
    bool HasMoreData();

    // finished with file
    void Close();

    // get the percentage complete
    int GetPercentDone();

    // get the total length of the file
    long GetTotalLength();

    #endregion   
}
