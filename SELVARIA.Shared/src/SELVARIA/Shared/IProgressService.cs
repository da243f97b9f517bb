/*
 * Receiver for progress updates of a running operation.
 */
namespace SELVARIA.Shared
{
    public interface IProgressService
    {
        void SetProgress(OperationProgressInfo info);
    }
}
