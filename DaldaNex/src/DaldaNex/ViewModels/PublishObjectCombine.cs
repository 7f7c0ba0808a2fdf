/*
 * Gathers what is needed to publish or modify a bulletin: its ID, title, content, the chosen
 * target departments and positions, and a person scope string, plus a collection of names for
 * binding. ToBulletinDataParas turns this state into a BulletinDataParas request and flattens each
 * target list into comma-separated IDs.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using DaldaNex.BaseClass;

namespace DaldaNex.ViewModels
{
    public class PublishObjectCombine : INotifyPropertyChanged
    {
        /// <summary>
        /// NamesCollection exposes this instance through a getter only. Callers change its contents
        /// rather than replace it, and the collection's own change events keep bound views updated.
        /// </summary>
        ObservableCollection<string> namesCollection = new ObservableCollection<string>();

        public event PropertyChangedEventHandler PropertyChanged;

        private void ReportPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public ObservableCollection<string> NamesCollection
        {
            get { return namesCollection; }
        }

        public List<BulletinObjectData> TargetDepartments { get; set; }
        public List<BulletinObjectData> TargetPositions { get; set; }
        public string PersonType { get; set; }

        public string Title { get; set; }
        public string Content { get; set; }
        public bool IsModifyed { get; set; }
        public string BulletinId { get; set; }

        /// <summary>
        /// 发布请求：发布范围为所选部门、岗位的 ID，以逗号分隔
        /// </summary>
        public BulletinDataParas ToBulletinDataParas(string bulletinType, Dictionary<string, string> fileUrls)
        {
            // A null target list and an empty one both give an empty string. For example,
            // positions with IDs "12" and "15" give PublishScopePosition "12,15". A null
            // PersonType also becomes empty, while BulletinId, Title, Content and fileUrls are
            // passed on as they are, including null.
            return new BulletinDataParas()
            {
                Id = BulletinId,
                Title = Title,
                Content = Content,
                PublishScopePerson = PersonType ?? string.Empty,
                PublishScopePosition = TargetPositions == null ? string.Empty : string.Join(",", TargetPositions.Select(p => p.ID)),
                PublishScopeDepartment = TargetDepartments == null ? string.Empty : string.Join(",", TargetDepartments.Select(d => d.ID)),
                BulletinType = bulletinType,
                FileUrls = fileUrls,
            };
        }
    }
}
