/*
 * Bindable models for market contract audits and income confirmations. A MarketAudit carries
 * contract and customer fields plus a list of CRMOrder objects, and an InComeConfim carries
 * contract fields plus a list of IncomeItem rows. Each property with a backing field stores the
 * value and then calls ReportPropertyChanged with its own name. The lists, Status, Desc and Sno
 * are plain auto-properties and raise no notification. Constructors start every list empty, so
 * callers can add to it at once without a null check.
 */
using System.Collections.Generic;
using DaldaNex.Helper;

namespace DaldaNex.DataModel
{
    /// <summary>
    /// 市场签约稽查
    /// </summary>
    public class MarketAudit : PropertyChangedImp
    {
        private string mssContactNo;
        public string MSSContactNo
        {
            get { return mssContactNo; }
            set
            {
                mssContactNo = value;
                // The string passed must match the property name exactly, because bindings listen
                // by name. Renaming the property without changing this string would leave the view
                // stale.
                ReportPropertyChanged("MSSContactNo");
            }
        }

        private string contactTotal;
        public string ContactTotal
        {
            get { return contactTotal; }
            set
            {
                contactTotal = value;
                ReportPropertyChanged("ContactTotal");
            }
        }

        private string customerName;
        public string CustomerName
        {
            get { return customerName; }
            set
            {
                customerName = value;
                ReportPropertyChanged("CustomerName");
            }
        }

        private string customerCode;
        public string CustomerCode
        {
            get { return customerCode; }
            set
            {
                customerCode = value;
                ReportPropertyChanged("CustomerCode");
            }
        }
        private string accountManager;
        public string AccountManager
        {
            get { return accountManager; }
            set
            {
                accountManager = value;
                ReportPropertyChanged("AccountManager");
            }
        }

        /// <summary>
        /// Assigning a new list raises no change notification, and adding to the existing list does
        /// not either, so a bound view only sees the contents present when it first reads the
        /// property.
        /// </summary>
        public List<CRMOrder> CRMOrderList { get; set; }

        /// <summary>
        /// 跳转状态，-1无权限跳转，其余为待处理或已处理
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// 跳转信息
        /// </summary>
        public string Desc { get; set; }

        public MarketAudit()
        {
            // Starts with an empty list so that code filling the orders can call Add directly.
            this.CRMOrderList = new List<CRMOrder>();
        }
    }

    /// <summary>
    /// 市场签约收入确认
    /// </summary>
    public class InComeConfim : PropertyChangedImp
    {
        private string contactNo;
        public string ContactNo
        {
            get { return contactNo; }
            set
            {
                contactNo = value;
                ReportPropertyChanged("ContactNo");
            }
        }

        private string contactTotal;
        public string ContactTotal
        {
            get { return contactTotal; }
            set
            {
                contactTotal = value;
                ReportPropertyChanged("ContactTotal");
            }
        }

        /// <summary>
        /// Like CRMOrderList, this is a plain auto-property: swapping or filling it does not
        /// refresh bound views.
        /// </summary>
        public List<IncomeItem> IncomeList { get; set; }

        /// <summary>
        /// 跳转状态，-1无权限跳转，其余为待处理或已处理
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// 跳转信息
        /// </summary>
        public string Desc { get; set; }

        public InComeConfim()
        {
            // Gives every new confirmation an empty, non-null income list.
            this.IncomeList = new List<IncomeItem>();
        }
    }

    public class IncomeItem : PropertyChangedImp
    {
        /// <summary>
        /// Sno is not backed by a notifying setter, so changing it after the row is bound does not
        /// update the display.
        /// </summary>
        public string Sno { get; set; }

        private string accountPeriod;
        public string AccountPeriod
        {
            get { return accountPeriod; }
            set
            {
                accountPeriod = value;
                ReportPropertyChanged("AccountPeriod");
            }
        }

        private string incomeMoney;
        public string IncomeMoney
        {
            get { return incomeMoney; }
            set
            {
                incomeMoney = value;
                ReportPropertyChanged("IncomeMoney");
            }
        }

        public IncomeItem()
        {
        }
    }

}
