/*
 * Ctrl+G command that opens the group editor of the GroupWorkItem registered under that id.
 */
using Microsoft.Practices.CompositeUI;

using SELVARIA.DalroVo.Groups;
using SELVARIA.UICommands;
using System.Windows.Forms;


namespace SELVARIA.DalroVo.UICommands
{
	#region UI Commands

	class GroupsCommand : UICommand
	{
		private readonly WorkItem _wi;


		public GroupsCommand(WorkItem wi)
		{
			_shortcut = Keys.G | Keys.Control;
			_text = "Manage Groups";
			_wi = wi;
		}

		public override void Execute(object argument)
		{
			// If no such work item is registered, the command does nothing.
			var groupWorkItem = _wi.WorkItems.Get<GroupWorkItem>("GroupWorkItem");
			if (groupWorkItem != null)
			{
				groupWorkItem.ShowEditor();
			}
		}
	}
	#endregion
}
