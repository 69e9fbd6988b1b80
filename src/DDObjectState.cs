namespace XPComponent.DDSDK1Manager.SDKDDProcessingSubs
{
	using System;
	using SDKTYPELIBLib;
	using CodeWrights.JobManager;
	using CodeWrights.Tracer;

	#region class DDObjectState

	/// <summary>
	/// Object state of the some EE3 methods for one menu/element combination.
	/// This datatype is an element of the hashtable _MethodStatus , so every
	/// hash element is unique by the menu/element combination.
	/// </summary>
	sealed internal class DDObjectState
	{
		#region internal members

		/// <summary>
		/// keep the container for transmitting asynchronous actions to DD3
		/// </summary>
		readonly internal AsyncJobQueue AsyncJobQueue;
		readonly private string _myHashKey;
		/// <summary>
		/// This is a bit set of eDDObjectState values. Zero means not entered, not modified and no
		/// action active.
		/// </summary>
		private DDObjectState.eDDObjectState _state = 0;
		private int _numModifications;

		#endregion

		internal DDObjectState(clsJobManager jobManager, CWTracer tracer, DDObjectState methodStatus, string hashKey)
		{
			_numModifications = 0;
			if (methodStatus == null)
			{
				// With no shared status object, the job queue counts this object's own
				// modifications.
				methodStatus = this;
			}

			this.AsyncJobQueue = new AsyncJobQueue(jobManager, tracer, methodStatus);
			_myHashKey = hashKey;
		}

		internal bool Entered
		{
			get
			{
				return getBoolBit(eDDObjectState.Entered);
			}
			set
			{
				setBoolBit(eDDObjectState.Entered, value);
			}
		}

		internal bool PreActionExists
		{
			get
			{
				// This always returns true, so PostActionRequired reduces to Entered and not
				// ActionActive.
				return true;
			}
		}

		internal bool Modified
		{
			/// Contains action corresponding to the object specified by theMenuObjectID
			/// and theParamObjectID been modified
			get
			{
				return getBoolBit(eDDObjectState.Modified);
			}
			set
			{
				setBoolBit(eDDObjectState.Modified, value);
				// Only setting the flag to true increments the counter, and clearing it leaves the
				// counter unchanged. The counter only ever grows and is never reset, not even by
				// Reset.
				if (value)
				{
					_numModifications++;
				}
			}
		}

		internal bool ActionActive
		{
			/// true if an action within EE3 corresponding to the object specified by theMenuObjectID
			/// and theParamObjectID are currently being processed.
			get
			{
				return getBoolBit(eDDObjectState.ActionActive);
			}
			set
			{
				setBoolBit(eDDObjectState.ActionActive, value);
			}
		}

		/// <summary>
		/// post-action callback required if all of the following conditions are true:
		/// the object specified by theMenuObjectID and theParamObjectID been entered
		/// an action within EE3 for this menu/element combination is currently not being processed
		/// the menu/element combination has either been modified since the last callback or a pre-action callback occured
		/// </summary>
		internal bool PostActionRequired
		{
			get
			{
				return Entered && !ActionActive && (Modified || PreActionExists);
			}
		}

		/// <summary>
		/// pre-action callback required if all of the following conditions are true:
		/// the object specified by theMenuObjectID and theParamObjectID has not been entered
		/// an action within EE3 for this menu/element combination is currently not being processed
		/// </summary>
		internal bool PreActionRequired
		{
			get
			{
				return !Entered && !ActionActive;
			}
		}

		/// <summary>
		/// the num of EE3 modifications is used to wait for a late arrival
		/// of a reentry after writing.
		/// </summary>
		internal int NumModifications
		{
			get
			{
				return _numModifications;
			}
		}

		/// <summary>
		/// reset all state flags.
		/// </summary>
		private void Reset()
		{
			_state = 0;
		}

		#region flag handling

		/// <summary>
		/// Flags for method state.
		/// </summary>
		[Flags]
			private enum eDDObjectState : byte
		{
			Entered = 1,
			Modified = 2,
			ActionActive = 4
		}

		private bool getBoolBit(eDDObjectState bit)
		{
			// This is not locked. It reads the single byte field directly, and only the writers in
			// setBoolBit take the lock.
			bool returnValue = (_state & bit) == bit;

			return returnValue;
		}

		private void setBoolBit(eDDObjectState bit, bool setValue)
		{
			// The lock keeps concurrent read-modify-write updates of different bits from losing
			// each other's changes.
			lock (this)
			{
				if (setValue)
				{
					_state |= bit;
				}
				else
				{
					_state &= ~bit;
				}
			}
		}
		#endregion flag handling

		public override string ToString()
		{
			return "{" +
				(Entered ? "Entered" : "notEntered") + ", " +
				(Modified ? "Modified" : "notModified") + ", " +
				(ActionActive ? "ActionActive" : "noActionActive") + " -> " +
				(PreActionRequired ? "PreActionRequired" : "noPreActionRequired") + ", " +
				(PostActionRequired ? "PostActionRequired" : "noPostActionRequired") +
				"}";
		}
	}
	#endregion
}
