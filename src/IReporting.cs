namespace NexFileCsharp
{
    /// <summary>
    /// Receives a converter's reports: 0..100 as percent done, 250 as an error with its message.
    /// </summary>
    public interface IReporting
    {
        void ReportProgress(long percentDone, string text);
    }
}
