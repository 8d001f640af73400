using System;
using System.Collections.Generic;
using System.Threading;
using Environment;
using Logic;

namespace ModToaster.Tests
{
	/// <summary>
	/// Listens to the current game state the way the main window does, and lets a test wait for
	/// the end of a progress of a given type.
	/// </summary>
	public class StateEvents : IDisposable
	{
		public readonly List<string> Errors = new List<string>();
		public readonly List<ModInstalledEventArgs> ModEvents = new List<ModInstalledEventArgs>();
		public LogicListEventArgs Lists;
		public readonly List<LogicProgressEventArgs> Ends = new List<LogicProgressEventArgs>();
		readonly AutoResetEvent _changed = new AutoResetEvent(false);
		readonly LogicStateBase _state = LogicStateControl.Instance.State;

		public StateEvents()
		{
			_state.ErrorEvent += OnError;
			_state.OnModInstalled += OnMod;
			_state.ListEvent += OnList;
			_state.OnLogicProgressEnd += OnEnd;
			_state.OnLogicProgressBegin += OnBegin;
		}

		void OnBegin(object sender, LogicProgressEventArgs e) { }

		void OnError(object sender, LogicErrorEventArgs e) { lock (this) Errors.Add(e.ErrorMessage); _changed.Set(); }
		void OnMod(ModInstalledEventArgs e) { lock (this) ModEvents.Add(e); _changed.Set(); }
		void OnList(object sender, LogicListEventArgs e) { Lists = e; }
		void OnEnd(object sender, LogicProgressEventArgs e) { lock (this) Ends.Add(e); _changed.Set(); }

		/// <summary>Waits until a progress of this type ended, or an error came; false on time-out.</summary>
		public bool WaitForEnd(ProgressTypeEnum type, int seconds = 30)
		{
			return WaitFor(() => Ends.Exists(e => e.ProgressType == type) || Errors.Count > 0, seconds);
		}

		public bool WaitFor(Func<bool> done, int seconds = 30)
		{
			DateTime until = DateTime.Now.AddSeconds(seconds);
			while (DateTime.Now < until)
			{
				lock (this)
					if (done())
					{
						// The worker still finishes its step after raising the end (renames,
						// deleting the zip): give it that time.
						Thread.Sleep(500);
						return true;
					}
				_changed.WaitOne(200);
			}
			return false;
		}

		public string[] ErrorList
		{
			get { lock (this) return Errors.ToArray(); }
		}

		public void Dispose()
		{
			_state.ErrorEvent -= OnError;
			_state.OnModInstalled -= OnMod;
			_state.ListEvent -= OnList;
			_state.OnLogicProgressEnd -= OnEnd;
			_state.OnLogicProgressBegin -= OnBegin;
		}
	}
}
