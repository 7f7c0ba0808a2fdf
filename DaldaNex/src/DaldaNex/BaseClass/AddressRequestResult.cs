/*
 * Plain data holder with public fields only and no logic, so callers set and read each field
 * directly.
 */
namespace DaldaNex.BaseClass
{
    public class AddressRequestResult
    {
        public string version;
        public int status;
        public string nowtime;
        public int sendnum;
        public string[] downloadList;
        public long totalSize;
    }
}
