/*
 * Generic event argument classes carrying one or two typed values. The values can be set through
 * the constructors or the properties; the parameterless constructors leave them at their defaults.
 */
using System;

namespace Shared
{
    public class MessageEventArgs<T1> : EventArgs
    {
        public T1 First { get; set; }

        public MessageEventArgs() {}

        public MessageEventArgs(T1 first)
        {
            First = first;
        }
    }

    public class MessageEventArgs<T1, T2> : EventArgs
    {
        public T1 First { get; set; }
        public T2 Second { get; set; }

        public MessageEventArgs() { }

        public MessageEventArgs(T1 first)
        {
            First = first;
        }

        public MessageEventArgs(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }
    }
}
