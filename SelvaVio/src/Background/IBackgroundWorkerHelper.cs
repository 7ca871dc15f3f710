namespace SelvaVio.Background
{
    /// <summary>
    /// Interface for background worker helper methods.
    /// </summary>
    public interface IBackgroundWorkerHelper
    {
        /// <summary>
        /// Method that will be called from the DoWork event of the background worker.
        /// </summary>
        /// <remarks>
        /// This method is executed in the background thread, so it will not block the UI.
        /// </remarks>
        void BackgroundWorker_MainWork_BackgroundThread();
    }
}
