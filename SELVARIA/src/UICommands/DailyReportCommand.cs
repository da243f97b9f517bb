/*
 * Menu command that, when executed, publishes the DailyReport event topic on its work item,
 * reaching subscribers in that work item and its descendants.
 */
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;


namespace SELVARIA.UICommands
{
    public class DailyReportCommand : UICommand
    {
        private WorkItem _wi;

        public DailyReportCommand(WorkItem wi)
        {
            _text = SELVARIA.UICommands_Resources.DailyReport;
            _wi = wi;
        }

        public override void Execute(object argument)
        {
            _wi.EventTopics["event://DailyReport"].Fire(this, System.EventArgs.Empty, _wi, PublicationScope.Descendants);
        }
    }
}
