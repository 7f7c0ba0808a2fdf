/*
 * A monthly feedback row whose commands drive a small editing state through IsEditingScore and
 * IsEditingFeedback. The submit commands then hand the item to callbacks supplied by its owner.
 * EditFeedbackCommand snapshots Content into oldContent, and SubmitFeedbackCommand compares
 * against that snapshot. It calls SubmitFeedbackCallback only when editing was open and the text
 * changed. Every command getter builds a new GenericCommand on each read, and each one can always
 * execute.
 */
using System.Windows.Input;
using DaldaNex.Helper;

namespace DaldaNex.DataModel
{
    public class MonthFeedbackItem : PropertyChangedImp
    {
        /// <summary>
        /// Handlers receive the item itself, so they can read its id, score and content when
        /// submitting.
        /// </summary>
        public delegate void OperateCallback(MonthFeedbackItem item);

        public string FeedbackID { get; set; }

        public string StaffName { get; set; }

        public string StaffMobile { get; set; }

        public string Department { get; set; }

        public string Score { get; set; }

        public string Content { get; set; }

        public string CreateTime { get; set; }

        public bool IsOwner { get; set; }

        private bool isGrade;
        public bool IsGrade
        {
            get { return isGrade; }
            set 
            { 
                isGrade = value;
                ReportPropertyChanged("IsGrade");
            }
        }

        /// <summary>
        /// This is the backing field for FeedbackScore. Writing it directly skips the change
        /// notification that the property setter raises.
        /// </summary>
        public  string feedbackScore;
        public string FeedbackScore
        {
            get { return feedbackScore; }
            set 
            {
                feedbackScore = value;
                ReportPropertyChanged("FeedbackScore");
            }
        }

        /// <summary>
        /// Starts true, so a new row allows grading until the owner clears it.
        /// </summary>
        private bool canGrade = true;

        public bool CanGrade
        {
            get { return canGrade; }
            set
            {
                canGrade = value;
                ReportPropertyChanged("CanGrade");
            }
        }

        private bool hasScore ;

        public bool HasScore
        {
            get { return hasScore; }
            set
            {
                hasScore = value;
                ReportPropertyChanged("HasScore");
            }
        }

        private bool canEditFeedback;

        public bool CanEditFeedback
        {
            get { return canEditFeedback; }
            set
            {
                canEditFeedback = value;
                ReportPropertyChanged("CanEditFeedback");
            }
        }


        private bool isEditingFeedback;

        public bool IsEditingFeedback
        {
            get { return isEditingFeedback; }
            set 
            {
                isEditingFeedback = value;
                ReportPropertyChanged("IsEditingFeedback");
            }
        }


        /// <summary>
        /// Starts true. EditScoreCommand sets it to false and SubmitScoreCommand restores it, so
        /// true is the resting value.
        /// </summary>
        private bool isEditingScore = true;

        public bool IsEditingScore
        {
            get { return isEditingScore; }
            set
            {
                isEditingScore = value;
                ReportPropertyChanged("IsEditingScore");
            }
        }

        public ICommand EditScoreCommand
        {
            get
            {
                return new GenericCommand
                {
                    CanExecuteCallback = p => true,
                    ExecuteCallback = p =>
                    {
                        // Clearing IsEditingFeedback here means that starting a score edit also
                        // closes any open feedback edit.
                        IsEditingScore = false;
                        IsEditingFeedback = false;
                    }
                };
            }
        }

        private bool isFeedbackMode;

        public bool IsFeedbackMode
        {
            get { return isFeedbackMode; }
            set 
            {
                isFeedbackMode = value;
                ReportPropertyChanged("IsFeedbackMode");
            }
        }



        public ICommand SubmitScoreCommand
        {
            get
            {
                return new GenericCommand
                {
                    CanExecuteCallback = p => true,
                    ExecuteCallback = p =>
                    {
                        // The flags are reset before the callback runs, so the view is back in its
                        // resting state even if no callback is assigned.
                        IsEditingScore = true;
                        IsEditingFeedback = false;
                        if (SubmitScoreCallback != null)
                        {
                            SubmitScoreCallback(this);
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Holds the Content value captured when feedback editing starts. It stays null until
        /// EditFeedbackCommand first runs.
        /// </summary>
        private string oldContent;

        /// <summary>
        /// These are public fields set by the owner. If one is left null, its submit command only
        /// changes the flags.
        /// </summary>
        public OperateCallback SubmitScoreCallback;
        public OperateCallback SubmitFeedbackCallback;



        public ICommand EditFeedbackCommand
        {
            get
            {
                return new GenericCommand
                {
                    CanExecuteCallback = p => true,
                    ExecuteCallback = p =>
                    {
                        IsEditingScore = true;
                        // The snapshot must be taken before editing opens, so that
                        // SubmitFeedbackCommand can tell whether the text actually changed.
                        oldContent = Content;
                        IsEditingFeedback = true;
                    }
                };
            }
        }

        public ICommand SubmitFeedbackCommand
        {
            get
            {
                return new GenericCommand
                {
                    CanExecuteCallback = p => true,
                    ExecuteCallback = p =>
                    {

                        // If editing never started, or the text equals the snapshot, editing
                        // simply closes with no callback. For example, a snapshot of "ok" and a
                        // current value of "ok" means nothing is sent. Strings are compared by
                        // value here.
                        if (!isEditingFeedback ||  oldContent == Content)
                        {
                            IsEditingFeedback = false;
                            return;
                        }
                        IsEditingScore = true;
                        IsEditingFeedback = false;
                        // Content is a plain auto-property with no notification of its own, so the
                        // change is announced here once the edit is accepted.
                        ReportPropertyChanged("Content");

                        if (SubmitFeedbackCallback != null)
                        {
                            SubmitFeedbackCallback(this);
                        }
                    }
                };
            }
        }


    }

}
