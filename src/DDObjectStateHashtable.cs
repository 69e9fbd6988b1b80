namespace XPComponent.DDSDK1Manager.SDKDDProcessingSubs
{
	using System.Collections;
	using CodeWrights.Tracer;
	using CodeWrights.JobManager;

	/// <summary>
	/// Collection of DDObject states keyed by the SDKTYPELIBLib.ISDKDDObjectID of the menu and the element.
	/// psecific class esp. with overloaded indexe access.
	/// </summary>
	sealed internal class DDObjectStateHashtable : IEnumerable
	{
		readonly private Hashtable _hash;
		/// <summary>
		/// These fields stay null until Initialize and Initialize2 run. States created before that
		/// get a null job manager, a null tracer and their own modification counter.
		/// </summary>
		private CWTracer _tracer;				// tracer is not initialized during constructor time
		private clsJobManager _jobManager;		// job manager is not initialized during constructor time
		private DDObjectState _methodStatus;	// method status is not initialized during constructor time

		internal DDObjectStateHashtable()
		{
			_hash = new Hashtable();
		}

		/// <summary>
		/// additional init function, because constructor is initialized
		/// in XPDD3_ProcessingPart constructor -- esp. default element hash tge jobManager
		/// used at hash constructon time.
		/// </summary>
		/// <param name="jobManager"></param>
		/// <param name="tracer"></param>
		internal void Initialize(clsJobManager jobManager, CWTracer tracer)
		{
			_tracer = tracer;
			_jobManager = jobManager;
		}

		/// <summary>
		/// additional init function, because constructor is initialized
		/// in XPDD3_ProcessingPart constructor -- esp. default element hash tge jobManager
		/// used at hash constructon time.
		/// </summary>
		/// <param name="methodStatus"></param>
		internal void Initialize2(DDObjectState methodStatus)
		{
			_methodStatus = methodStatus;
		}

		internal void Add(SDKTYPELIBLib.ISDKDDObjectID MenuId, SDKTYPELIBLib.ISDKDDObjectID ElementId, DDObjectState value)
		{
			string menuKey = createKey(MenuId, ElementId);
			lock (_hash.SyncRoot)
			{
				// Hashtable.Add throws if the key already exists, for example after the indexer
				// has created the entry on its own. The setter replaces the entry instead.
				_hash.Add(menuKey, value);
			}
		}

		internal DDObjectState this[SDKTYPELIBLib.ISDKDDObjectID MenuId, SDKTYPELIBLib.ISDKDDObjectID ElementId]
		{
			/// <summary>
			/// get object state of the theMenuObjectID and theParamObjectID combination.
			/// if this method is called the first time an element within _MethodStatus 
			/// haven't created for some MenuID/ElementId combination.
			/// In this case this method adds a new entry in _MethodStatus and returns with a 
			/// DDObjectState objectt that has been intialized with all flags reset..
			/// </summary>
			get
			{
				string key = createKey(MenuId, ElementId);
				return getState(key);
			}

			/// <summary>
			/// Sets the object state of the object <see cref="hash"/>
			/// </summary>
			/// 
			set
			{
				string key = createKey(MenuId, ElementId);
				setState(key, value);
			}
		}


		private string createKey(SDKTYPELIBLib.ISDKDDObjectID MenuId, SDKTYPELIBLib.ISDKDDObjectID ElementId)
		{
			// Example: menu ID 5, element ID 7 and menu access mode 1 give "M:5__E:7__S:1". The
			// element's access mode is not part of the key.
			string key = "M:" + MenuId.ID + "__E:" + ElementId.ID + "__S:" + MenuId.AccessMode;
			return key;
		}

		internal DDObjectState this[SDKTYPELIBLib.ISDKDDObjectID MenuId]
		{
			/// <summary>
			/// get object state of the theMenuObjectID, theParamObjectID is not used.
			/// </summary>
			get
			{
				string key = createKey(MenuId);
				return getState(key);
			}

			set
			{
				string key = createKey(MenuId);
				setState(key, value);
			}
		}

		/// <summary>
		/// create a key with only the MenuObjectID but not ParamObjectId
		/// </summary>
		/// <param name="MenuId"></param>
		/// <returns></returns>
		private string createKey(SDKTYPELIBLib.ISDKDDObjectID MenuId)
		{
			// This key has no element part, so it never collides with a menu/element key of the
			// same menu.
			string key = "M:" + MenuId.ID + "__S:" + MenuId.AccessMode;
			return key;
		}

		/// <summary>
		/// get object state corresponding the key value
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		private DDObjectState getState(string key)
		{
			DDObjectState returnValue;

			lock (_hash.SyncRoot)
			{
				returnValue = (DDObjectState)_hash[key];
				// A missing key is created and stored under the lock, so concurrent callers all
				// get the same instance.
				if (returnValue == null)
				{
					returnValue = new DDObjectState(_jobManager, _tracer, _methodStatus, key);
					_hash[key] = returnValue;
				}
			}
			return returnValue;
		}

		/// <summary>
		///  set object state corresponding the key value.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		private void setState(string key, DDObjectState value)
		{
			lock (_hash.SyncRoot)
			{
				_hash[key] = value;
			}
		}

		public IEnumerator GetEnumerator()
		{
			// The enumerator yields DictionaryEntry items, not DDObjectState, and it is not
			// locked, so it can fail if the table is changed concurrently.
			return _hash.GetEnumerator();
		}
	}
}
