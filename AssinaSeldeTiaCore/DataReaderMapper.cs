namespace AssinaSeldeTiaCore
{
    /// <summary>
    /// Not used anywhere.
    /// </summary>
    public class DataReaderMapper<T> where  T:new()
    {
        public DataReaderMapper()
        {
        }
    }
}
