/*
 * Lazily created shared view model for bulletins. The list is fetched from the server on a
 * background task and rebuilt on the dispatcher. Opening a bulletin fetches its detail, shows it
 * in a modal dialog and downloads its attachments afterwards, signalling the dialog through
 * ViewModelChanged. Publish target departments form a tree whose expanded children are inserted
 * into the flat PublishDepartments list right after their parent. Publishing uploads attachments,
 * posts through PublishObject and reloads the list; selectedItem is shared by selection,
 * move-to-top and delete.
 */
using DaldaNex.BaseClass;
using DaldaNex.Dialogs;
using DaldaNex.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace DaldaNex.ViewModels
{
    /// <summary>
    /// 首页（公告）：公告列表与详情、置顶/重要公告窗口、发布公告及发布对象树
    /// </summary>
    public class FirstPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on first access to Call, not when the type loads.
        /// </summary>
        private static FirstPageViewModel instance;
        public static FirstPageViewModel Call
        {
            get
            {
                if (instance == null)
                {
                    instance = new FirstPageViewModel();
                }
                return instance;
            }
        }

        /// <summary>
        /// 详情附件下载完成后触发，详情窗口据此显示附件
        /// </summary>
        public event EventHandler ViewModelChanged;

        private ObservableCollection<BulletinData> bulletinList = new ObservableCollection<BulletinData>();
        public ObservableCollection<BulletinData> BulletinList
        {
            get { return bulletinList; }
        }

        /// <summary>
        /// The highlighted list item. It is set by SetSelectedItem and used by MoveItemToTop, and
        /// it is cleared when the list is rebuilt or this item is deleted.
        /// </summary>
        private BulletinData selectedItem;

        private BulletinData bulletinDetailData;
        /// <summary>
        /// 当前打开（或预览）的公告详情
        /// </summary>
        public BulletinData BulletinDetailData
        {
            get { return bulletinDetailData; }
            set
            {
                bulletinDetailData = value;
                ReportPropertyChanged("BulletinDetailData");
            }
        }

        private bool isImportantBulletinSelected;
        public bool IsImportantBulletinSelected
        {
            get { return isImportantBulletinSelected; }
            set
            {
                isImportantBulletinSelected = value;
                ReportPropertyChanged("IsImportantBulletinSelected");
            }
        }

        private bool isObjectsLoading;
        public bool IsObjectsLoading
        {
            get { return isObjectsLoading; }
            set
            {
                isObjectsLoading = value;
                ReportPropertyChanged("IsObjectsLoading");
            }
        }

        /// <summary>
        /// 发布对象：部门树（展开的子节点插在父节点之后）与岗位列表
        /// </summary>
        private ObservableCollection<BulletinObjectData> publishDepartments = new ObservableCollection<BulletinObjectData>();
        public ObservableCollection<BulletinObjectData> PublishDepartments
        {
            get { return publishDepartments; }
        }
        private ObservableCollection<BulletinObjectData> publishPositions = new ObservableCollection<BulletinObjectData>();
        public ObservableCollection<BulletinObjectData> PublishPositions
        {
            get { return publishPositions; }
        }

        /// <summary>
        /// A single instance reused across publish sessions; ResetPublishBulletin clears its fields
        /// instead of replacing it.
        /// </summary>
        private PublishObjectCombine publishObject = new PublishObjectCombine();
        /// <summary>
        /// 已选的发布对象
        /// </summary>
        public PublishObjectCombine PublishObject
        {
            get { return publishObject; }
        }

        #region 公告列表
        public void QueryBulletins()
        {
            Task.Run(() =>
            {
                List<BulletinDataParas> list = null;
                try
                {
                    // An exception is logged and, like a null answer, leaves the shown list
                    // unchanged.
                    list = HttpRequestBulletins.Call.GetBulletinList(ConfigManager.CurrentUserName, string.Empty);
                }
                catch (Exception ex)
                {
                    Global.Log.Error("QueryBulletins failed,the reason is:" + ex.Message);
                }
                if (list == null)
                {
                    return;
                }
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.BulletinList.Clear();
                    // The old items are discarded, so the stored selection is dropped with them.
                    this.selectedItem = null;
                    foreach (var info in list)
                    {
                        var item = new BulletinData();
                        item.Id = info.Id;
                        item.Title = info.Title;
                        item.Outline = info.Outline;
                        item.PublishTime = info.PublishTime;
                        item.DisplayTime = info.PublishTime;
                        // READ_STATUS "0" 为未读
                        item.IsUnread = info.Status == "0";
                        // 只能删除自己发布的公告
                        item.CanRemove = info.Creator == ConfigManager.CurrentUserName;
                        // Each item's remove action routes back to RemoveItem, which deletes on
                        // the server before touching the list.
                        item.RemoveCallback = RemoveItem;
                        this.BulletinList.Add(item);
                    }
                }));
            });
        }

        /// <summary>
        /// 公告通知关闭后刷新列表（已阅状态）
        /// </summary>
        public void RefreshBulletinlist()
        {
            QueryBulletins();
        }

        public void SetSelectedItem(BulletinData data)
        {
            // The previous item is unmarked before the new one is marked. data must not be null,
            // because it is dereferenced.
            if (this.selectedItem != null)
            {
                this.selectedItem.IsSelected = false;
            }
            this.selectedItem = data;
            data.IsSelected = true;
        }

        public void MoveItemToTop()
        {
            var item = this.selectedItem;
            if (item == null)
            {
                return;
            }
            string result;
            try
            {
                // Runs synchronously on the calling thread.
                result = HttpRequestBulletins.Call.MoveBulletinTop(ConfigManager.CurrentUserName, item.Id);
            }
            catch (Exception ex)
            {
                Global.Log.Error("MoveBulletinTop failed,the reason is:" + ex.Message);
                return;
            }
            // An empty result means success. Any other text is treated as an error message and
            // shown, and the list is left in place.
            if (!string.IsNullOrEmpty(result))
            {
                MyMessageBox.Show(result, "", "");
                return;
            }
            // On success the item is moved to the top locally instead of reloading the list.
            this.BulletinList.Move(this.BulletinList.IndexOf(item), 0);
        }

        private void RemoveItem(BulletinData item)
        {
            string result;
            try
            {
                // Same convention as MoveItemToTop: an empty result means the bulletin was
                // deleted.
                result = HttpRequestBulletins.Call.DeleteBulletin(ConfigManager.CurrentUserName, item.Id);
            }
            catch (Exception ex)
            {
                Global.Log.Error("DeleteBulletin failed,the reason is:" + ex.Message);
                return;
            }
            if (!string.IsNullOrEmpty(result))
            {
                MyMessageBox.Show(result, "", "");
                return;
            }
            // The stored selection is cleared so MoveItemToTop cannot act on a removed item.
            if (this.selectedItem == item)
            {
                this.selectedItem = null;
            }
            this.BulletinList.Remove(item);
        }
        #endregion

        #region 公告详情
        public void GotoDetail(BulletinData data)
        {
            Task.Run(() =>
            {
                BulletinDataParas detail = null;
                try
                {
                    // An exception is logged and ends in the same empty-detail message as a null
                    // answer.
                    detail = HttpRequestBulletins.Call.GetBulletinDetail(ConfigManager.CurrentUserName, data.Id);
                }
                catch (Exception ex)
                {
                    Global.Log.Error("GetBulletinDetail failed,the reason is:" + ex.Message);
                }
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (detail == null)
                    {
                        MyMessageBox.Show("查询公告详情接口返回空！", "", "");
                        return;
                    }
                    // A fresh object holds the detail, so the list item keeps its summary fields
                    // and only gets the read flag and count below.
                    var item = new BulletinData();
                    item.Id = data.Id;
                    item.Title = detail.Title;
                    item.Content = detail.Content;
                    item.PublishPerson = detail.PublishPerson;
                    item.PublishDepartment = detail.PublishDepartment;
                    item.PublishTime = detail.PublishTime;
                    item.DisplayTime = detail.PublishTime;
                    item.BulletinType = detail.BulletinType;
                    item.ReadCount = detail.ReadCount;
                    item.TotalCount = detail.Total;
                    // Shown as read/total, so 3 readers out of 10 gives "3/10".
                    item.DisplayReadCount = detail.ReadCount + "/" + detail.Total;
                    this.BulletinDetailData = item;

                    // 列表中的这条公告已读
                    data.IsUnread = false;
                    data.DisplayReadCount = item.DisplayReadCount;

                    var dialog = new BulletinDetailDialog() { DataContext = this };
                    // Downloads start before ShowDialog, which blocks until the dialog closes.
                    // Their completion is posted back at Background priority and reaches the
                    // dialog through ViewModelChanged.
                    DownloadAttachedFiles(item, detail.FileUrls);
                    dialog.ShowDialog();
                }));
            });
        }

        /// <summary>
        /// 公告通知被点击：打开该公告详情
        /// </summary>
        public void GotoBulletinDetail(string id)
        {
            // A bulletin not in the list gets a placeholder holding only its id. The detail still
            // opens, and the read mark lands on the placeholder.
            var data = this.BulletinList.FirstOrDefault(it => it.Id == id) ?? new BulletinData() { Id = id };
            GotoDetail(data);
        }

        /// <summary>
        /// 置顶（重要）公告推送：直接弹出公告详情
        /// </summary>
        public void ShowImportantBulletinWin(BulletinData data)
        {
            GotoDetail(data);
        }

        /// <summary>
        /// 下载详情里的图片（缩略图与原图）和附件；图片以本地缩略图为键、本地原图为值，附件以序号为键
        /// </summary>
        private void DownloadAttachedFiles(BulletinData item, Dictionary<string, string> fileUrls)
        {
            // With no URLs there is nothing to download, and ViewModelChanged is not raised.
            if (fileUrls == null || fileUrls.Count == 0)
            {
                return;
            }
            Task.Run(() =>
            {
                var files = new Dictionary<string, string>();
                foreach (var key in fileUrls.Keys)
                {
                    try
                    {
                        // For an image, the key is downloaded as the thumbnail and its value as
                        // the original, and the local thumbnail path maps to the local original
                        // path. For other files the key is kept and only the value is downloaded.
                        if (FilesHelper.IsImage(key))
                        {
                            files[DownloadFile(key)] = DownloadFile(fileUrls[key]);
                        }
                        else
                        {
                            files[key] = DownloadFile(fileUrls[key]);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed entry is logged and skipped; the remaining files are still
                        // downloaded.
                        Global.Log.Error("download bulletin file failed,the reason is:" + ex.Message);
                    }
                }
                // 低于 Loaded 的优先级，详情窗口已注册 ViewModelChanged
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    item.DownloadedFiles = files;
                    // Raised only if this item is still the detail being shown, so a late download
                    // for an earlier bulletin does not refresh a newer one.
                    if (this.BulletinDetailData == item && ViewModelChanged != null)
                    {
                        ViewModelChanged(this, EventArgs.Empty);
                    }
                }), DispatcherPriority.Background);
            });
        }

        private string DownloadFile(string url)
        {
            // The local name is the last segment of the URL path under one shared folder, so two
            // URLs ending in the same file name share one local file.
            string localPath = Global.ResourceDir + @"ywmsg\attaches\" + Path.GetFileName(new Uri(url).LocalPath);
            // An existing file is reused without downloading it again.
            if (!File.Exists(localPath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(localPath));
                HttpWebRequest request = HttpWebRequestBase.CreateRequest(url, "GET");
                try
                {
                    using (WebResponse response = request.GetResponse())
                    using (Stream stream = response.GetResponseStream())
                    using (FileStream fs = new FileStream(localPath, FileMode.Create, FileAccess.Write))
                    {
                        stream.CopyTo(fs);
                    }
                }
                catch
                {
                    // A partly written file is removed so a later call downloads it again.
                    File.Delete(localPath);
                    // The exception reaches DownloadAttachedFiles, which logs it for that entry.
                    throw;
                }
            }
            return localPath;
        }
        #endregion

        #region 发布对象
        public void QueryBulletinObjects()
        {
            // 已加载过则保留上次的选择
            if (this.PublishDepartments.Count > 0)
            {
                return;
            }
            // Set before the background load and cleared on the dispatcher once the tree is built.
            this.IsObjectsLoading = true;
            Task.Run(() =>
            {
                var departments = AddressbookManager.Call.QueryAllDepartments();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var nodes = new List<BulletinObjectData>();
                    foreach (var d in departments)
                    {
                        nodes.Add(new BulletinObjectData(this) { ID = d.DepId, Name = d.Name, Type = BulletinObjectData.DataType.Department });
                    }
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        // Parents are found by matching ParentID against the built nodes, which
                        // relies on nodes[i] having been built from departments[i]. A department
                        // whose parent is not in the list becomes a root.
                        nodes[i].Parent = nodes.FirstOrDefault(n => n.ID == departments[i].ParentID);
                        if (nodes[i].Parent != null)
                        {
                            nodes[i].Parent.Children.Add(nodes[i]);
                        }
                    }
                    foreach (var node in nodes)
                    {
                        // The expander is shown only for departments that have children. Only
                        // roots go into the visible list; children appear when their parent is
                        // expanded.
                        node.IsShowExpander = node.HasChild;
                        if (node.Parent == null)
                        {
                            node.IsRoot = true;
                            this.PublishDepartments.Add(node);
                        }
                    }
                    this.IsObjectsLoading = false;
                }));
            });
        }

        public void ExpandChildren(BulletinObjectData node)
        {
            // A node that is not currently shown has no place to insert children, so nothing
            // happens.
            int index = this.PublishDepartments.IndexOf(node);
            if (index < 0)
            {
                return;
            }
            foreach (var child in node.Children)
            {
                child.Depth = node.Depth + 1;
                // Only direct children are inserted, each one level deeper, right after the node.
                // For a node at index 2 with children X and Y, X goes to 3 and Y to 4.
                this.PublishDepartments.Insert(++index, child);
            }
        }

        public void CollapseChildren(BulletinObjectData node)
        {
            foreach (var child in node.Children)
            {
                // 先收起下级，再移除自身
                child.IsExpanded = false;
                // Removing a child that is not in the list does nothing, so an already collapsed
                // branch needs no check.
                this.PublishDepartments.Remove(child);
            }
        }

        /// <summary>
        /// 选中或取消一个部门时，其下级部门随之选中或取消
        /// </summary>
        public void OnPublishObjectSelectionChanged(BulletinObjectData node, bool isSelected)
        {
            foreach (var child in node.Children)
            {
                // Only direct children are set here; the node's own IsSelected is left to the
                // caller.
                child.IsSelected = isSelected;
            }
        }

        /// <summary>
        /// 取出已选的发布对象，没有选任何对象时返回 false
        /// </summary>
        public bool GetSelectedPublishObject()
        {
            // 上级已选的部门只记上级
            var departments = this.PublishDepartments.Where(n => n.IsRoot)
                .SelectMany(n => SelectedNodes(n)).ToList();
            var positions = this.PublishPositions.Where(n => n.IsSelected).ToList();

            // The walk starts at the roots and follows Children, not the visible list, so selected
            // departments inside collapsed branches still count. If A is selected along with its
            // children, only A is kept; if only its child B is selected, B is kept.
            this.PublishObject.TargetDepartments = departments;
            this.PublishObject.TargetPositions = positions;
            this.PublishObject.NamesCollection.Clear();
            foreach (var node in departments.Concat(positions))
            {
                this.PublishObject.NamesCollection.Add(node.Name);
            }
            // Names are listed departments first, then positions. Returns false when neither list
            // has a selection.
            return this.PublishObject.NamesCollection.Count > 0;
        }

        private IEnumerable<BulletinObjectData> SelectedNodes(BulletinObjectData node)
        {
            // Recursion stops at the first selected node on each path, which keeps that node's
            // selected descendants out of the result.
            if (node.IsSelected)
            {
                return new[] { node };
            }
            return node.Children.SelectMany(n => SelectedNodes(n));
        }
        #endregion

        #region 发布公告
        /// <summary>
        /// 打开发布窗口时清掉上一次的输入与发布对象
        /// </summary>
        public void ResetPublishBulletin()
        {
            // Clearing PublishDepartments also makes the next QueryBulletinObjects reload the
            // tree, because it skips loading only while the list has entries.
            this.IsImportantBulletinSelected = false;
            this.PublishDepartments.Clear();
            this.PublishPositions.Clear();
            this.PublishObject.TargetDepartments = null;
            this.PublishObject.TargetPositions = null;
            this.PublishObject.NamesCollection.Clear();
            this.PublishObject.Title = null;
            this.PublishObject.Content = null;
            this.PublishObject.IsModifyed = false;
            this.PublishObject.BulletinId = null;
        }

        public void CancelPublish()
        {
            ResetPublishBulletin();
        }

        /// <summary>
        /// 上传附件后发布；附件为以"||"分隔的本地路径
        /// </summary>
        public bool PublishBulletin(string title, string content, string attachedFiles, bool isModify)
        {
            this.PublishObject.Title = title;
            this.PublishObject.Content = content;
            this.PublishObject.IsModifyed = isModify;
            // An edit targets the bulletin open in the detail view; a new bulletin has no id.
            this.PublishObject.BulletinId = isModify && this.BulletinDetailData != null ? this.BulletinDetailData.Id : null;
            // The same "1"/"0" flag that PreviewBulletin sets from IsImportantBulletinSelected.
            string bulletinType = this.IsImportantBulletinSelected ? "1" : "0";

            // The uploads run on the thread pool, and the caller blocks on Result until the
            // bulletin is posted or fails.
            bool result = Task.Run(async () =>
            {
                try
                {
                    var fileUrls = new Dictionary<string, string>();
                    int index = 0;
                    foreach (var file in SplitFiles(attachedFiles))
                    {
                        if (FilesHelper.IsImage(file))
                        {
                            string thumbnail = FilesHelper.Instance.GetAttachedThumbnail(file, "image");
                            string thumbnailId = await Global.HttpClient.UploadFile(Path.GetFileName(thumbnail), File.ReadAllBytes(thumbnail));
                            string originalId = await Global.HttpClient.UploadFile(Path.GetFileName(file), File.ReadAllBytes(file));
                            if (string.IsNullOrEmpty(thumbnailId) || string.IsNullOrEmpty(originalId))
                            {
                                return false;
                            }
                            // An image is stored as its uploaded thumbnail id mapped to its
                            // uploaded original id. Both uploads must succeed, or publishing stops
                            // with false.
                            fileUrls[thumbnailId] = originalId;
                        }
                        else
                        {
                            string fileId = await Global.HttpClient.UploadFile(Path.GetFileName(file), File.ReadAllBytes(file));
                            if (string.IsNullOrEmpty(fileId))
                            {
                                return false;
                            }
                            // Non-image files are keyed by their own counter. For
                            // a.png||b.doc||c.pdf the map is {thumbId: origId, "0": bId, "1":
                            // cId}.
                            fileUrls[(index++).ToString()] = fileId;
                        }
                    }
                    var input = this.PublishObject.ToBulletinDataParas(bulletinType, fileUrls);
                    return await HttpRequestBulletins.Call.OnPublishBulletin(input, ConfigManager.CurrentUserName, isModify);
                }
                catch (Exception ex)
                {
                    Global.Log.Error("PublishBulletin failed,the reason is:" + ex.Message);
                    // Any exception, such as an unreadable file, ends as a failed publish.
                    return false;
                }
            }).Result;

            if (!result)
            {
                MyMessageBox.Show("发布公告失败！", "", "");
                return false;
            }
            // On success the list is reloaded so the new or edited bulletin appears.
            QueryBulletins();
            return true;
        }

        /// <summary>
        /// 预览：以详情窗口显示未发布的公告，附件直接读本地文件
        /// </summary>
        public void PreviewBulletin(string title, string content, string attachedFiles)
        {
            // The preview is built from the unsent input with the current time. Attachments stay
            // as the raw path string, and IsPreview marks the data for the dialog.
            this.BulletinDetailData = new BulletinData()
            {
                Title = title,
                Content = content,
                PublishTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                DisplayTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                BulletinType = this.IsImportantBulletinSelected ? "1" : "0",
                AttachedFiles = attachedFiles,
                IsPreview = true,
            };
            new BulletinDetailDialog() { DataContext = this }.ShowDialog();
        }

        private static IEnumerable<string> SplitFiles(string files)
        {
            if (string.IsNullOrEmpty(files))
            {
                return new string[0];
            }
            // Splits on "||", trims each part and drops empty ones, so " a.png || ||b.doc" gives
            // a.png and b.doc. The result is evaluated lazily.
            return files.Split(new string[] { "||" }, StringSplitOptions.None)
                .Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s));
        }
        #endregion
    }
}
