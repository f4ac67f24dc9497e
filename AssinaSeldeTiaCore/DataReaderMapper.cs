namespace AssinaSeldeTiaCore
{
    /// <summary>
    /// Not used anywhere in the code shown.
    /// </summary>
    public class DataReaderMapper<T> where  T:new()
    {
        public DataReaderMapper()
        {
        }
    }
}
