/*
 * Holds one month's feedback items together with three independent boolean flags that callers set
 * and read.
 */
using System.Collections.Generic;

namespace DaldaNex.DataModel
{
    public class MonthFeedback
    {
        private List<MonthFeedbackItem> items = new List<MonthFeedbackItem>();
        public MonthFeedback()
        {


        }

        /// <summary>
        /// Getter-only, so callers add to the one list created with the object instead of replacing
        /// it.
        /// </summary>
        public List<MonthFeedbackItem> Items
        {
            get
            {
                return items;
            }
        }

        public bool IsFeedback { get; set; }

        public bool IsAccountManager { get; set; }

        public bool CanGrade { get; set; }

        
    }
}
