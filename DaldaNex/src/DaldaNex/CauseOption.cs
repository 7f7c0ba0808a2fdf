/*
 * Pairs a cause option's display name with the value the dialog reports on OK.
 */
namespace DaldaNex
{
    public class CauseOption
    {
        public string OPTION_VALUE { get; set; }
        public string OPTION_NAME { get; set; }
    }
}
