/*
 * Wraps project-circle API calls and reports success through IsSuccess, which is set on the client
 * from whether a reply was parsed, not read from the reply. The two GET helpers pass a path to
 * HttpRequestHelper.LifeCircleGetRequest, which yields null for any network, status or parse
 * failure. They handle that null differently: one passes it on, the other returns an empty failed
 * result. ChangeCulture looks up UI text in the WPF application's resources.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using DaldaNex.BaseClass;
using DaldaNex.DataModel;

namespace DaldaNex
{
    /// <summary>
    /// 项目详情不显示各专业负责人的用户类型（ConfigManager.CurrentUserType 的取值）
    /// </summary>
    public enum ProjectTypeSpecial
    {
        Customer = 6,
    }

    /// <summary>
    /// One entry of the BaseInfo list, filled by JSON deserialization of the
    /// api/Projects/{id}/BaseInfo reply.
    /// </summary>
    public class ProjectBaseInfo
    {
        public string Designer { get; set; }
        public string ChiefDesigner { get; set; }
        public string ProjectSupport { get; set; }
        public string ProChargeUser { get; set; }
        public string WarmChargeUser { get; set; }
        public string DisChargeUser { get; set; }
        public string LndChargeUser { get; set; }
        public string ArchChargeUser { get; set; }
        public string StructChargeUser { get; set; }
        public string PowerChargeUser { get; set; }
    }

    /// <summary>
    /// 项目接口的应答；IsSuccess 表示请求成功并取得应答，errcode 为接口的错误码
    /// </summary>
    public class ProjectRequestResult
    {
        public bool IsSuccess { get; set; }
        public int errcode { get; set; }
    }

    public class ProjectBaseInfoResult : ProjectRequestResult
    {
        public int Total { get; set; }
        public List<ProjectBaseInfo> BaseInfo { get; set; }
    }

    public class ProjectItemListResult : ProjectRequestResult
    {
        /// <summary>
        /// 项目的收入确认（预算审核）项
        /// </summary>
        public ObservableCollection<IncomeItem> InComeConfirmInfo { get; set; }
    }

    /// <summary>
    /// 项目圈的项目信息请求（项目圈接口 ConfigManager.PnRoot）
    /// </summary>
    public static class HttpProjectCircleHelper
    {
        /// <summary>
        /// 项目清单（含收入确认项）；失败时返回 null
        /// </summary>
        public static async Task<ProjectItemListResult> GetProjectItemList(string projectId)
        {
            var result = await HttpRequestHelper.Call.LifeCircleGetRequest<ProjectItemListResult>("api/Projects/" + projectId + "/Items");
            // Callers must test for null before reading IsSuccess here.
            if (result != null)
                result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// 项目的各专业负责人；失败时 IsSuccess 为 false
        /// </summary>
        public static async Task<ProjectBaseInfoResult> GetProjectBaseinfo(string projectId)
        {
            var result = await HttpRequestHelper.Call.LifeCircleGetRequest<ProjectBaseInfoResult>("api/Projects/" + projectId + "/BaseInfo");
            if (result == null)
                return new ProjectBaseInfoResult();
            result.IsSuccess = true;
            // A successful reply without BaseInfo gets an empty list, so on success the list is
            // never null.
            if (result.BaseInfo == null)
                result.BaseInfo = new List<ProjectBaseInfo>();
            return result;
        }

        /// <summary>
        /// 保存项目的合同号
        /// </summary>
        public static Task<ProjectRequestResult> SetProjectContactNo(string projectId, string contactNo)
        {
            // The save call blocks, so it runs on a thread-pool thread, and only its IsTure flag
            // is kept.
            return Task.Run(() =>
            {
                var ret = HttpRequestProjectCircles.Call.SaveProjectContactNo(projectId, contactNo);
                return new ProjectRequestResult() { IsSuccess = ret.IsTure };
            });
        }

        /// <summary>
        /// 界面文字：字符串资源中的 key，资源中没有时为 key 本身
        /// </summary>
        public static string ChangeCulture(string section, string key)
        {
            // Outside a WPF application Current is null, and a missing or non-string resource
            // gives null. Either way the key comes back unchanged, e.g. an unknown key Save
            // returns Save.
            var text = Application.Current != null ? Application.Current.TryFindResource(key) as string : null;
            return text ?? key;
        }
    }
}
