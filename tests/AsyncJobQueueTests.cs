namespace XPComponent.DDSDK1Manager.SDKDDProcessingSubs.Tests
{
	using System;
	using System.Collections.Concurrent;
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

		[Fact]
		public void JobsRunOneAtATimeInOrder()
		{
			Enqueue(true, 1);
			Enqueue(false, 2);
			SDKAsyncStatus third = Enqueue(true, 3);

			ISDKAsyncStatus first = Started(1);
			AssertNoStart();
			first.Status = enumSDKAsyncStatus.AsyncStatus_Finished;
			ISDKAsyncStatus second = Started(2);
			AssertNoStart();
			second.Status = enumSDKAsyncStatus.AsyncStatus_Failed;
			Started(3).Status = enumSDKAsyncStatus.AsyncStatus_Finished;
			Assert.Equal(enumSDKAsyncStatus.AsyncStatus_Finished, third.Status);
			Assert.Equal(0, _queue.Count);
		}
	}
}
