/*
 * Passes every ISDKAsyncStatus member through to a wrapped status and calls a JobSignal handler
 * once, the first time a final status (Stopped, Terminated, Failed, Finished or Timeout) is set.
 * AsyncJobQueue.Signal builds it with NextJob as the handler, so finishing one job starts the next
 * queued one. With no wrapped status, reads return null and writes are dropped, but a final status
 * still calls the handler.
 */
namespace XPComponent.DDSDK1Manager.SDKDDProcessingSubs
{
	using SDKTYPELIBLib;
	/// <summary>
	/// Summary description for AsyncStatusWrapper.
	/// </summary>
	internal class AsyncStatusWrapper : ISDKAsyncStatus
	{
		readonly private ISDKAsyncStatus _wrappedAsyncStatus;
		readonly private JobSignal _finishHandler;
		/// <summary>
		/// Guards the handler so that repeated final statuses start only one next job.
		/// </summary>
		private bool _finalStateReached;

		internal AsyncStatusWrapper(ISDKAsyncStatus asyncStatusToWrap, JobSignal finishHandler)
		{
			_wrappedAsyncStatus = asyncStatusToWrap;
			_finishHandler = finishHandler;
			_finalStateReached = false;
		}

		#region ISDKAsyncStatus Members

		internal ISDKAsyncStatus ISDKAsyncStatus
		{
			get
			{
				return this;
			}
		}

		internal ISDKAsyncStatus WrappedStatus
		{
			get
			{
				return _wrappedAsyncStatus;
			}
		}

		object ISDKAsyncStatus.WorkerData
		{
			get
			{
				object ret = null;
				if (_wrappedAsyncStatus != null)
				{
					ret = _wrappedAsyncStatus.WorkerData;
				}
				return ret;
			}
			set
			{
				if (_wrappedAsyncStatus != null)
				{
					_wrappedAsyncStatus.WorkerData = value;
				}
			}
		}

		object ISDKAsyncStatus.Result
		{
			get
			{
				object ret = null;
				if (_wrappedAsyncStatus != null)
				{
					ret = _wrappedAsyncStatus.Result;
				}
				return ret;
			}
			set
			{
				if (_wrappedAsyncStatus != null)
				{
					_wrappedAsyncStatus.Result = value;
				}
			}
		}

		object ISDKAsyncStatus.OwnerData
		{
			get
			{
				object ret = null;
				if (_wrappedAsyncStatus != null)
				{
					ret = _wrappedAsyncStatus.OwnerData;
				}
				return ret;
			}
			set
			{
				if (_wrappedAsyncStatus != null)
				{
					_wrappedAsyncStatus.OwnerData = value;
				}
			}
		}

		string ISDKAsyncStatus.ErrorInformation
		{
			get
			{
				string ret = null;
				if (_wrappedAsyncStatus != null)
				{
					ret = _wrappedAsyncStatus.ErrorInformation;
				}
				return ret;
			}
			set
			{
				if (_wrappedAsyncStatus != null)
				{
					_wrappedAsyncStatus.ErrorInformation = value;
				}
			}
		}

		enumSDKAsyncStatus ISDKAsyncStatus.Status
		{
			get
			{
				// Returns the enum value cast from -1 when no status is wrapped.
				enumSDKAsyncStatus ret = (enumSDKAsyncStatus)(-1);
				if (_wrappedAsyncStatus != null)
				{
					ret = _wrappedAsyncStatus.Status;
				}
				return ret;
			}
			set
			{
				if (_wrappedAsyncStatus != null)
				{
					// The wrapped status receives the value before the handler runs, so it already
					// shows the final state when the next job is queued.
					_wrappedAsyncStatus.Status = value;
				}

				if (value == enumSDKAsyncStatus.AsyncStatus_Stopped ||
					value == enumSDKAsyncStatus.AsyncStatus_Terminated ||
					value == enumSDKAsyncStatus.AsyncStatus_Failed ||
					value == enumSDKAsyncStatus.AsyncStatus_Finished ||
					value == enumSDKAsyncStatus.AsyncStatus_Timeout)
				{
					if (!_finalStateReached)
					{
						_finalStateReached = true;
						// Runs inside the setter on the caller's thread; for AsyncJobQueue this
						// means NextJob, and any wait it makes, completes before the Status setter
						// returns.
						_finishHandler();
					}
				}
			}
		}

		#endregion
		/// <summary>
		/// delegate for signalling that next job of asynhronous queue can be started
		/// </summary>
		public delegate void JobSignal();
	}
}
