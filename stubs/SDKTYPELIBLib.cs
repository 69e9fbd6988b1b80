// Stand-in for the host's SDK type library (a COM type library that can't be had here): the
// members that the library's files use, and the host's plain status and object ID classes that a
// caller hands in.
namespace SDKTYPELIBLib
{
	public enum enumSDKAsyncStatus
	{
		AsyncStatus_New,
		AsyncStatus_Stopped,
		AsyncStatus_Terminated,
		AsyncStatus_Failed,
		AsyncStatus_Finished,
		AsyncStatus_Timeout
	}

	public interface ISDKAsyncStatus
	{
		object WorkerData { get; set; }
		object Result { get; set; }
		object OwnerData { get; set; }
		string ErrorInformation { get; set; }
		enumSDKAsyncStatus Status { get; set; }
	}

	public interface ISDKDDObjectID
	{
		int ID { get; }
		int AccessMode { get; }
	}

	/// <summary>
	/// The host's status object of one asynchronous call; it starts as AsyncStatus_New.
	/// </summary>
	public class SDKAsyncStatus : ISDKAsyncStatus
	{
		public object WorkerData { get; set; }
		public object Result { get; set; }
		public object OwnerData { get; set; }
		public string ErrorInformation { get; set; }
		public enumSDKAsyncStatus Status { get; set; } = enumSDKAsyncStatus.AsyncStatus_New;
	}

	/// <summary>
	/// The host's ID of a menu or an element of a device description.
	/// </summary>
	public class SDKDDObjectID : ISDKDDObjectID
	{
		public SDKDDObjectID(int id, int accessMode)
		{
			ID = id;
			AccessMode = accessMode;
		}

		public int ID { get; private set; }
		public int AccessMode { get; private set; }
	}
}
