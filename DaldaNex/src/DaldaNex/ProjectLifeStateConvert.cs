/*
 * Chooses a progress icon for one stage of a project life cycle. value[0] names the stage with a
 * letter and value[1] holds the project's current stage number. Stage "A" always shows the
 * finished icon. Stages "B" to "I" are stage indexes 0 to 7, and GetBitMap compares each index
 * with the current number. Images load from files under Photo/business relative to the
 * application's site of origin, not from embedded resources.
 */
using System;
using System.Windows.Data;

namespace DaldaNex
{
    /// <summary>
    /// 项目转换状态
    /// </summary>
    public class ProjectLifeStateConvert : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            System.Windows.Media.Imaging.BitmapImage bmb = null;
            if (value == null)
            {
                return bmb;
            }
            try
            {
                string nameStr = string.Empty;
                int stateValue = 0;
                if (value[0] == null || value[1] == null)
                {
                    return bmb;
                }
                nameStr = value[0].ToString();
                // An empty state string returns null before parsing. Non-numeric text makes
                // int.Parse throw, and the catch then returns null.
                if (string.IsNullOrEmpty(value[1].ToString()))
                {
                    return bmb;
                }
                stateValue = int.Parse(value[1].ToString());
                // Unknown letters return null. Letters are case-sensitive, so "b" gets no icon.
                switch (nameStr)
                {
                    case "A":
                        // Stage A shows the finished icon whatever the state value is, even 0 or a
                        // negative number.
                        bmb = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/business/finished.png"));
                        break;
                    case "B":
                        bmb = GetBitMap(stateValue, 0);
                        break;
                    case "C":
                        bmb = GetBitMap(stateValue, 1);
                        break;
                    case "D":
                        bmb = GetBitMap(stateValue, 2);
                        break;
                    case "E":
                        bmb = GetBitMap(stateValue, 3);
                        break;
                    case "F":
                        bmb = GetBitMap(stateValue, 4);
                        break;
                    case "G":
                        bmb = GetBitMap(stateValue, 5);
                        break;
                    case "H":
                        bmb = GetBitMap(stateValue, 6);
                        break;
                    case "I":
                        bmb = GetBitMap(stateValue, 7);
                        break;
                    default:
                        return null;

                }
                return bmb;
            }
            catch (Exception ex)
            {
                return bmb;
            }
        }

        /// <summary>
        /// Compares the current state with this stage's index to choose an icon. A higher state
        /// means finished, an equal state means current, and a lower state means not started. For
        /// example, with state 3, stage D (index 2) is finished, E (index 3) is current and F
        /// (index 4) is not started. The int is converted to double for the comparison, so equality
        /// is exact.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage GetBitMap(int stateValue, double value)
        {
            System.Windows.Media.Imaging.BitmapImage bmb = null;
            if (stateValue > value)
            {
                bmb = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/business/finished.png"));
            }
            else if (stateValue == value)
            {
                bmb = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/business/current.png"));
            }
            else
            {
                bmb = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/business/notstart.png"));
            }
            return bmb;
        }

        /// <summary>
        /// One-way only; the icon is never turned back into stage values.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotImplementedException();
        }
    }
}
