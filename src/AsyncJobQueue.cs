namespace XPComponent.DDSDK1Manager.SDKDDProcessingSubs
{
	using System;
	using System.Collections;
	using CodeWrights.Tracer;
	using CodeWrights.JobManager;

	#region class AsyncJobQueue

	/// <summary>
	/// AsyncJobQueue.
	/// 
	/// Class is responsible for inboking object method using clsInvokeManager class
	/// functionality.
	/// </summary>
	sealed internal class AsyncJobQueue
	{
		#region internal members

		/// <summary>
		/// All job bookkeeping, including the prio2 queue and the active job, is guarded by the
		/// SyncRoot of the normal queue, so both queues share one lock.
		/// </summary>
		readonly private CWTracer _Tracer;
		readonly private System.Collections.Queue _asyncJobQueue;

		// for performance, this queue is initially not created and not instance members are created.
		private System.Collections.Queue _asyncJobQueuePrio2;
		readonly private clsJobManager _JobManager;
		private int _numEnqueues;
		private int _numSignals;
		/// <summary>
		/// Null means no job is running, and the next Enqueue then starts its job at once instead
		/// of queuing it.
		/// </summary>
		private clsAsyncJob _activeJob;

		/// <summary>
		/// count the number of EE3 modifications occured during a queued async job
		/// </summary>
		int _MethodChangeCounterAtJobStart;
		/// <summary>
		/// The counter snapshot taken at job start is compared with this object's NumModifications
		/// to decide whether Dequeue must wait for a late re-entry.
		/// </summary>
		readonly DDObjectState _MethodStatus;

		#endregion

		#region Constructor

		/// <summary>
		/// internal contructor.
		/// </summary>
		/// <param name="jobManager">clsJobManager instance used for job processing</param>
		/// <param name="tracer">CWTracer instance for text tracing</param>
		/// <param name="methodStatus">Record the numbers of state changes</param>
		internal AsyncJobQueue(clsJobManager jobManager, CWTracer tracer, DDObjectState methodStatus)
		{
			_Tracer = tracer;
			_asyncJobQueue = new System.Collections.Queue();

			_JobManager = jobManager;
			_numEnqueues = 0;
			_numSignals = 0;
			_activeJob = null;
			_MethodChangeCounterAtJobStart = 0;
			_MethodStatus = methodStatus;
		}

		#endregion

		/// <summary>
		/// enqueues an async job with priority normal.
		/// </summary>
		/// <param name="job"></param>
		internal void Enqueue(clsAsyncJob job)
		{
			// Enqueue() is called in processing threads, trace() can be
			// called also when Enquue() returns. The trace string however lives vonly
			// during the call, so we have to build the output before ...

			lock (_asyncJobQueue.SyncRoot)
			{
				_Tracer.Trace(eDDModuleTrace.HASHTABLE,eDDLogLevels.Debug,"Enqueue: " + job);

				_numEnqueues++;
				// A job starts immediately only when nothing is active and nothing is waiting.
				// Otherwise it could overtake queued jobs and break the FIFO order.
				if (_activeJob == null && _asyncJobQueue.Count == 0)
				{
					// The job is set active before QueueJob, so a concurrent Enqueue sees a
					// running job and queues behind it, even if this job completes quickly.
					_activeJob = job; // set active _now_ in any case before QueueJob ...
					_MethodChangeCounterAtJobStart = _MethodStatus.NumModifications;
					((clsInvokeManager)_JobManager).QueueJob(_activeJob);
				}
				else
				{
					_asyncJobQueue.Enqueue(job);
				}
			}
		}

		internal void EnqueuePrio2(clsAsyncJob job)
		{
			// Enqueue() is called in processing threads, trace() can be
			// called also when Enquue() returns. The trace string however lives vonly
			// during the call, so we have to build the output before ...

			lock (_asyncJobQueue.SyncRoot)
			{
				_Tracer.Trace(eDDModuleTrace.HASHTABLE,eDDLogLevels.Debug,"Enqueue-Prio2: " + job);

				if (_asyncJobQueuePrio2 == null)
				{
					_asyncJobQueuePrio2 = new System.Collections.Queue();
				}

				// A prio2 job starts directly only when both queues are empty and nothing is
				// active. The nested Enqueue takes the same lock again, which Monitor allows
				// because it is re-entrant.
				if (_activeJob == null && _asyncJobQueue.Count == 0 && _asyncJobQueuePrio2.Count == 0)
				{
					Enqueue(job);
				}
				else
				{
					_asyncJobQueuePrio2.Enqueue(job);
				}
			}
		}

		/// <summary>
		/// trigger execution of next job
		/// </summary>
		internal SDKTYPELIBLib.ISDKAsyncStatus Signal(SDKTYPELIBLib.ISDKAsyncStatus asyncStatus)
		{
			_numSignals++;
			// The returned wrapper calls NextJob once, when the status first becomes final, so
			// each job's completion starts the next job.
			AsyncStatusWrapper wrapper = new AsyncStatusWrapper(asyncStatus, new AsyncStatusWrapper.JobSignal(NextJob));
			return wrapper;
		}

		/// <summary>
		/// count the number of enqueued jobs (including prio2 jobs) and the active job
		/// </summary>
		internal int Count
		{
			get
			{
				int count = _asyncJobQueue.Count;
				if (_asyncJobQueuePrio2 != null)
				{
					count += _asyncJobQueuePrio2.Count;
				}

				if (_activeJob != null)
				{
					count++;
				}
				return count;
			}
		}

		/// <summary>
		/// text list of the active job and all queued jobs (including prio2 jobs)
		/// </summary>
		internal ArrayList GetJobListSummary()
		{
			ArrayList returnValue = new ArrayList();
			lock (_asyncJobQueue.SyncRoot)
			{
				if (_activeJob != null)
				{
					returnValue.Add("active job: " + _activeJob);
				}
				foreach (clsAsyncJob job in _asyncJobQueue.ToArray())
				{
					returnValue.Add("queued    : " + job);
				}

				if (_asyncJobQueuePrio2 != null)
				{
					foreach (clsAsyncJob job in _asyncJobQueuePrio2.ToArray())
					{
						returnValue.Add("queued low: " + job);
					}
				}
			}
			return returnValue;
		}

		private void NextJob()
		{
			// Normal-priority jobs are always drained before any prio2 job is taken.
			// The active job is replaced under the lock, so a concurrent Enqueue either queues
			// its job before Dequeue looks or sees the new active job.
			lock (_asyncJobQueue.SyncRoot)
			{
				_activeJob = Dequeue();
				if (_activeJob == null)
				{
					if (_asyncJobQueuePrio2!=null && _asyncJobQueuePrio2.Count > 0)
					{
						_activeJob = (clsAsyncJob)_asyncJobQueuePrio2.Dequeue();
					}
				}

				if (_activeJob != null)
				{
					// The modification count is captured per job, so that after the job
					// WaitForLateComingReenter waits only if this job caused modifications.
					_MethodChangeCounterAtJobStart = _MethodStatus.NumModifications;
					((clsInvokeManager)_JobManager).QueueJob(_activeJob);
				}
			}
		}

		/// <summary>
		/// get and remove next job from queue.
		/// remove here the enter which follows this exit if both enter and exit jobs
		/// are queued.
		/// </summary>
		/// <returns></returns>
		private clsAsyncJob Dequeue()
		{
			clsAsyncJob returnValue = null;
			// The wait releases the lock while it waits, so it does not block Enqueue. A late
			// re-entry can then still be queued while the wait runs.
			WaitForLateComingReenter();
			lock (_asyncJobQueue.SyncRoot)
			{

				// if queue has entries then ...
				if (_asyncJobQueue.Count > 0)
				{
					returnValue = (clsAsyncJob)_asyncJobQueue.Dequeue();

					//if the current jobs contain a exit job and the next job is the corresponding
					//enter for the same object then discard exit/enter pair.
					if (_asyncJobQueue.Count > 0)
					{
						SDKJobProcessExitMenuObject exitJob = returnValue as SDKJobProcessExitMenuObject;
						SDKJobProcessEnterMenuObject enterJob = _asyncJobQueue.Peek() as SDKJobProcessEnterMenuObject;
						// The pair is dropped only if the exit is followed directly by an enter
						// with the same menu ID, parameter ID and parameter access mode.
						if (exitJob != null && enterJob != null && exitJob.MenuObjectID.ID == enterJob.MenuObjectID.ID &&
							exitJob.ParamObjectID.ID == enterJob.ParamObjectID.ID && exitJob.ParamObjectID.AccessMode == enterJob.ParamObjectID.AccessMode)
						{
							_Tracer.Trace(eDDModuleTrace.HASHTABLE,eDDLogLevels.Debug,"discard exit-enter sequence of same object: " + exitJob);
							// set to stop immediately, because this jiob will be discarded immediately
							// and the parameter menus knows not only Success ...
							if (((AsyncStatusWrapper)exitJob.AsyncStatus).WrappedStatus != null)
							{
								((AsyncStatusWrapper)exitJob.AsyncStatus).WrappedStatus.Status = SDKTYPELIBLib.enumSDKAsyncStatus.AsyncStatus_Stopped;
							}
							// set to stopped as well, because it is discarded immediately
							if (((AsyncStatusWrapper)enterJob.AsyncStatus).WrappedStatus != null)
							{
								((AsyncStatusWrapper)enterJob.AsyncStatus).WrappedStatus.Status = SDKTYPELIBLib.enumSDKAsyncStatus.AsyncStatus_Stopped;
							}
							// This removes the peeked enter job. The recursive call then applies
							// the same pairing rule to the following jobs and waits again if
							// needed.
							_asyncJobQueue.Dequeue();
							// If both jobs of the pair were the last ones, the recursive call
							// returns null, and NextJob then falls back to the prio2 queue.
							returnValue = Dequeue();
						}
					}
				}

			}
			return returnValue;
		}

		/// <summary>
		/// Due to a complex threading behaviour we have to wait a short time
		/// just after an EE3 modification for a late coming EnEl3RegEvent 
		/// before starting the next queued OLE or DCOM call. We have to wait for it,
		/// otherwise a new EE3 modification could interfer a late coming reentry, because
		/// the reentry would comse with old menuobject data.
		/// The principle is like: wait at most xx milliseconds for a new job, if nothing comes wait 
		/// another xx milliseconds
		/// </summary>
		private void WaitForLateComingReenter()
		{
			// Example: with the snapshot at 3 and NumModifications at 4, it waits in 10 ms steps
			// and releases the lock during each step.
			// It stops once at least 2 jobs are queued, or after 50 steps, which is about 500 ms.
			// Without any modification it does not wait at all.
			bool waitForNextJob = _MethodChangeCounterAtJobStart < _MethodStatus.NumModifications;
			for (int numWaits = 0; waitForNextJob && _asyncJobQueue.Count < 2 && numWaits < 50; numWaits++)
			{
				System.Threading.Monitor.Wait(_asyncJobQueue.SyncRoot, 10);
			}
		}
	}

	#endregion
}
