/*
 * Defines the tab enums used by the view models, and a contract for circle view models that expose
 * project and question member lists and create projects.
 */
using System.Collections.ObjectModel;
using DaldaNex.BaseClass;

namespace DaldaNex.ViewModels
{
    /// <summary>
    /// Starts at 1, so a zero cast to this enum names no tab.
    /// </summary>
    public enum AskPageTabType
    {
        FirstPage = 1,
        Unfinished = 2,
        Finished = 3,
        Business = 4,
        Circle = 5,
    }

    public interface ICircleViewModel
    {
        ObservableCollection<QuestionMember> ProjectMemberList { get; }
        ObservableCollection<QuestionMember> QuestionMemberList { get; }
        /// <summary>
        /// Takes the name, description, logo upload path and type name of the new project, all as
        /// plain strings.
        /// </summary>
        void CreateProject(string projectname, string projectdescription, string uploadlogopath, string typeName);
    }

    /// <summary>
    /// Shares FirstPage = 1 with AskPageTabType, but the later numbers differ: 4 is Business there
    /// and AwaitHandler here.
    /// </summary>
    public enum PageTabType
    {
        FirstPage = 1,
        AwaitTaken = 2,
        AwaitAssign = 3,
        AwaitHandler = 4,
        AwaitFinish = 5,
        ShortProcess = 6,
        FindExpert = 7,
        History = 8,
        Business = 9,
        Circle = 10,
    }

    /// <summary>
    /// Unknow is zero, so it is the default value of any TabType that has not been set.
    /// </summary>
    public enum TabType
    {
        Unknow = 0,
        Chat = 1,
        Todo = 2,
        List = 3,
        Share = 4,
        MonthFeedBack = 5,
        Details = 6,
        LifeCircle = 7,
        QuoteCheck = 8,
        Other = 9,
    }
}
