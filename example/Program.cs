/*
 * Runs queued enter and exit jobs of menu objects on the stub job manager. Main builds a state
 * table, queues five jobs whose statuses are wrapped by the queue's Signal, prints the queue,
 * releases the jobs and polls until the queue is empty. Every job ends in Process, which waits for
 * Main's release, sets Entered on the table's state for the job's IDs and finishes the status, so
 * the queue starts the next job.
 */
namespace XPComponent.DDSDK1Manager.SDKDDProcessingSubs.Example
{
	using System;
	using System.Threading;
	using CodeWrights.JobManager;
	using CodeWrights.Tracer;
	using SDKTYPELIBLib;

	/// <summary>
	/// Runs the library's jobs through the real classes. The host's side is taken by the
	/// stand-ins in stubs/ and by the processing methods below.
	/// </summary>
	internal class Program
	{
		/// <summary>
		/// Shared with Process: its lookup by the job's IDs gives the same state that Main prints
		/// for element 7.
		/// </summary>
		readonly static DDObjectStateHashtable _states = new DDObjectStateHashtable();
		/// <summary>
		/// the jobs wait for it, so that all of them are queued before the first one ends
		/// </summary>
		readonly static ManualResetEvent _allEnqueued = new ManualResetEvent(false);

		static void Main()
		{
			clsInvokeManager jobManager = new clsInvokeManager();
			CWTracer tracer = new CWTracer();
			_states.Initialize(jobManager, tracer);
			_states.Initialize2(new DDObjectState(jobManager, tracer, null, "method status"));

			ISDKDDObjectID menu = new SDKDDObjectID(5, 1);
			ISDKDDObjectID element = new SDKDDObjectID(7, 0);
			DDObjectState state = _states[menu, element];
			Console.WriteLine("state of menu 5, element 7: " + state);

			AsyncJobQueue queue = state.AsyncJobQueue;
			SDKAsyncStatus[] statuses = new SDKAsyncStatus[5];
			for (int i = 0; i < statuses.Length; i++)
			{
				statuses[i] = new SDKAsyncStatus();
			}
			queue.Enqueue(new SDKJobProcessEnterMenuObject(menu, element, queue.Signal(statuses[0]), Enter));
			queue.Enqueue(new SDKJobProcessExitMenuObject(menu, element, queue.Signal(statuses[1]), Exit));
			queue.Enqueue(new SDKJobProcessEnterMenuObject(menu, element, queue.Signal(statuses[2]), Enter));
			queue.Enqueue(new SDKJobProcessExitMenuObject(menu, element, queue.Signal(statuses[3]), Exit));
			// A prio2 job runs only after every normal job, so element 8 is entered last.
			queue.EnqueuePrio2(new SDKJobProcessEnterMenuObject(menu, new SDKDDObjectID(8, 0), queue.Signal(statuses[4]), Enter));

			Console.WriteLine("jobs: " + queue.Count);
			foreach (string line in queue.GetJobListSummary())
			{
				Console.WriteLine("  " + line);
			}
			_allEnqueued.Set();
			// Count includes the active job, so the loop ends once the last job has set a final
			// status.
			while (queue.Count > 0)
			{
				Thread.Sleep(10);
			}

			// By the rule that AsyncJobQueueTests checks, an exit directly followed by an enter of
			// element 7 is dropped, with both statuses set to AsyncStatus_Stopped. Since the last
			// exit still runs, Entered ends false.
			string[] names = { "enter", "exit", "enter", "exit", "enter of element 8 (prio2)" };
			for (int i = 0; i < statuses.Length; i++)
			{
				Console.WriteLine("status of " + names[i] + ": " + statuses[i].Status);
			}
			Console.WriteLine("state of menu 5, element 7: " + state);

			// The first final status is held and forwarded in place of the next one.
			SDKAsyncStatus callerStatus = new SDKAsyncStatus();
			ISDKAsyncStatus errorForward = new AsyncStatusErrorForward(callerStatus);
			errorForward.Result = "write failed";
			errorForward.Status = enumSDKAsyncStatus.AsyncStatus_Failed;
			errorForward.Status = enumSDKAsyncStatus.AsyncStatus_Finished;
			Console.WriteLine("error forward: caller's status " + callerStatus.Status + ", result " + callerStatus.Result);
		}

		static void Enter(ISDKDDObjectID menuObjectID, ISDKDDObjectID paramObjectID, ISDKAsyncStatus asyncStatus)
		{
			Process(true, menuObjectID, paramObjectID, asyncStatus);
		}

		static void Exit(ISDKDDObjectID menuObjectID, ISDKDDObjectID paramObjectID, ISDKAsyncStatus asyncStatus)
		{
			Process(false, menuObjectID, paramObjectID, asyncStatus);
		}

		static void Process(bool enter, ISDKDDObjectID menuObjectID, ISDKDDObjectID paramObjectID, ISDKAsyncStatus asyncStatus)
		{
			// The event stays set after Main's Set, so later jobs pass straight through.
			_allEnqueued.WaitOne();
			Console.WriteLine("running " + (enter ? "enter" : "exit") + " of menu " + menuObjectID.ID + ", element " + paramObjectID.ID);
			_states[menuObjectID, paramObjectID].Entered = enter;
			asyncStatus.Status = enumSDKAsyncStatus.AsyncStatus_Finished;
		}
	}
}
