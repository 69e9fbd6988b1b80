// Stand-in for the job manager that the library imports (it can't be had here): clsInvokeManager
// runs each queued job on a worker thread of the thread pool.
namespace CodeWrights.JobManager
{
	using System.Threading;

	/// <summary>
	/// base of every job that a job manager runs
	/// </summary>
	public abstract class clsAsyncJob
	{
		public abstract void Execute();
	}

	public abstract class clsJobManager
	{
	}

	public class clsInvokeManager : clsJobManager
	{
		/// <summary>
		/// runs the job on a worker thread and returns at once
		/// </summary>
		public void QueueJob(clsAsyncJob job)
		{
			ThreadPool.QueueUserWorkItem(delegate { job.Execute(); });
		}
	}
}
