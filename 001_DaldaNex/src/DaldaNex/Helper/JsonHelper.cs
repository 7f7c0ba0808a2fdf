namespace DaldaNex.Helper
{
    /// <summary>
    /// Holds no members, so nothing in the shown code depends on it beyond the type name.
    /// </summary>
    public class JsonHelper
    {
    }
}
