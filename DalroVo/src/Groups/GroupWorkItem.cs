/*
 * Handles a member-tagging event by showing a modal tag dialog for that member, then opens the
 * group editor if the user chose to manage groups there. Both dialogs get the same injected group
 * repository and use the registered Form service as their owner.
 */
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.Utility;
using Microsoft.Practices.ObjectBuilder;

using SELVARIA.DalroVo.Data;
using System.Windows.Forms;

namespace SELVARIA.DalroVo.Groups
{
	internal class GroupWorkItem : WorkItem
	{
		private readonly IGroupRepository _repository;

		[InjectionConstructor]
		public GroupWorkItem([Dependency]IGroupRepository repository)
		{
			_repository = repository;
		}

		/// <summary>
		/// The handler is marshalled to the user-interface thread, so the modal dialog can be shown
		/// whichever thread published the event.
		/// </summary>
		[EventSubscription("event://TagMember", ThreadOption.UserInterface)]
		public void OnTagMember(object sender, DataEventArgs<IMember> e)
		{
			bool showEditor = false;
			
			using (TagMemberForm form = new TagMemberForm())
			{
				form.Member = e.Data; 
				form.Repository = _repository;
				var parent = Services.Get<Form>();
				form.ShowDialog(parent);
				// The choice is read before the using block disposes the form, so the editor opens
				// only after the tag dialog has closed.
				showEditor = form.IsManageGroupSelected;
			}

			if (showEditor)
			{
				ShowEditor();
			}
		}

		public void ShowEditor()
		{
			using (GroupEditForm form = new GroupEditForm())
			{
				form.Repository = _repository;
				var parent = Services.Get<Form>();
				form.ShowDialog(parent);
			}
		}
	}
}
