/*
 * Edits groups and members on clones loaded when the form shows, and only Save hands the whole
 * working list back to the repository. Repository must be set before Load fires, because the Load
 * handler reads it. After each change, ShowGroups or ShowMembers rebuilds the list boxes from
 * _groups, and the current selection decides what the member list and the editor show. One
 * MemberValidator is built at load from the members of every group, and the editor's Editing
 * property is set just before each validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SELVARIA.DalroVo.Groups
{
    /// <summary>
    /// Lists the groups and their members, and adds, renames and deletes groups and adds, edits and
    /// removes members, on working copies; Save stores them through the repository, Close alone
    /// stores nothing.
    /// </summary>
    public class GroupEditForm : BaseForm
    {
        /// <summary>
        /// Null until Load runs. The list boxes hold these same Group objects, so an edit to a
        /// selected item is an edit to the working list.
        /// </summary>
        private List<Group> _groups;
        private readonly ListBox _groupList = new ListBox { Name = "listBoxGroups", Left = 8, Top = 8, Width = 180, Height = 200, DisplayMember = "Name" };
        private readonly TextBox _groupName = new TextBox { Name = "textBoxGroupName", Left = 8, Top = 214, Width = 180 };
        private readonly ListBox _memberList = new ListBox { Name = "listBoxMembers", Left = 196, Top = 8, Width = 200, Height = 200, DisplayMember = "FullName" };
        private readonly MemberEditControl _memberEdit = new MemberEditControl { Name = "memberEditControl", Left = 404, Top = 8, Width = 248, Height = 200 };

        public GroupEditForm()
        {
            Text = "Groups";
            ClientSize = new System.Drawing.Size(660, 320);
            Controls.AddRange(new Control[] { _groupList, _groupName, _memberList, _memberEdit });
            AddButton("buttonAddGroup", "Add group", 8, 244, AddGroup);
            AddButton("buttonRenameGroup", "Rename", 112, 244, RenameGroup);
            AddButton("buttonDeleteGroup", "Delete group", 8, 274, DeleteGroup);
            AddButton("buttonAddMember", "Add member", 404, 214, AddMember);
            AddButton("buttonEditMember", "Update member", 508, 214, EditMember);
            AddButton("buttonRemoveMember", "Remove member", 196, 214, RemoveMember);
            AddButton("buttonSave", "Save", 452, 284, Save);
            AddButton("buttonClose", "Close", 556, 284, (s, e) => Close());
            _groupList.SelectedIndexChanged += (s, e) => ShowMembers();
            _memberList.SelectedIndexChanged += (s, e) => ShowMember();
            Load += (s, e) =>
            {
                // The clones become the working list, and Save later passes this list, not the
                // loaded one, to the repository.
                _groups = Repository.Load().Select(Group.Clone).ToList();
                // The editor uses its own Text as the caption of its refusal message box, so the
                // box carries the form's title.
                _memberEdit.Text = Text;
                _memberEdit.Validator = new MemberValidator(_groups.SelectMany(g => g.Members));
                ShowGroups();
            };
        }

        public IGroupRepository Repository { get; set; }

        private void AddButton(string name, string text, int left, int top, EventHandler click)
        {
            var button = new Button { Name = name, Text = text, Left = left, Top = top, Width = 100 };
            button.Click += click;
            Controls.Add(button);
        }

        private Group SelectedGroup
        {
            get { return _groupList.SelectedItem as Group; }
        }

        private void ShowGroups()
        {
            // The selection is read before the items are cleared, because clearing drops it. It is
            // restored only if that group is still in _groups; otherwise the first group is
            // chosen, or none when the list is empty.
            var selected = SelectedGroup;
            _groupList.Items.Clear();
            _groupList.Items.AddRange(_groups.ToArray());
            _groupList.SelectedItem = selected != null && _groups.Contains(selected) ? selected : _groups.FirstOrDefault();
            ShowMembers();
        }

        private void ShowMembers()
        {
            _memberList.Items.Clear();
            if (SelectedGroup != null)
            {
                // With no selection the name box keeps its last text, which AddGroup can reuse.
                _groupName.Text = SelectedGroup.Name;
                _memberList.Items.AddRange(SelectedGroup.Members.ToArray());
            }
        }

        private void ShowMember()
        {
            var member = _memberList.SelectedItem as IMember;
            // With no member selected, the editor keeps its previous values, so Add member can
            // start from them.
            if (member == null)
                return;
            _memberEdit.DLID = member.DLID;
            _memberEdit.FullName = member.FullName;
            _memberEdit.Comments = member.Comments;
        }

        private void AddGroup(object sender, EventArgs e)
        {
            // A blank or all-space name is ignored. A name already in use is accepted and makes a
            // second group.
            var name = _groupName.Text.Trim();
            if (name.Length == 0)
                return;
            var group = new Group { Name = name };
            _groups.Add(group);
            // The new group is added to the box directly rather than through ShowGroups. Selecting
            // it fires SelectedIndexChanged, which shows its empty member list.
            _groupList.Items.Add(group);
            _groupList.SelectedItem = group;
        }

        private void RenameGroup(object sender, EventArgs e)
        {
            var name = _groupName.Text.Trim();
            if (SelectedGroup == null || name.Length == 0)
                return;
            SelectedGroup.Name = name;
            // The rename changes the object in place. ShowGroups re-adds the items so the box
            // shows the new DisplayMember text, and the same group stays selected.
            ShowGroups();
        }

        private void DeleteGroup(object sender, EventArgs e)
        {
            if (SelectedGroup == null)
                return;
            _groups.Remove(SelectedGroup);
            // After the group is removed, ShowGroups selects the first remaining group, or none
            // when no group is left.
            _groupList.SelectedItem = null;
            ShowGroups();
        }

        private void AddMember(object sender, EventArgs e)
        {
            // With Editing null, the check has no member whose own number it may keep.
            _memberEdit.Editing = null;
            if (SelectedGroup == null || !_memberEdit.Validate())
                return;
            // A refused input returns before this line, so the group is left unchanged.
            SelectedGroup.Members.Add(new Member { DLID = _memberEdit.DLID, FullName = _memberEdit.FullName, Comments = _memberEdit.Comments });
            ShowMembers();
        }

        private void EditMember(object sender, EventArgs e)
        {
            var member = _memberList.SelectedItem as IMember;
            _memberEdit.Editing = member;
            if (member == null || !_memberEdit.Validate())
                return;
            // The group's member object changes in place. ShowMembers then rebuilds the list so
            // the new FullName shows, and that clears the member selection.
            member.DLID = _memberEdit.DLID;
            member.FullName = _memberEdit.FullName;
            member.Comments = _memberEdit.Comments;
            ShowMembers();
        }

        private void RemoveMember(object sender, EventArgs e)
        {
            var member = _memberList.SelectedItem as IMember;
            if (SelectedGroup == null || member == null)
                return;
            // Remove finds the member by the object the list box holds, which is the group's own
            // member because ShowMembers adds the group's Members directly.
            SelectedGroup.Members.Remove(member);
            ShowMembers();
        }

        private void Save(object sender, EventArgs e)
        {
            // Cast changes only the static type. Deleted groups are already out of _groups, so
            // they are not passed, and the form stays open after saving.
            Repository.Save(_groups.Cast<IGroup>());
        }
    }
}
