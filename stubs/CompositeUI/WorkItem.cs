// Stand-in for the Composite UI Application Block, which no package registry serves: only the
// members that the application base and the product call, written from those callers. A work item
// is a node in a tree holding services, child work items and items; objects are built with their
// [Dependency] constructor parameters and [ServiceDependency] properties taken from the services.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.ObjectBuilder;

namespace Microsoft.Practices.CompositeUI
{
    /// <summary>Marks a property to be filled from the work item's services.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ServiceDependencyAttribute : Attribute
    {
        /// <summary>A required service that is missing is an error; others are left null.</summary>
        public bool Required { get; set; }
    }

    /// <summary>The base of the classes that work for a work item.</summary>
    public abstract class Controller
    {
    }

    public class WorkItem
    {
        public WorkItem()
        {
            Services = new ServiceCollection(this);
            WorkItems = new WorkItemCollection(this);
            Items = new ItemCollection(this);
            EventTopics = new EventTopicCollection(this);
        }

        public WorkItem Parent { get; private set; }

        public ServiceCollection Services { get; private set; }

        public WorkItemCollection WorkItems { get; private set; }

        public ItemCollection Items { get; private set; }

        public EventTopicCollection EventTopics { get; private set; }

        /// <summary>Raised once the work item and its children have been terminated.</summary>
        public event EventHandler Terminated;

        public void Terminate()
        {
            foreach (var child in WorkItems.All.ToArray())
                child.Terminate();
            var handler = Terminated;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        internal IEnumerable<WorkItem> SelfAndDescendants()
        {
            return new[] { this }.Concat(WorkItems.All.SelectMany(w => w.SelfAndDescendants()));
        }

        internal WorkItem Root
        {
            get { return Parent == null ? this : Parent.Root; }
        }

        /// <summary>Creates an object through its [InjectionConstructor], or its parameterless one.</summary>
        internal object Build(Type type)
        {
            var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            var constructor = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectionConstructorAttribute), false))
                              ?? constructors.First(c => c.GetParameters().Length == 0);
            var arguments = constructor.GetParameters()
                .Select(p => Services.Get(p.ParameterType, p.IsDefined(typeof(DependencyAttribute), false)))
                .ToArray();
            return constructor.Invoke(arguments);
        }

        /// <summary>Fills the [ServiceDependency] properties of an object from the services.</summary>
        internal void BuildUp(object item)
        {
            foreach (var property in item.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                var attribute = (ServiceDependencyAttribute)Attribute.GetCustomAttribute(property, typeof(ServiceDependencyAttribute));
                if (attribute != null)
                    property.SetValue(item, Services.Get(property.PropertyType, attribute.Required), null);
            }
        }

        internal void Attach(WorkItem child)
        {
            child.Parent = this;
        }
    }

    public class ServiceCollection
    {
        private readonly WorkItem _owner;
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        internal ServiceCollection(WorkItem owner)
        {
            _owner = owner;
        }

        public void Add<TService>(TService service)
        {
            _services[typeof(TService)] = service;
        }

        /// <summary>The service of that type here or in a parent work item; null when there is none.</summary>
        public TService Get<TService>()
        {
            return (TService)Get(typeof(TService), false);
        }

        internal object Get(Type type, bool required)
        {
            object service;
            for (var workItem = _owner; workItem != null; workItem = workItem.Parent)
                if (workItem.Services._services.TryGetValue(type, out service))
                    return service;
            // The work item itself is a service of what it builds.
            if (type.IsInstanceOfType(_owner))
                return _owner;
            if (required)
                throw new InvalidOperationException("The service " + type.FullName + " is missing.");
            return null;
        }
    }

    public class WorkItemCollection
    {
        private readonly WorkItem _owner;
        private readonly Dictionary<string, WorkItem> _workItems = new Dictionary<string, WorkItem>();

        internal WorkItemCollection(WorkItem owner)
        {
            _owner = owner;
        }

        internal IEnumerable<WorkItem> All
        {
            get { return _workItems.Values; }
        }

        /// <summary>Builds a child work item under the id, its dependencies taken from this one's services.</summary>
        public TWorkItem AddNew<TWorkItem>(string id) where TWorkItem : WorkItem
        {
            var child = (TWorkItem)_owner.Build(typeof(TWorkItem));
            _owner.Attach(child);
            _owner.BuildUp(child);
            _workItems.Add(id, child);
            return child;
        }

        public TWorkItem Get<TWorkItem>(string id) where TWorkItem : WorkItem
        {
            WorkItem workItem;
            return _workItems.TryGetValue(id, out workItem) ? workItem as TWorkItem : null;
        }
    }

    public class ItemCollection
    {
        private readonly WorkItem _owner;
        private readonly List<object> _items = new List<object>();

        internal ItemCollection(WorkItem owner)
        {
            _owner = owner;
        }

        internal IEnumerable<object> All
        {
            get { return _items; }
        }

        public void Add(object item)
        {
            _owner.BuildUp(item);
            _items.Add(item);
        }

        public TItem AddNew<TItem>()
        {
            var item = (TItem)_owner.Build(typeof(TItem));
            Add(item);
            return item;
        }

        public bool Remove(object item)
        {
            return _items.Remove(item);
        }
    }
}

namespace Microsoft.Practices.ObjectBuilder
{
    /// <summary>The constructor that builds the object.</summary>
    [AttributeUsage(AttributeTargets.Constructor)]
    public sealed class InjectionConstructorAttribute : Attribute
    {
    }

    /// <summary>A constructor parameter taken from the services; it must be found.</summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class DependencyAttribute : Attribute
    {
    }
}

namespace Microsoft.Practices.CompositeUI.Utility
{
    public class DataEventArgs<TData> : EventArgs
    {
        public DataEventArgs(TData data)
        {
            Data = data;
        }

        public TData Data { get; private set; }
    }
}
