/*
 * Computes where a new message record should be inserted into a list laid out in three bands:
 * records with Questionurgent set first, then records with QuestionHurry set, then the rest, each
 * band sorted by a timestamp. Four variants differ only in the key (CreateDateTime or the
 * ArriveTime string) and in direction (ascending or descending). Each one returns the size of the
 * bands ahead plus the record's position within its own band, and each also writes DisplayTime on
 * the record. A separate method picks one of several lazily loaded refresh icons for a frame
 * counter and caches them in static fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;

namespace DaldaNex.Helper
{
    public class ViewsHelper
    {
        /// <summary>
        /// These are frame images shared across calls. They stay null until the first
        /// GetAnimationImage call loads them, and they are not reloaded after that.
        /// </summary>
        private static BitmapImage refresh1;
        private static BitmapImage refresh2;
        private static BitmapImage refresh3;
        private static BitmapImage refresh4;
        private static BitmapImage default_img;

        /// <summary>
        /// 为了更快查找插入位置 根据排序 返回索引，当前用于最近会话窗体
        /// </summary>
        public static Int32 GetInsertIndexOrderbyCreateTime(ObservableCollection<MessageCenterRecord> collection,
            MessageCenterRecord record)
        {
            // When there is no collection the method returns 0 before it touches record, so
            // DisplayTime is not set in that case.
            if (collection == null) return 0;

            // The bands are built from a snapshot list. The result matches a real position only
            // while the collection itself is kept in band-then-time order, because the actual
            // positions of its items are never read.
            List<MessageCenterRecord> listRecords = collection.ToList();

            Int32 comcount = 0;//缓急记录的数量
            IOrderedEnumerable<MessageCenterRecord> oeComTemp = (from it in listRecords where it.Questionurgent == true select it).OrderBy(it => it.CreateDateTime);
            comcount += oeComTemp.Count();

            Int32 quehutcount = 0;//置顶记录的数量
            IOrderedEnumerable<MessageCenterRecord> oeQueHurTemp = (from it in listRecords where it.QuestionHurry == true select it).OrderBy(it => it.CreateDateTime);
            quehutcount += oeQueHurTemp.Count();

            IOrderedEnumerable<MessageCenterRecord> oeNumTemp = (from it in listRecords where it.QuestionHurry == false && it.Questionurgent == false select it).OrderBy(it => it.CreateDateTime);

            //  设置当前记录的显示时间
            record.DisplayTime = record.CreateTime;
            // Urgent is tested first, so a record with both flags is placed in the urgent band.
            if (record.Questionurgent)
            {
                //缓急问题记录
                Int32 nItemIndex2 = 0;
                foreach (MessageCenterRecord item in oeComTemp)
                {
                    // The loop stops at the first existing item whose time is not earlier than the
                    // record's, so a new record goes ahead of items with an equal time.
                    if (record.CreateDateTime <= item.CreateDateTime)
                        break;
                    nItemIndex2++;
                }

                return 0 + nItemIndex2;
            }
            else if (record.QuestionHurry)
            {
                //置顶问题记录
                Int32 nItemIndex2 = 0;
                foreach (MessageCenterRecord item in oeQueHurTemp)
                {
                    if (record.CreateDateTime <= item.CreateDateTime)
                        break;
                    nItemIndex2++;
                }

                // Example: with 2 urgent records and hurry times 10:00, 11:00 and 12:00, a hurry
                // record at 11:30 passes 10:00 and 11:00, stops at 12:00, and gets 2 + 2 = 4.
                return comcount + nItemIndex2;
            }
            else
            {
                //不存在缓急置顶情况的问题记录
                Int32 nItemIndex2 = 0;
                foreach (MessageCenterRecord item in oeNumTemp)
                {
                    if (record.CreateDateTime <= item.CreateDateTime)
                        break;
                    nItemIndex2++;
                }

                // Plain records go after both flagged bands. If the record is later than every
                // plain item, the loop ends without a break and the index is the total of all
                // three band counts.
                return comcount + quehutcount + nItemIndex2;
            }
        }

        /// <summary>
        /// 为了更快查找插入位置 根据排序 返回索引，当前用于最近会话窗体
        /// </summary>
        public static Int32 GetInsertIndexOrderbyThenCreateTime(ObservableCollection<MessageCenterRecord> collection,
            MessageCenterRecord record)
        {
            if (collection == null) return 0;

            List<MessageCenterRecord> listRecords = collection.ToList();

            Int32 comcount = 0;//缓急记录的数量
            // This uses the same banding as GetInsertIndexOrderbyCreateTime, but each band is
            // sorted newest first.
            IOrderedEnumerable<MessageCenterRecord> oeComTemp = (from it in listRecords where it.Questionurgent == true select it).OrderByDescending(it => it.CreateDateTime);
            comcount += oeComTemp.Count();

            Int32 quehutcount = 0;//置顶记录的数量
            IOrderedEnumerable<MessageCenterRecord> oeQueHurTemp = (from it in listRecords where it.QuestionHurry == true select it).OrderByDescending(it => it.CreateDateTime);
            quehutcount += oeQueHurTemp.Count();

            IOrderedEnumerable<MessageCenterRecord> oeNumTemp = (from it in listRecords where it.QuestionHurry == false && it.Questionurgent == false select it).OrderByDescending(it => it.CreateDateTime);

            //  设置当前记录的显示时间
            record.DisplayTime = record.CreateTime;
            if (record.Questionurgent)
            {
                //缓急问题记录
                Int32 nItemIndex2 = 0;
                foreach (MessageCenterRecord item in oeComTemp)
                {
                    // The loop stops at the first item that is not newer than the record. Example:
                    // for an urgent band of 12:00, 11:00 and 10:00, a record at 11:00 passes
                    // 12:00, stops at the equal 11:00, and gets index 1, so it goes ahead of that
                    // item.
                    if (record.CreateDateTime >= item.CreateDateTime)
                        break;
                    nItemIndex2++;
                }

                return 0 + nItemIndex2;
            }
            else if (record.QuestionHurry)
            {
                //置顶问题记录
                Int32 nItemIndex2 = 0;
                foreach (MessageCenterRecord item in oeQueHurTemp)
                {
                    if (record.CreateDateTime >= item.CreateDateTime)
                        break;
                    nItemIndex2++;
                }

                return comcount + nItemIndex2;
            }
            else
            {
                //不存在缓急置顶情况的问题记录
                Int32 nItemIndex2 = 0;
                foreach (MessageCenterRecord item in oeNumTemp)
                {
                    if (record.CreateDateTime >= item.CreateDateTime)
                        break;
                    nItemIndex2++;
                }

                return comcount + quehutcount + nItemIndex2;
            }

        }

        /// <summary>
        /// 为了更快查找插入位置 根据排序 返回索引，当前用于待处理列表
        /// </summary>
        public static Int32 GetInsertIndexOrderbyArriveTime(ObservableCollection<MessageCenterRecord> collection,
            MessageCenterRecord record)
        {
            if (collection == null) return 0;

            List<MessageCenterRecord> listRecords = collection.ToList();

            Int32 comcount = 0;//缓急记录的数量
            // ArriveTime is a string, so this ordering and the comparisons below are string
            // comparisons. They follow time order only for a fixed-width format that puts the most
            // significant part first, such as the one written below.
            IOrderedEnumerable<MessageCenterRecord> oeComTemp = (from it in listRecords where it.Questionurgent == true select it).OrderBy(it => it.ArriveTime);
            comcount += oeComTemp.Count();

            Int32 quehutcount = 0;//置顶记录的数量
            IOrderedEnumerable<MessageCenterRecord> oeQueHurTemp = (from it in listRecords where it.QuestionHurry == true select it).OrderBy(it => it.ArriveTime);
            quehutcount += oeQueHurTemp.Count();

            IOrderedEnumerable<MessageCenterRecord> oeNumTemp = (from it in listRecords where it.QuestionHurry == false && it.Questionurgent == false select it).OrderBy(it => it.ArriveTime);

            //  启动时很多记录是同个时间
            if (string.IsNullOrEmpty(record.ArriveTime))
            {
                // A missing ArriveTime is logged and replaced with the current local time, and
                // that value is written back into the record. The record is then placed as if it
                // had just arrived, and it keeps that value afterwards.
                Global.Log.Error("ArriveTime wrong! " + record.YwQuestionName);
                record.ArriveTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }

            //  设置当前记录的显示时间
            record.DisplayTime = record.ArriveTime;
            if (record.Questionurgent)
            {
                //缓急问题记录
                Int32 nItemIndex2 = 0;
                foreach (MessageCenterRecord item in oeComTemp)
                {
                    // A result of 0 or less means the record's time is equal to or earlier than
                    // the item's time, so the record goes ahead of the first item that is not
                    // earlier than itself.
                    if (string.Compare(record.ArriveTime, item.ArriveTime) <= 0)
                        break;
                    nItemIndex2++;
                }

                return 0 + nItemIndex2;
            }
            else if (record.QuestionHurry)
            {
                //置顶问题记录
                Int32 nItemIndex2 = 0;
                foreach (MessageCenterRecord item in oeQueHurTemp)
                {
                    if (string.Compare(record.ArriveTime, item.ArriveTime) <= 0)
                        break;
                    nItemIndex2++;
                }
                return comcount + nItemIndex2;
            }
            else
            {
                //不存在缓急置顶情况的问题记录
                Int32 nItemIndex2 = 0;
                foreach (MessageCenterRecord item in oeNumTemp)
                {
                    if (string.Compare(record.ArriveTime, item.ArriveTime) <= 0)
                        break;
                    nItemIndex2++;
                }
                // Example: with 1 urgent record, 3 hurry records and a plain band in which the
                // record is later than the first two items, the index is 1 + 3 + 2 = 6.
                return comcount + quehutcount + nItemIndex2;
            }
        }

        /// <summary>
        /// 为了更快查找插入位置 根据排序 返回索引，当前用于待处理列表
        /// </summary>
        public static Int32 GetInsertIndexOrderbyThenArriveTime(ObservableCollection<MessageCenterRecord> collection,
            MessageCenterRecord record)
        {
            if (collection == null) return 0;

            List<MessageCenterRecord> listRecords = collection.ToList();

            Int32 comcount = 0;//缓急记录的数量
            IOrderedEnumerable<MessageCenterRecord> oeComTemp = (from it in listRecords where it.Questionurgent == true select it).OrderByDescending(it => it.ArriveTime);
            comcount += oeComTemp.Count();

            Int32 quehutcount = 0;//置顶记录的数量
            IOrderedEnumerable<MessageCenterRecord> oeQueHurTemp = (from it in listRecords where it.QuestionHurry == true select it).OrderByDescending(it => it.ArriveTime);
            quehutcount += oeQueHurTemp.Count();

            IOrderedEnumerable<MessageCenterRecord> oeNumTemp = (from it in listRecords where it.QuestionHurry == false && it.Questionurgent == false select it).OrderByDescending(it => it.ArriveTime);

            //  启动时很多记录是同个时间
            if (string.IsNullOrEmpty(record.ArriveTime))
            {
                Global.Log.Error("ArriveTime wrong orderByThen ! " + record.YwQuestionName);
                // This uses the same fallback as the ascending variant. The log text differs, so
                // the two methods can be told apart in the log.
                record.ArriveTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }

            //  设置当前记录的显示时间
            record.DisplayTime = record.ArriveTime;
            if (record.Questionurgent)
            {
                //缓急问题记录
                Int32 nItemIndex2 = 0;
                foreach (MessageCenterRecord item in oeComTemp)
                {
                    // A result of 0 or more stops the loop at the first item that is not newer
                    // than the record, so an equal ArriveTime places the record ahead of that
                    // item.
                    if (string.Compare(record.ArriveTime, item.ArriveTime) >= 0)
                        break;
                    nItemIndex2++;
                }

                return 0 + nItemIndex2;
            }
            else if (record.QuestionHurry)
            {
                //置顶问题记录
                Int32 nItemIndex2 = 0;
                foreach (MessageCenterRecord item in oeQueHurTemp)
                {
                    if (string.Compare(record.ArriveTime, item.ArriveTime) >= 0)
                        break;
                    nItemIndex2++;
                }
                return comcount + nItemIndex2;
            }
            else
            {
                //不存在缓急置顶情况的问题记录
                Int32 nItemIndex2 = 0;
                foreach (MessageCenterRecord item in oeNumTemp)
                {
                    if (string.Compare(record.ArriveTime, item.ArriveTime) >= 0)
                        break;
                    nItemIndex2++;
                }
                return comcount + quehutcount + nItemIndex2;
            }
        }

        /// <summary>
        /// The count chooses a frame by count % 4: remainders 1, 2 and 3 give refresh1 to refresh3,
        /// and 0 gives refresh4. For example, 5 gives refresh1 and 8 gives refresh4.
        /// </summary>
        public static BitmapImage GetAnimationImage(int count)
        {
            // On first use each image is loaded by a siteoforigin pack URI, which resolves the
            // Photo/MainMenu folder against the application's site of origin rather than against
            // embedded resources.
            if (refresh1 == null)
            {
                refresh1 = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/MainMenu/refresh_0.png"));
            }
            if (refresh2 == null)
            {
                refresh2 = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/MainMenu/refresh_1.png"));
            }
            if (refresh3 == null)
            {
                refresh3 = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/MainMenu/refresh_2.png"));
            }
            if (refresh4 == null)
            {
                refresh4 = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/MainMenu/refresh_0.png"));
            }
            if (default_img == null)
            {
                default_img = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/MainMenu/refresh_0.png"));
            }
            if (count % 4 == 1)
            {
                return refresh1;
            }
            else if (count % 4 == 2)
            {
                return refresh2;
            }
            else if (count % 4 == 3)
            {
                return refresh3;
            }
            else if (count % 4 == 0)
            {
                return refresh4;
            }
            else
            {
                // In C# a negative count leaves a negative remainder (for example, -3 % 4 is -3),
                // so none of the branches above match and default_img is returned.
                return default_img;
            }
        }
    }
}
