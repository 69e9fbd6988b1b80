namespace XPComponent.DDSDK1Manager.SDKDDProcessingSubs.Tests
{
	using System;
	using System.Collections.Concurrent;
	using System.Diagnostics;
	using System.Threading;
	using System.Threading.Tasks;
	using CodeWrights.JobManager;
	using CodeWrights.Tracer;
	using SDKTYPELIBLib;
	using Xunit;

	public class AsyncJobQueueTests
	{
		readonly private ISDKDDObjectID _menu = new SDKDDObjectID(1, 0);
		readonly private BlockingCollection<Tuple<int, ISDKAsyncStatus>> _started = new BlockingCollection<Tuple<int, ISDKAsyncStatus>>();
		readonly private DDObjectState _methodStatus = new DDObjectState(null, null, null, "method");
		readonly private AsyncJobQueue _queue;

		public AsyncJobQueueTests()
		{
			// enough pool threads that a job's start is not held up while test threads block
			ThreadPool.SetMinThreads(8, 8);
			DDObjectStateHashtable table = new DDObjectStateHashtable();
			table.Initialize(new clsInvokeManager(), new CWTracer());
			table.Initialize2(_methodStatus);
			_queue = table[_menu, new SDKDDObjectID(2, 0)].AsyncJobQueue;
		}

		/// <summary>
		/// the processing method of every job: it reports the start with the param ID
		/// </summary>
		private void Process(ISDKDDObjectID menuObjectID, ISDKDDObjectID paramObjectID, ISDKAsyncStatus asyncStatus)
		{
			_started.Add(Tuple.Create(paramObjectID.ID, asyncStatus));
		}

		private SDKAsyncStatus Enqueue(bool enter, int paramID, int accessMode = 0, bool prio2 = false)
		{
			SDKAsyncStatus status = new SDKAsyncStatus();
			ISDKAsyncStatus wrapper = _queue.Signal(status);
			ISDKDDObjectID param = new SDKDDObjectID(paramID, accessMode);
			SDKJobProcessMenuObject job = enter
				? (SDKJobProcessMenuObject)new SDKJobProcessEnterMenuObject(_menu, param, wrapper, Process)
				: new SDKJobProcessExitMenuObject(_menu, param, wrapper, Process);
			if (prio2)
			{
				_queue.EnqueuePrio2(job);
			}
			else
			{
				_queue.Enqueue(job);
			}
			return status;
		}

		/// <summary>
		/// waits for the next job start, checks its param ID and returns the status it was given
		/// </summary>
		private ISDKAsyncStatus Started(int paramID)
		{
			Tuple<int, ISDKAsyncStatus> start;
			Assert.True(_started.TryTake(out start, 5000), "no job started");
			Assert.Equal(paramID, start.Item1);
			return start.Item2;
		}

		private void AssertNoStart()
		{
			Tuple<int, ISDKAsyncStatus> start;
			Assert.False(_started.TryTake(out start, 300), "a job started");
		}

		private void RunInOrder(params int[] paramIDs)
		{
			foreach (int paramID in paramIDs)
			{
				Started(paramID).Status = enumSDKAsyncStatus.AsyncStatus_Finished;
			}
		}

		[Fact]
		public void JobsRunOneAtATimeInOrder()
		{
			Enqueue(true, 1);
			Enqueue(false, 2);
			SDKAsyncStatus third = Enqueue(true, 3);
			_queue.Enqueue(new SDKJobProcessEnterMenuObject(_menu, new SDKDDObjectID(4, 0), _queue.Signal(null), Process));
			Enqueue(true, 5);

			ISDKAsyncStatus first = Started(1);
			AssertNoStart();
			first.Status = enumSDKAsyncStatus.AsyncStatus_Finished;
			ISDKAsyncStatus second = Started(2);
			// a second final status of the finished job starts nothing
			first.Status = enumSDKAsyncStatus.AsyncStatus_Failed;
			AssertNoStart();
			second.Status = enumSDKAsyncStatus.AsyncStatus_Failed;
			Started(3).Status = enumSDKAsyncStatus.AsyncStatus_Finished;
			Assert.Equal(enumSDKAsyncStatus.AsyncStatus_Finished, third.Status);
			// a wrapper around no status still advances the queue
			RunInOrder(4, 5);
			Assert.Equal(0, _queue.Count);
		}

		[Fact]
		public void Prio2JobRunsAfterAllNormalJobs()
		{
			Enqueue(true, 1);
			Enqueue(true, 2, 0, true);
			Enqueue(true, 3);
			RunInOrder(1, 3, 2);
			// on an idle queue a prio2 job starts at once
			Enqueue(true, 4, 0, true);
			Started(4);
		}

		[Fact]
		public void ExitDirectlyFollowedByEnterOfSameObjectIsDropped()
		{
			Enqueue(true, 1);
			SDKAsyncStatus droppedExit = Enqueue(false, 2);
			SDKAsyncStatus droppedEnter = Enqueue(true, 2);
			// the rule applies again to the jobs after a dropped pair
			Enqueue(false, 2);
			Enqueue(true, 2);
			Enqueue(false, 3);
			Enqueue(true, 4);
			Enqueue(false, 5, 0);
			Enqueue(true, 5, 1);
			Enqueue(true, 6);
			Enqueue(false, 6);
			RunInOrder(1, 3, 4, 5, 5, 6, 6);
			Assert.Equal(enumSDKAsyncStatus.AsyncStatus_Stopped, droppedExit.Status);
			Assert.Equal(enumSDKAsyncStatus.AsyncStatus_Stopped, droppedEnter.Status);
			AssertNoStart();
		}

		/// <summary>
		/// ends the active job and returns the milliseconds until the next one started
		/// </summary>
		private long TimeNextStart(ref ISDKAsyncStatus active, int nextParamID)
		{
			Stopwatch watch = Stopwatch.StartNew();
			active.Status = enumSDKAsyncStatus.AsyncStatus_Finished;
			active = Started(nextParamID);
			return watch.ElapsedMilliseconds;
		}

		[Fact]
		public void AfterModificationNextJobWaitsForLateReentry()
		{
			Enqueue(true, 1);
			Enqueue(true, 2);
			ISDKAsyncStatus active = Started(1);
			_methodStatus.Modified = true;
			long waitAfterModification = TimeNextStart(ref active, 2);
			Assert.True(waitAfterModification >= 450, "waited " + waitAfterModification + " ms");

			// no modification during the job: no wait
			Enqueue(true, 3);
			Assert.True(TimeNextStart(ref active, 3) < waitAfterModification / 2);

			// a modification, but two jobs queued: no wait
			Enqueue(true, 4);
			Enqueue(true, 5);
			_methodStatus.Modified = true;
			Assert.True(TimeNextStart(ref active, 4) < waitAfterModification / 2);

			// the wait after a dropped pair lets a late re-entry be queued meanwhile
			active.Status = enumSDKAsyncStatus.AsyncStatus_Finished;
			active = Started(5);
			Enqueue(false, 6);
			SDKAsyncStatus droppedEnter = Enqueue(true, 6);
			_methodStatus.Modified = true;
			Task.Run(() => active.Status = enumSDKAsyncStatus.AsyncStatus_Finished);
			Assert.True(SpinWait.SpinUntil(() => droppedEnter.Status == enumSDKAsyncStatus.AsyncStatus_Stopped, 5000));
			Enqueue(true, 7);
			Assert.Equal(2, _queue.Count);
			Started(7);
		}

		[Fact]
		public void CountAndSummaryListActiveAndBothQueues()
		{
			Enqueue(true, 1);
			Enqueue(false, 2, 0, true);
			Enqueue(false, 3);
			Started(1);
			Assert.Equal(3, _queue.Count);
			Assert.Equal(new object[]
				{
					"active job: SDKJobProcessEnterMenuObject M:1 P:1 S:0",
					"queued    : SDKJobProcessExitMenuObject M:1 P:3 S:0",
					"queued low: SDKJobProcessExitMenuObject M:1 P:2 S:0"
				}, _queue.GetJobListSummary().ToArray());
		}
	}
}
