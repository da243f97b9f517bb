/*
 * Defines a log record type and a process-wide log that sends error records to listeners.
 * Listeners are added and removed under a lock on the list. Error copies the list under that lock,
 * builds one record, then calls each listener outside the lock. A listener that adds or removes
 * listeners while being written to therefore does not change the current pass.
 */
using System;
using System.Collections.Generic;

namespace SELVARIA.Shared
{
    /// <summary>
    /// One logged message, with the exception that came with it, if any.
    /// </summary>
    public class LogRecord
    {
        public LogRecord(string message, Exception exception)
        {
            // Time is the local clock at creation, not the moment a listener writes the record.
            Time = DateTime.Now;
            Message = message;
            Exception = exception;
        }

        public DateTime Time { get; private set; }
        public string Message { get; private set; }
        public Exception Exception { get; private set; }

        public override string ToString()
        {
            // The T format gives only the long time, so the date is left out; an exception adds
            // only its message, not its type or stack trace.
            return Exception == null
                ? String.Format("{0:T} {1}", Time, Message)
                : String.Format("{0:T} {1} {2}", Time, Message, Exception.Message);
        }
    }

    /// <summary>
    /// The application's log: every record goes to each registered listener.
    /// </summary>
    public sealed class Log
    {
        private static readonly Log _instance = new Log();
        private readonly List<ILogListener> _listeners = new List<ILogListener>();

        public static Log Instance
        {
            get { return _instance; }
        }

        public void AddListener(ILogListener listener)
        {
            lock (_listeners) _listeners.Add(listener);
        }

        public void RemoveListener(ILogListener listener)
        {
            lock (_listeners) _listeners.Remove(listener);
        }

        public void Error(string message)
        {
            Error(message, null);
        }

        public void Error(string message, Exception exception)
        {
            ILogListener[] listeners;
            lock (_listeners) listeners = _listeners.ToArray();
            var record = new LogRecord(message, exception);
            foreach (var listener in listeners)
                listener.Write(record);
        }
    }
}
