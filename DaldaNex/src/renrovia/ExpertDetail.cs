/*
 * Plain record of five string properties describing an expert entry, each null until set.
 */
using System.Windows;

namespace DaldaNex
{
    public class ExpertDetail
    {
        public string Createor{ get; set; }

        public string OnlieCount { get; set; }

        public string Create_Time { get; set; }

        public string Position_Name { get; set; }

        public string Login_Name { get; set; }
    }
}
