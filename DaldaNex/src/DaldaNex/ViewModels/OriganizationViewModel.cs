/*
 * Builds the organization tree and person lists from the address book. The BranchCompanys getter
 * is the only place that loads the department list into departments, so it must be read before
 * QueryDataObjects, ExpandChildren or GetPersonsByAreaIdAndCurrentAccount walk that list;
 * InitializeTree reads it itself. QueryDataObjects fills TreeNodes with one department's direct
 * children. ExpandChildren and CollapseChildren then insert or remove a node's children right
 * after it, keeping TreeNodes a flat list in display order. Person data is fetched from
 * AddressbookManager again on each call, not kept here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using DaldaNex.BaseClass;
using DaldaNex.Database;

namespace DaldaNex.ViewModels
{
    /// <summary>
    /// 组织机构（取自通讯录）：分公司、分公司下的人员，以及逐级展开的组织树
    /// </summary>
    public class OriganizationViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Call; every caller then shares this one instance and its
        /// tree state.
        /// </summary>
        private static OriganizationViewModel instance;
        public static OriganizationViewModel Call
        {
            get { return instance ?? (instance = new OriganizationViewModel()); }
        }

        /// <summary>
        /// Every department in the address book, filled by the BranchCompanys getter and empty
        /// until that getter runs.
        /// </summary>
        private List<Department> departments = new List<Department>();
        private List<Department> branchCompanys = new List<Department>();
        /// <summary>
        /// Set by StopLoadList, possibly from another thread, and read once per person-department
        /// link in the load loop; volatile so the loop sees the change.
        /// </summary>
        private volatile bool isStopLoad;

        /// <summary>
        /// 组织树中显示的节点，按显示顺序（展开的部门后面紧跟它的下级）
        /// </summary>
        public ObservableCollection<TreeNodeData> TreeNodes { get; } = new ObservableCollection<TreeNodeData>();

        /// <summary>
        /// 按姓名或手机号搜到的人员
        /// </summary>
        public ObservableCollection<TreeNodeData> SearchResults { get; } = new ObservableCollection<TreeNodeData>();

        /// <summary>
        /// 通讯录里已有部门
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// 分公司：组织树的第一层，只有一个根部门时取根的下一层。通讯录还没有部门时为空，下次读时再取
        /// </summary>
        public List<Department> BranchCompanys
        {
            get
            {
                // An empty result is not cached: with no departments yet, or a single root with no
                // children, every read queries the address book again.
                if (branchCompanys.Count == 0)
                {
                    departments = AddressbookManager.Call.QueryAllDepartments();
                    IsInitialized = departments.Count > 0;
                    // Roots are departments whose ParentID matches no DepId in the list, so a
                    // parent outside the list counts as none.
                    HashSet<string> ids = new HashSet<string>(departments.Select(d => d.DepId));
                    List<Department> tops = departments.Where(d => !ids.Contains(d.ParentID)).ToList();
                    // A single root is skipped and its children become the branches: root A with
                    // children B and C gives [B, C]; two roots X and Y give [X, Y].
                    branchCompanys = tops.Count == 1 ? departments.Where(d => d.ParentID == tops[0].DepId).ToList() : tops;
                }
                return branchCompanys;
            }
        }

        /// <summary>
        /// 选中的人员（组织树和搜索结果中）
        /// </summary>
        public bool HasSelectedPersons
        {
            get { return TreeNodes.Concat(SearchResults).Any(n => n.Type == TreeNodeData.DataType.Person && n.IsSelected); }
        }

        /// <summary>
        /// 停止正在进行的 GetPersonsByAreaIdAndCurrentAccount
        /// </summary>
        public void StopLoadList()
        {
            isStopLoad = true;
        }

        /// <summary>
        /// 分公司 areaId 及其各级下属部门的人员（不含 account 本人），经 dispatcher 加入 contacts；可在后台线程调用
        /// </summary>
        public void GetPersonsByAreaIdAndCurrentAccount(string areaId, string account, ObservableCollection<ContactData> contacts, Dispatcher dispatcher)
        {
            // Reset at the start, so a StopLoadList made before this call has no effect; only one
            // made while the loop runs stops it.
            isStopLoad = false;
            HashSet<string> depIds = new HashSet<string>() { areaId };
            // Breadth-first walk collecting areaId and all its descendants; HashSet.Add returns
            // false for a department already seen, so it is not queued twice and a cycle in
            // ParentID links still ends.
            Queue<string> queue = new Queue<string>(depIds);
            while (queue.Count > 0)
            {
                string id = queue.Dequeue();
                foreach (Department d in departments.Where(it => it.ParentID == id))
                {
                    if (depIds.Add(d.DepId))
                        queue.Enqueue(d.DepId);
                }
            }

            // Keyed by EmpId; when the same EmpId appears more than once, the first record wins.
            Dictionary<string, Person> persons = AddressbookManager.Call.QueryAllPersons().GroupBy(p => p.EmpId).ToDictionary(g => g.Key, g => g.First());
            // Mobiles already sent, so a person linked to several departments in the area is added
            // once, under the first link's department name.
            HashSet<string> added = new HashSet<string>();
            foreach (PersonDepartment pd in AddressbookManager.Call.QueryPersonDepartments())
            {
                // Contacts already queued stay in the list; a stopped load leaves it partial.
                if (isStopLoad)
                    return;
                Person person;
                // Skips links outside the area, links to unknown persons, the signed-in account
                // matched by mobile, and mobiles already added.
                if (!depIds.Contains(pd.DepId) || !persons.TryGetValue(pd.EmpId, out person)
                    || person.Mobile == account || !added.Add(person.Mobile))
                    continue;
                // Dept_name falls back to an empty string when the link's DepId is not in
                // departments.
                Department dep = departments.FirstOrDefault(d => d.DepId == pd.DepId);
                ContactData contact = new ContactData()
                {
                    Type = ContactData.ContactType.Person,
                    ID = person.EmpId,
                    Name = person.Name,
                    Mobile = person.Mobile,
                    Dept_name = dep != null ? dep.Name : string.Empty
                };
                // BeginInvoke queues the add on the UI thread and returns at once, so contacts can
                // keep growing after this method returns.
                dispatcher.BeginInvoke(new Action(() => contacts.Add(contact)));
            }
        }

        /// <summary>
        /// 组织树从本人所在分公司开始
        /// </summary>
        public void InitializeTree()
        {
            // Prefers the branch whose DepId equals the user's CityID, else the first branch; with
            // no branches the tree is left as it is.
            Department city = BranchCompanys.FirstOrDefault(d => d.DepId == Ywstaffroles.Call.CityID) ?? BranchCompanys.FirstOrDefault();
            if (city != null)
            {
                QueryDataObjects(city.DepId);
            }
        }

        /// <summary>
        /// 组织树换成部门 depId 的下级部门和人员
        /// </summary>
        public void QueryDataObjects(string depId)
        {
            // Both lists are cleared, so loading a new tree also ends any search on show.
            TreeNodes.Clear();
            SearchResults.Clear();
            // Top-level nodes get depth 0 and no Parent.
            foreach (TreeNodeData node in ChildNodes(depId, null))
            {
                TreeNodes.Add(node);
            }
        }

        public void ExpandChildren(TreeNodeData node)
        {
            // Children are rebuilt from the address book on each expand, replacing the list
            // CollapseChildren later removes.
            node.Children = ChildNodes(node.ID, node);
            // Pre-incrementing from the node's index puts the children right after it in
            // ChildNodes order: a node at 3 with two children puts them at 4 and 5, pushing later
            // nodes down. The node must be in TreeNodes for this to hold.
            int index = TreeNodes.IndexOf(node);
            foreach (TreeNodeData child in node.Children)
            {
                TreeNodes.Insert(++index, child);
            }
        }

        public void CollapseChildren(TreeNodeData node)
        {
            // Only the nodes held in Children from the last expand are removed; Children itself is
            // kept.
            foreach (TreeNodeData child in node.Children)
            {
                // Collapsing an expanded child removes its own children first.
                child.IsExpanded = false;
                TreeNodes.Remove(child);
            }
        }

        public void SearchDatas(string text)
        {
            SearchResults.Clear();
            // Null or empty text leaves the results empty instead of matching everyone.
            if (string.IsNullOrEmpty(text))
                return;
            // string.Contains is ordinal and case-sensitive; a null Name or Mobile is matched as
            // an empty string.
            foreach (Person person in AddressbookManager.Call.QueryAllPersons()
                .Where(p => (p.Name ?? "").Contains(text) || (p.Mobile ?? "").Contains(text)))
            {
                // Search nodes have no Parent and keep the default Depth.
                SearchResults.Add(PersonNode(person, null));
            }
        }

        private List<TreeNodeData> ChildNodes(string depId, TreeNodeData parent)
        {
            // One more than the parent's depth; nodes built for QueryDataObjects get 0.
            int depth = parent == null ? 0 : parent.Depth + 1;
            // Subdepartments come first in departments order, then the persons linked to depId.
            List<TreeNodeData> nodes = departments.Where(d => d.ParentID == depId).Select(d => new TreeNodeData(this)
            {
                ID = d.DepId,
                Name = d.Name,
                ParentId = depId,
                Parent = parent,
                Depth = depth,
                Type = TreeNodeData.DataType.Department,
                IsShowbox = false
            }).ToList();
            // Only direct links to depId count; persons of subdepartments appear when those are
            // expanded.
            HashSet<string> empIds = new HashSet<string>(AddressbookManager.Call.QueryPersonDepartments().Where(pd => pd.DepId == depId).Select(pd => pd.EmpId));
            foreach (Person person in AddressbookManager.Call.QueryAllPersons().Where(p => empIds.Contains(p.EmpId)))
            {
                TreeNodeData node = PersonNode(person, parent);
                // PersonNode leaves ParentId and Depth unset, so tree nodes get them here.
                node.ParentId = depId;
                node.Depth = depth;
                nodes.Add(node);
            }
            return nodes;
        }

        /// <summary>
        /// Shared by tree and search nodes; person nodes can never be expanded.
        /// </summary>
        private TreeNodeData PersonNode(Person person, TreeNodeData parent)
        {
            return new TreeNodeData(this)
            {
                ID = person.EmpId,
                Name = person.Name,
                Mobile = person.Mobile,
                Parent = parent,
                Type = TreeNodeData.DataType.Person,
                IsExpandable = false,
                IsShowExpander = false
            };
        }
    }
}
