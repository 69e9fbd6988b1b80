/*
 * Unit tests of how the error forward holds a final status, of the flags and derived actions of
 * one object state, and of how the table keys and stores states. Each test gets a fresh table,
 * since xUnit makes a new instance of the class per test.
 */
namespace XPComponent.DDSDK1Manager.SDKDDProcessingSubs.Tests
{
	using System;
	using System.Collections;
	using SDKTYPELIBLib;
	using Xunit;

	/// <summary>
	/// AsyncStatusErrorForward, DDObjectState and DDObjectStateHashtable. That a state of an
	/// initialised table runs its jobs on the given job manager and waits on the shared method
	/// status is checked by AsyncJobQueueTests.
	/// </summary>
	public class StateTests
	{
		readonly private DDObjectStateHashtable _states = new DDObjectStateHashtable();

		[Fact]
		public void ErrorForwardHoldsFirstFinalStatusAndResult()
		{
			SDKAsyncStatus caller = new SDKAsyncStatus();
			ISDKAsyncStatus forward = new AsyncStatusErrorForward(caller);
			forward.Result = "held";
			Assert.Equal("held", forward.Result);
			// The first final status and the result stay in the forward while the caller keeps
			// AsyncStatus_New. The next final status sends the held Failed and the result, and the
			// other three properties pass through at once.
			forward.Status = enumSDKAsyncStatus.AsyncStatus_Failed;
			Assert.Null(caller.Result);
			Assert.Equal(enumSDKAsyncStatus.AsyncStatus_New, caller.Status);

			forward.Status = enumSDKAsyncStatus.AsyncStatus_Finished;
			Assert.Equal(enumSDKAsyncStatus.AsyncStatus_Failed, caller.Status);
			Assert.Equal("held", caller.Result);

			forward.WorkerData = "worker";
			forward.OwnerData = "owner";
			forward.ErrorInformation = "error";
			Assert.Equal("worker", caller.WorkerData);
			Assert.Equal("owner", caller.OwnerData);
			Assert.Equal("error", caller.ErrorInformation);
		}

		[Fact]
		public void ErrorForwardLetsFinalStatusThroughAfterHeldStopped()
		{
			SDKAsyncStatus caller = new SDKAsyncStatus();
			ISDKAsyncStatus forward = new AsyncStatusErrorForward(caller);
			// A held AsyncStatus_Stopped is not put in place of the next final status, which
			// reaches the caller itself.
			forward.Status = enumSDKAsyncStatus.AsyncStatus_Stopped;
			forward.Status = enumSDKAsyncStatus.AsyncStatus_Finished;
			Assert.Equal(enumSDKAsyncStatus.AsyncStatus_Finished, caller.Status);
		}

		[Fact]
		public void StateFlagsGiveRequiredActions()
		{
			DDObjectState state = _states[new SDKDDObjectID(1, 0), new SDKDDObjectID(2, 0)];
			// PreActionRequired needs neither Entered nor ActionActive; PostActionRequired needs
			// Entered without ActionActive.
			Assert.True(state.PreActionRequired);
			Assert.False(state.PostActionRequired);
			state.Entered = true;
			Assert.False(state.PreActionRequired);
			Assert.True(state.PostActionRequired);
			state.ActionActive = true;
			Assert.False(state.PostActionRequired);
			state.Entered = false;
			Assert.False(state.PreActionRequired);

			// NumModifications counts settings to true only: true, false, true gives 2.
			state.Modified = true;
			state.Modified = false;
			Assert.Equal(1, state.NumModifications);
			state.Modified = true;
			Assert.Equal(2, state.NumModifications);
			Assert.Equal("{notEntered, Modified, ActionActive -> noPreActionRequired, noPostActionRequired}", state.ToString());
		}

		[Fact]
		public void TableKeysStatesByMenuAndElement()
		{
			ISDKDDObjectID menu = new SDKDDObjectID(5, 1);
			DDObjectState state = _states[menu, new SDKDDObjectID(7, 0)];
			// The key takes the menu's ID and access mode but only the element's ID. Element (7,
			// 1) finds the state of (7, 0), menu (5, 0) does not, and a lookup by the menu alone
			// is a key of its own.
			Assert.Same(state, _states[new SDKDDObjectID(5, 1), new SDKDDObjectID(7, 1)]);
			Assert.NotSame(state, _states[new SDKDDObjectID(5, 0), new SDKDDObjectID(7, 0)]);
			Assert.NotSame(state, _states[menu]);

			// Add refuses an existing key, while the indexer's setter replaces the state.
			Assert.Throws<ArgumentException>(() => _states.Add(menu, new SDKDDObjectID(7, 0), state));
			DDObjectState replacement = _states[new SDKDDObjectID(6, 0)];
			_states[menu, new SDKDDObjectID(7, 0)] = replacement;
			Assert.Same(replacement, _states[menu, new SDKDDObjectID(7, 0)]);

			foreach (object entry in _states)
			{
				Assert.IsType<DictionaryEntry>(entry);
			}
		}
	}
}
