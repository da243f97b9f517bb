// Stand-in for the Composite UI Application Block's event broker (see WorkItem.cs): a topic is
// fired to the [EventSubscription] methods of the work items in its scope and of the items they
// hold, on the main window's thread for ThreadOption.UserInterface.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.Practices.CompositeUI.EventBroker
{
    public enum ThreadOption
    {
        Publisher,
        Background,
        UserInterface,
    }

    public enum PublicationScope
    {
        Global,
        WorkItem,
        Descendants,
    }

    /// <summary>Subscribes a method (object sender, TArgs e) to a topic.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class EventSubscriptionAttribute : Attribute
    {
        public EventSubscriptionAttribute(string topic, ThreadOption thread)
        {
            Topic = topic;
            Thread = thread;
        }

        public string Topic { get; private set; }

        public ThreadOption Thread { get; private set; }
    }

    public class EventTopicCollection
    {
        private readonly WorkItem _owner;

        internal EventTopicCollection(WorkItem owner)
        {
            _owner = owner;
        }

        public EventTopic this[string topic]
        {
            get { return new EventTopic(topic, _owner); }
        }
    }

    public class EventTopic
    {
        private readonly string _topic;
        private readonly WorkItem _owner;

        internal EventTopic(string topic, WorkItem owner)
        {
            _topic = topic;
            _owner = owner;
        }

        public void Fire(object sender, EventArgs e, WorkItem workItem, PublicationScope scope)
        {
            var workItems = scope == PublicationScope.Global ? _owner.Root.SelfAndDescendants()
                          : scope == PublicationScope.WorkItem ? new[] { workItem }
                          : workItem.SelfAndDescendants();
            // Subscribers are found by scanning each work item and its Items on every Fire. The
            // real event broker instead registers them when objects are added to a work item.
            foreach (var target in workItems.ToArray())
                foreach (var subscriber in new object[] { target }.Concat(target.Items.All).ToArray())
                    foreach (var method in subscriber.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                        foreach (EventSubscriptionAttribute subscription in method.GetCustomAttributes(typeof(EventSubscriptionAttribute), true))
                            if (subscription.Topic == _topic)
                                Invoke(target, subscriber, method, subscription.Thread, sender, e);
        }

        private static void Invoke(WorkItem target, object subscriber, MethodInfo method, ThreadOption thread, object sender, EventArgs e)
        {
            Action call = () =>
            {
                try
                {
                    method.Invoke(subscriber, new[] { sender, e });
                }
                catch (TargetInvocationException ex)
                {
                    throw ex.InnerException;
                }
            };
            var form = target.Services.Get<Form>();
            if (thread == ThreadOption.Background)
                ThreadPool.QueueUserWorkItem(state => call());
            else if (thread == ThreadOption.UserInterface && form != null && form.InvokeRequired)
                form.Invoke(call);
            else
                call();
        }
    }
}
