/*
 * Drives the group features through the running work item. Each UI test starts a Program on its
 * own temporary data folder, seeds groups through the IGroupRepository service and simulates a
 * stripe scan. It then opens dialogs with Dialog.Answer and checks both what they show and what
 * reaches groups.xml. A nested Answer inside an answer handles the message box that a button in an
 * open dialog raises. The last test checks the mapping from log rows to group names without any
 * form.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SELVARIA.DalroVo.Data;
using SELVARIA.DalroVo.Groups;
using SELVARIA.Tests.Application;
using SELVARIA.Tests.Parser;
using Xunit;
using Program = SELVARIA.Tests.Application.Program;

namespace SELVARIA.Tests.Groups
{
    public class GroupTests
    {
        /// <summary>
        /// Find also searches nested child controls, and Single throws when the name is missing or
        /// repeated, so a renamed control fails the test at the lookup.
        /// </summary>
        static TextBox Box(Form form, string name)
        {
            return (TextBox)form.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Groups are saved before the scan so that the tag dialog opened afterwards can list them.
        /// CardText.Stripe yields licence AB123456 and the name SAMPLE JANE Q that the tag
        /// assertions expect. With no names given, an empty sequence is saved.
        /// </summary>
        static void Scanned(Program program, params string[] groups)
        {
            program.Services.Get<IGroupRepository>().Save(groups.Select(g => (IGroup)new Group { Name = g }));
            program.Scan(CardText.Stripe);
        }

        [Fact]
        public void Tag_AddsTheVisitorToTheSelectedGroup_AndRefusesWhatIsInvalid()
        {
            // First session: one add is stored, then a repeat of the same visitor and a blank name
            // are both refused.
            using (var program = Program.Start())
            {
                Scanned(program, "VIP", "Staff");
                var tag = program.Find<Button>("buttonTag");
                // The answer runs while the tag dialog is open. Its inner Answer takes the
                // confirmation box raised by Add, and clicking Close lets PerformClick return.
                Dialog.Answer(tag.PerformClick, form =>
                {
                    Assert.IsType<TagMemberForm>(form);
                    Assert.Equal("AB123456", Box(form, "textBoxDLID").Text);
                    Assert.Equal("SAMPLE JANE Q", Box(form, "textBoxFullName").Text);
                    Dialog.Answer(() => Dialog.Click(form, "Add"), box => Assert.Contains("successfully added", Dialog.Texts(box)));
                    Dialog.Click(form, "Close");
                });
                // A fresh GroupRepository on the same file checks what was written to disk, not
                // what the running service holds in memory.
                var file = Path.Combine(program.AppPath, "groups.xml");
                var member = new GroupRepository(file).Load().First(g => g.Name == "VIP").Members.Single();
                Assert.Equal("AB123456", member.DLID);
                Assert.Equal("SAMPLE JANE Q", member.FullName);

                // The two message texts are kept here and asserted after the tag dialog has
                // closed.
                string refusal = null, emptyName = null;
                Dialog.Answer(tag.PerformClick, form =>
                {
                    // The form still holds AB123456, already in VIP, so this Add is refused. The
                    // second Add uses a new number with an empty name and is refused for the name.
                    Dialog.Answer(() => Dialog.Click(form, "Add"), box => refusal = Dialog.Texts(box));
                    Box(form, "textBoxDLID").Text = "X1";
                    Box(form, "textBoxFullName").Text = "";
                    Dialog.Answer(() => Dialog.Click(form, "Add"), box => emptyName = Dialog.Texts(box));
                });
                Assert.Contains("already in a group", refusal);
                Assert.Contains("needs a name", emptyName);
                // Exactly one member overall means neither refused add reached the file.
                Assert.Single(new GroupRepository(file).Load().SelectMany(g => g.Members));
            }
            // Second session with no groups saved: Add with nothing to select is refused, and the
            // repository stays empty.
            using (var program = Program.Start())
            {
                Scanned(program);
                Dialog.Answer(program.Find<Button>("buttonTag").PerformClick, form =>
                    Dialog.Answer(() => Dialog.Click(form, "Add"), box => Assert.Contains("Please select group", Dialog.Texts(box))));
                Assert.Empty(program.Services.Get<IGroupRepository>().Load());
            }
        }

        [Fact]
        public void ManageGroups_FromTheTagDialogAndFromTheMenu_OpensTheEditor()
        {
            using (var program = Program.Start())
            {
                Scanned(program, "VIP");
                // Answers are used in the order their dialogs open. The tag form's answer clicks
                // Manage Groups, and the editor that opens is handed to the second answer. Answer
                // closes both, since neither answer does.
                Dialog.Answer(program.Find<Button>("buttonTag").PerformClick,
                    tagForm => Dialog.Click(tagForm, "Manage Groups"),
                    editor => Assert.IsType<GroupEditForm>(editor));
                Dialog.Answer(program.Menu("Manage Groups").PerformClick, editor => Assert.IsType<GroupEditForm>(editor));
                // The menu item must also carry Ctrl+G as its shortcut.
                Assert.Equal(Keys.Control | Keys.G, program.Menu("Manage Groups").ShortcutKeys);
            }
        }

        [Fact]
        public void Editor_StoresItsChangesOnSaveOnly()
        {
            using (var program = Program.Start())
            {
                var repository = program.Services.Get<IGroupRepository>();
                // Seeds a single group "Old" before the editor opens.
                repository.Save(new IGroup[] { new Group { Name = "Old" } });
                var manage = program.Menu("Manage Groups");
                // The asserted result needs the added group to be the one renamed to Friends and
                // given N1 and N2. Removing index 0 drops N1, and deleting index 0 must remove
                // Old, leaving Friends with N2.
                Dialog.Answer(manage.PerformClick, editor =>
                {
                    Box(editor, "textBoxGroupName").Text = "Gone";
                    Dialog.Click(editor, "Add group");
                    Box(editor, "textBoxGroupName").Text = "Friends";
                    Dialog.Click(editor, "Rename");
                    Box(editor, "textBoxDLID").Text = "N1";
                    Box(editor, "textBoxFullName").Text = "ONE MEMBER";
                    Dialog.Click(editor, "Add member");
                    Box(editor, "textBoxDLID").Text = "N2";
                    Box(editor, "textBoxFullName").Text = "TWO MEMBER";
                    Dialog.Click(editor, "Add member");
                    var members = (ListBox)editor.Controls.Find("listBoxMembers", true).Single();
                    members.SelectedIndex = 0;
                    Dialog.Click(editor, "Remove member");
                    var groups = (ListBox)editor.Controls.Find("listBoxGroups", true).Single();
                    groups.SelectedIndex = 0;
                    Dialog.Click(editor, "Delete group");
                    Dialog.Click(editor, "Save");
                });
                var saved = repository.Load().Single();
                Assert.Equal("Friends", saved.Name);
                Assert.Equal("N2", saved.Members.Single().DLID);

                // Second session: a group added and then closed without Save must leave the stored
                // list as just Friends.
                Dialog.Answer(manage.PerformClick, editor =>
                {
                    Box(editor, "textBoxGroupName").Text = "Unsaved";
                    Dialog.Click(editor, "Add group");
                    Dialog.Click(editor, "Close");
                });
                Assert.Equal(new[] { "Friends" }, repository.Load().Select(g => g.Name));
            }
        }

        /// <summary>
        /// N1 sits in both A and B and takes A, the first. N2 is only in B. N3 is in no group, so
        /// its category is null. FullName is carried over, and a null group list gives null.
        /// </summary>
        [Fact]
        public void LogRows_TakeTheFirstGroupHoldingTheirNumber()
        {
            var groups = new IGroup[] { new Group { Name = "A" }, new Group { Name = "B" } };
            groups[0].Members.Add(new Member { DLID = "N1" });
            groups[1].Members.Add(new Member { DLID = "N1" });
            groups[1].Members.Add(new Member { DLID = "N2" });
            var rows = new[] { new LogRow { Number = "N1", FullName = "X" }, new LogRow { Number = "N2" }, new LogRow { Number = "N3" } };
            Assert.Equal(new[] { "A", "B", null }, rows.ToExtraRows(groups).Select(r => r.Category));
            Assert.Equal("X", rows.ToExtraRows(groups).First().FullName);
            Assert.Null(LogRowExtension.FindCategory(rows[0], null));
        }
    }
}
