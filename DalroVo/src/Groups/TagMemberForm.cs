/*
 * Dialog that edits one member and adds it to a group the user picks, then saves all groups
 * through the repository. Member and Repository must be set before the form loads, because the
 * Load handler reads both. On load, the repository's groups are cloned into _groups and shown as
 * root tree nodes whose Tag is the clone. The validator is built over the members of those clones.
 * Add validates the input, appends the member to the selected node's group and saves the whole
 * list. Manage Groups closes the form with IsManageGroupSelected set, so the caller can tell it
 * apart from Close.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Linq;
using SELVARIA.DalroVo.Data;
using System.Collections.Generic;
using SELVARIA.DalroVo.Groups;

namespace SELVARIA.DalroVo.Groups
{
    public partial class TagMemberForm : BaseForm
    {
        /// <summary>
        /// Clones held by the tree nodes; edits stay here until Repository.Save.
        /// </summary>
        private List<Group> _groups;

        public IMember Member { get; set; }
        public IGroupRepository Repository { get; set; }
        public bool IsManageGroupSelected { get; private set; }

        public TagMemberForm()
        {
            InitializeComponent();
            IsManageGroupSelected = false;
            this.Load += TagMemberForm_Load;
        }

        private Member GetMember()
        {
            // A null return makes buttonAdd_Click do nothing further.
            if (!memberEditControl1.Validate())
                return null;

            return new Member()
            {
                DLID = memberEditControl1.DLID,
                FullName = memberEditControl1.FullName,
                Comments = memberEditControl1.Comments
            };
        }

        private bool AddMember(Member member)
        {
            TreeNode node = treeViewGroups.SelectedNode;
            if (node == null)
            {
                MessageBox.Show("Please select group", this.Text);
                return false;
            }

            // The Tag is the cloned Group set in the Load handler.
            Group group = node.Tag as Group;
            group.Members.Add(member);
            return true;
        }

        private void TagMemberForm_Load(object sender, EventArgs e)
        {
            // GetAllMembers is an iterator, so _groups is read only when the validator enumerates
            // it, not at this call.
            memberEditControl1.Validator = new MemberValidator(GetAllMembers());
            memberEditControl1.Text = this.Text;

            memberEditControl1.DLID = Member.DLID;
            memberEditControl1.FullName = Member.FullName;
            memberEditControl1.Comments = Member.Comments;

            // Cloning leaves the repository's own group objects unchanged until Save.
            _groups = Repository.Load().Select(g => Group.Clone(g)).ToList();
            Func<Group, TreeNode> convert = (Group group) =>
            {
                TreeNode node = new TreeNode(group.Name);
                node.Tag = group;
                return node;
            };
            treeViewGroups.Nodes.AddRange(_groups.Select(convert).ToArray());
            // Preselecting the first group lets Add work without a click whenever any group
            // exists.
            if (treeViewGroups.Nodes.Count > 0)
                treeViewGroups.SelectedNode = treeViewGroups.Nodes[0];
        }

        private IEnumerable<IMember> GetAllMembers()
        {
            foreach (Group group in _groups)
                foreach (Member member in group.Members)
                    yield return member;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            Member member = GetMember();
            if (member != null)
            {
                if (AddMember(member))
                {
                    // All groups are saved, not only the edited one. The form stays open
                    // afterwards.
                    Repository.Save(_groups.Cast<IGroup>());
                    MessageBox.Show("Member successfully added to group", this.Text);
                }
            }
        }

        private void buttonManageGroups_Click(object sender, EventArgs e)
        {
            IsManageGroupSelected = true;
            this.Close();
        }
    }
}
