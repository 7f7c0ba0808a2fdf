/*
 * Bindable models for order recovery details. Each CRMOrder has an order number, a recovery total
 * and a list of Transaction rows. Each Transaction carries fee, period, arrears, repayment and
 * bank fields, all stored as strings. Every property except TransactionList stores its value and
 * calls ReportPropertyChanged with its own name. Transaction's ShowDetailCommand flips
 * IsShowDetail so a bound view can expand or collapse the row. Amounts and dates are kept
 * unparsed, so any formatting or arithmetic falls to the code that fills or shows them.
 */
using System.Collections.Generic;
using DaldaNex.Helper;
using System.Windows.Input;

namespace DaldaNex.DataModel
{
    /// <summary>
    /// One order within a recovery record. It groups the transactions that belong to the order
    /// number.
    /// </summary>
    public class CRMOrder : PropertyChangedImp
    {
        private string crmOrderNo;
        public string CRMOrderNo
        {
            get { return crmOrderNo; }
            set
            {
                crmOrderNo = value;
                ReportPropertyChanged("CRMOrderNo");
            }
        }
        /// <summary>
        /// The total is held as its own string and is not derived from TransactionList; nothing
        /// here keeps the two in step.
        /// </summary>
        private string recoverTotal;
        public string RecoverTotal
        {
            get { return recoverTotal; }
            set
            {
                recoverTotal = value;
                ReportPropertyChanged("RecoverTotal");
            }
        }
        /// <summary>
        /// A plain auto-property: replacing or filling the list raises no notification for bound
        /// views.
        /// </summary>
        public List<Transaction> TransactionList { get; set; }

        public CRMOrder()
        {
            // The list starts empty and non-null, so callers can add transactions right after
            // construction.
            this.TransactionList = new List<Transaction>();
        }
    }

    /// <summary>
    /// One fee or arrears line under an order. Every value is kept as text exactly as it was
    /// supplied.
    /// </summary>
    public class Transaction : PropertyChangedImp
    {
        private string feeItemName;
        public string FeeItemName
        {
            get { return feeItemName; }
            set
            {
                feeItemName = value;
                ReportPropertyChanged("FeeItemName");
            }
        }

        private string periodRecover;
        public string PeriodRecover
        {
            get { return periodRecover; }
            set
            {
                periodRecover = value;
                ReportPropertyChanged("PeriodRecover");
            }
        }

        private string periodDate;
        public string PeriodDate
        {
            get { return periodDate; }
            set
            {
                periodDate = value;
                ReportPropertyChanged("PeriodDate");
            }
        }

        private string owedState;
        public string OwedState
        {
            get { return owedState; }
            set
            {
                owedState = value;
                ReportPropertyChanged("OwedState");
            }
        }

        /// <summary>
        /// Defaults to false, so each row starts with its details collapsed.
        /// </summary>
        private bool isShowDetail;
        public bool IsShowDetail
        {
            get { return isShowDetail; }
            set
            {
                isShowDetail = value;
                ReportPropertyChanged("IsShowDetail");
            }
        }

        private string waterNumber;
        public string WaterNumber
        {
            get { return waterNumber; }
            set
            {
                waterNumber = value;
                ReportPropertyChanged("WaterNumber");
            }
        }
        private string arrearBalance;
        public string ArrearBalance
        {
            get { return arrearBalance; }
            set
            {
                arrearBalance = value;
                ReportPropertyChanged("ArrearBalance");
            }
        }
        private string arrearBusiness;
        public string ArrearBusiness
        {
            get { return arrearBusiness; }
            set
            {
                arrearBusiness = value;
                ReportPropertyChanged("ArrearBusiness");
            }
        }
        private string firstArrearAmount;
        public string FirstArrearAmount
        {
            get { return firstArrearAmount; }
            set
            {
                firstArrearAmount = value;
                ReportPropertyChanged("FirstArrearAmount");
            }
        }
        private string firstArrearDate;
        public string FirstArrearDate
        {
            get { return firstArrearDate; }
            set
            {
                firstArrearDate = value;
                ReportPropertyChanged("FirstArrearDate");
            }
        }
        private string repaymentPlanDate;
        public string RepaymentPlanDate
        {
            get { return repaymentPlanDate; }
            set
            {
                repaymentPlanDate = value;
                ReportPropertyChanged("RepaymentPlanDate");
            }
        }
        private string updateDate;
        public string UpdateDate
        {
            get { return updateDate; }
            set
            {
                updateDate = value;
                ReportPropertyChanged("UpdateDate");
            }
        }
        private string recoveredMoney;
        public string RecoveredMoney
        {
            get { return recoveredMoney; }
            set
            {
                recoveredMoney = value;
                ReportPropertyChanged("RecoveredMoney");
            }
        }
        private string arrearsStatus;
        public string ArrearsStatus
        {
            get { return arrearsStatus; }
            set
            {
                arrearsStatus = value;
                ReportPropertyChanged("ArrearsStatus");
            }
        }
        private string bankTransaction;
        public string BankTransaction
        {
            get { return bankTransaction; }
            set
            {
                bankTransaction = value;
                ReportPropertyChanged("BankTransaction");
            }
        }

        /// <summary>
        /// A new command is built on each read. Toggling through the property rather than the field
        /// is what raises the IsShowDetail notification. The first run turns false into true, and a
        /// second run turns it back to false.
        /// </summary>
        public ICommand ShowDetailCommand
        {
            get
            {
                return new GenericCommand()
                {
                    CanExecuteCallback = p => true,
                    ExecuteCallback = p =>
                    {
                        IsShowDetail = !IsShowDetail;
                    }
                };
            }
        }

    }  
}
