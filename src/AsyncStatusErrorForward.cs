/*
 * Wraps an ISDKAsyncStatus and keeps Status and Result locally until the first final status
 * (Stopped, Terminated, Failed, Finished or Timeout) is set. From then on, both are read from and
 * written to the wrapped status. WorkerData, OwnerData and ErrorInformation always pass straight
 * through; when no status is wrapped, reads return null and writes are dropped. A final status set
 * after that point forwards the first stored status and result instead of the new value, unless
 * the first one was Stopped or Terminated.
 */
namespace XPComponent.DDSDK1Manager.SDKDDProcessingSubs
{
	using SDKTYPELIBLib;

	/// <summary>
	/// Summary description for AsyncStatusErrorForward.
	/// </summary>
	internal class AsyncStatusErrorForward : ISDKAsyncStatus
	{
		const enumSDKAsyncStatus _DefaultAsyncStatus = enumSDKAsyncStatus.AsyncStatus_New;
		readonly private ISDKAsyncStatus _wrappedAsyncStatus;
		/// <summary>
		/// Set once by the Status setter when a final value arrives and never cleared, it switches
		/// Status and Result from local storage to the wrapped status.
		/// </summary>
		private bool _finalStateReached;
		private object _Result;
		private enumSDKAsyncStatus _Status;

		internal AsyncStatusErrorForward(ISDKAsyncStatus asyncStatusToWrap)
		{
			_wrappedAsyncStatus = asyncStatusToWrap;
			_finalStateReached = false;
			_Status = _DefaultAsyncStatus;
			_Result = null;
		}

		#region ISDKAsyncStatus Members

		internal ISDKAsyncStatus ISDKAsyncStatus
		{
			get
			{
				return this;
			}
		}

		internal bool IsFinalStateReached(enumSDKAsyncStatus status)
		{
			bool returnValue =
				status == enumSDKAsyncStatus.AsyncStatus_Stopped ||
				status == enumSDKAsyncStatus.AsyncStatus_Terminated ||
				status == enumSDKAsyncStatus.AsyncStatus_Failed ||
				status == enumSDKAsyncStatus.AsyncStatus_Finished ||
				status == enumSDKAsyncStatus.AsyncStatus_Timeout;
			return returnValue;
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
				object returnValue = null;
				if (_wrappedAsyncStatus != null)
				{
					returnValue = _wrappedAsyncStatus.WorkerData;
				}
				return returnValue;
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
				object returnValue = null;
				if (_finalStateReached)
				{
					if (_wrappedAsyncStatus != null)
					{
						returnValue = _wrappedAsyncStatus.Result;
					}
				}
				else
				{
					// Before the final state the wrapped Result is never read, so only the value
					// set locally is returned.
					returnValue = _Result;
				}
				return returnValue;
			}
			set
			{
				if (_finalStateReached)
				{
					if (_wrappedAsyncStatus != null)
					{
						_wrappedAsyncStatus.Result = value;
					}
				}
				else
				{
					_Result = value;
				}
			}
		}

		object ISDKAsyncStatus.OwnerData
		{
			get
			{
				object returnValue = null;
				if (_wrappedAsyncStatus != null)
				{
					returnValue = _wrappedAsyncStatus.OwnerData;
				}
				return returnValue;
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
				string returnValue = null;
				if (_wrappedAsyncStatus != null)
				{
					returnValue = _wrappedAsyncStatus.ErrorInformation;
				}
				return returnValue;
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
				enumSDKAsyncStatus returnValue;
				// With no wrapped status the local value stays visible even after the final state.
				if (_finalStateReached && _wrappedAsyncStatus != null)
				{
					returnValue = _wrappedAsyncStatus.Status;
				}
				else
				{
					returnValue = _Status;
				}
				return returnValue;
			}
			set
			{
				if (_finalStateReached)
				{
					if (_wrappedAsyncStatus != null)
					{
						// Example: Failed is set first and stored locally. A later Finished then
						// writes the stored result and Failed to the wrapped status, so the first
						// outcome wins. Had Stopped been set first, Finished would be forwarded as
						// is.
						if (IsFinalStateReached(value) &&
							_Status != enumSDKAsyncStatus.AsyncStatus_Stopped &&
							_Status != enumSDKAsyncStatus.AsyncStatus_Terminated)
						{
							// result forwarding has access to writing values to the
							// event record, but as it's not transferred to DD3 anyway,
							// it doesnt harm ...
							_wrappedAsyncStatus.Result = _Result;
							_wrappedAsyncStatus.Status = _Status;
						}
						else
						{
							_wrappedAsyncStatus.Status = value;
						}
					}
				}
				else
				{
					// Before the final state, values are kept only here and do not reach the
					// wrapped status.
					_Status = value;
					if (IsFinalStateReached(value))
					{
						_finalStateReached = true;
					}
				}
			}
		}

		#endregion
	}
}
