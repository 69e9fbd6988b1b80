namespace XPComponent.DDSDK1Manager.SDKDDProcessingSubs
{
	using SDKTYPELIBLib;
	using CodeWrights.JobManager;

	#region class SDKJobProcessMenuObject

	/// <summary>
	/// Asynchronous job on one menu object: when the job manager runs it, it hands the menu ID,
	/// the parameter ID and the status to the processing method given by its creator. That
	/// method ends the job by setting a final status.
	/// </summary>
	internal abstract class SDKJobProcessMenuObject : clsAsyncJob
	{
		readonly internal ISDKDDObjectID MenuObjectID;
		readonly internal ISDKDDObjectID ParamObjectID;
		readonly internal ISDKAsyncStatus AsyncStatus;
		readonly private ProcessMenuObject _processMenuObject;

		internal SDKJobProcessMenuObject(ISDKDDObjectID menuObjectID, ISDKDDObjectID paramObjectID, ISDKAsyncStatus asyncStatus, ProcessMenuObject processMenuObject)
		{
			MenuObjectID = menuObjectID;
			ParamObjectID = paramObjectID;
			AsyncStatus = asyncStatus;
			_processMenuObject = processMenuObject;
		}

		public override void Execute()
		{
			_processMenuObject(MenuObjectID, ParamObjectID, AsyncStatus);
		}

		public override string ToString()
		{
			return GetType().Name + " M:" + MenuObjectID.ID + " P:" + ParamObjectID.ID + " S:" + ParamObjectID.AccessMode;
		}

		/// <summary>
		/// delegate for the method that processes the job
		/// </summary>
		public delegate void ProcessMenuObject(ISDKDDObjectID menuObjectID, ISDKDDObjectID paramObjectID, ISDKAsyncStatus asyncStatus);
	}

	#endregion

	/// <summary>
	/// job that enters a menu object
	/// </summary>
	sealed internal class SDKJobProcessEnterMenuObject : SDKJobProcessMenuObject
	{
		internal SDKJobProcessEnterMenuObject(ISDKDDObjectID menuObjectID, ISDKDDObjectID paramObjectID, ISDKAsyncStatus asyncStatus, ProcessMenuObject processMenuObject)
			: base(menuObjectID, paramObjectID, asyncStatus, processMenuObject)
		{
		}
	}

	/// <summary>
	/// job that exits a menu object
	/// </summary>
	sealed internal class SDKJobProcessExitMenuObject : SDKJobProcessMenuObject
	{
		internal SDKJobProcessExitMenuObject(ISDKDDObjectID menuObjectID, ISDKDDObjectID paramObjectID, ISDKAsyncStatus asyncStatus, ProcessMenuObject processMenuObject)
			: base(menuObjectID, paramObjectID, asyncStatus, processMenuObject)
		{
		}
	}
}
