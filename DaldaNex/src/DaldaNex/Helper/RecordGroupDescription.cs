/*
 * Groups RequirmentCircleRecord items in collection views by their account. GroupNameFromItem on
 * the abstract base rejects null items and items of any other type, then passes the typed record,
 * level and culture to GetGroupName. The derived description returns the record's Account as the
 * group name, so records with equal Account values fall into the same group.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using DaldaNex.DataModel;

namespace DaldaNex.Helper
{
    /// <summary>
    /// 基类
    /// </summary>
    public abstract class RecordGroupDescriptionBase : GroupDescription
    {
        protected abstract Object GetGroupName(RequirmentCircleRecord item, Int32 level, CultureInfo cultureInfo);

        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            if (item == null) throw new ArgumentNullException("item");

            RequirmentCircleRecord title = item as RequirmentCircleRecord;
            if (title == null) throw new ArgumentException("Not an record", "item");

            return GetGroupName(title, level, culture);
        }
    }


    /// <summary>
    /// 按账号分组
    /// </summary>
    public class CircleRecordGroupDescription : RecordGroupDescriptionBase
    {
        public CircleRecordGroupDescription()
	    {

	    }

         
 
        protected override object GetGroupName(RequirmentCircleRecord item, Int32 level, CultureInfo cultureInfo)
        {
            if (item == null) throw new ArgumentNullException("item");

            // Level and culture are ignored, so every grouping level gets the same Account key.
            return item.Account;
        }



    }

}
