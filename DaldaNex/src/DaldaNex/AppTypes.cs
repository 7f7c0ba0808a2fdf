/*
 * Collects parameterless callbacks, a view index interface and numbered enums for accounts,
 * events, records, workflow operations, status flags and satisfaction levels. Each enum member has
 * an explicit integer, so casting gives exactly the listed number.
 */
namespace DaldaNex
{
    /// <summary>
    /// None of these take arguments or return a value.
    /// </summary>
    public delegate void CancleHandle();
    public delegate void CloseEventHandler();
    public delegate void ThreadDelegate();

    /// <summary>
    /// 账号类型
    /// </summary>
    public enum AccountType
    {
        /// <summary>
        /// Numbering starts at 1, so a zero cast to AccountType matches no named member.
        /// </summary>
        Private = 1,
        Group = 2,
    }

    /// <summary>
    /// 事件类型
    /// </summary>
    public enum EventType
    {
        QuestionUpgrade = 0,
        QuestionReward = 1,
        AssigntoProfession = 2,
        PublishBulletin = 3,
        AskUnFinishedView = 4,
        TaskBanjie = 5,
        QuoteCheck = 6,
        MaterialApply = 7,
    }

    /// <summary>
    /// Gives a view an integer position that callers can read and change.
    /// </summary>
    public interface IViewControl
    {
        int Index { get; set; }
    }

    /// <summary>
    /// 记录类型
    /// </summary>
    public enum RecordType
    {
        FindExpert = 0,
        AskQuestion = 1,
        ShortFlow = 2,
    }

    /// <summary>
    /// 流程操作类型
    /// </summary>
    public enum YwOperationType
    {
        /// <summary>
        /// The values run from 1 through 26 with no gaps, and zero, the enum's default, names no
        /// operation.
        /// </summary>
        QDispath = 1,
        QMark = 2,
        QGet = 3,
        QRelay = 4,
        QUrge = 5,
        QApply = 6,
        QSuspend = 7,
        QReopen = 8,
        QGetBack = 9,
        QAbandon = 10,
        QReturn = 11,
        QRead = 12,
        QTakeOver = 13,
        QHandOver = 14,
        QCreateGroup = 15,
        QGroupInvite = 16,
        DRead = 17,
        DReturn = 18,
        DReopen = 19,
        DGetBack = 20,
        ZRead = 21,
        ZApply = 22,
        AwardMedal = 23,
        InviteMember = 24,
        BusDispathe = 25,
        unknow = 26,
    }

    /// <summary>
    /// 问题状态标记
    /// </summary>
    public enum YwQuestionStatusFlag
    {
        biaoji = 0,
        cuidan = 1,
        chuanyue = 2,
    }

    /// <summary>
    /// 满意度评价类型
    /// </summary>
    public enum YwSatisfaction_type
    {
        /// <summary>
        /// Starts at 1, so the default zero is not a named satisfaction type.
        /// </summary>
        user = 1,
        depart = 2,
        district = 3,
    }
}
