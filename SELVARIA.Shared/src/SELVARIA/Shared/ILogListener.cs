/*
 * Sink that accepts log records one at a time through Write.
 */
namespace SELVARIA.Shared
{
    public interface ILogListener
    {
        void Write(LogRecord logRecord);
    }

}
