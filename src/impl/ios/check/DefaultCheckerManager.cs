/*
 * Keeps the checklist's enabled flag, match results and save time in one binary file, and serves a
 * checklist built over those same results. Enable, Disable and Save each rewrite the whole file,
 * and Save also stamps the time; Load swaps in the stored state and drops the cached list.
 */
namespace jp.co.belnoria.impl.ios.check
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.Serialization.Formatters.Binary;
	using jp.co.belnoria.impl.ios.app;
	using jp.co.belnoria.ios.check;

	/// <summary>
	/// data\checklist.csv のチェックリストと、data\checklist.dat に保存する状態を管理します。
	/// </summary>
	public class DefaultCheckerManager : ICheckerManager
	{
		[Serializable]
		private class State
		{
			public bool Enabled;
			public DateTime Date = DateTime.MinValue;
			public Dictionary<string, Dictionary<string, object>> Results = new Dictionary<string, Dictionary<string, object>>();
		}

		/// <summary>
		/// Load するまでは照合結果の無い新しい状態です。
		/// </summary>
		private State _state = new State();
		private DefaultCheckList _list;

		public void Enable()
		{
			_state.Enabled = true;
			Write();
		}

		public void Disable()
		{
			_state.Enabled = false;
			Write();
		}

		public void Load()
		{
			if (File.Exists(DataPath.CheckListState))
			{
				using (Stream strm = File.OpenRead(DataPath.CheckListState))
				{
					_state = (State)new BinaryFormatter().Deserialize(strm);
				}
				// The old list still points at the replaced results, so the next Current builds
				// one over the loaded ones.
				_list = null;
			}
		}

		public void Save()
		{
			_state.Date = DateTime.Now;
			Write();
		}

		private void Write()
		{
			using (Stream strm = File.Create(DataPath.CheckListState))
			{
				new BinaryFormatter().Serialize(strm, _state);
			}
		}

		public ICheckList Current
		{
			// Passing _state.Results lets Check write straight into the state that Write
			// serializes.
			get { return _list ?? (_list = new DefaultCheckList(DataPath.CheckList, _state.Results)); }
		}

		public bool Exists
		{
			get { return File.Exists(DataPath.CheckList); }
		}

		public bool IsEnabled
		{
			get { return _state.Enabled; }
		}

		public DateTime Date
		{
			get { return _state.Date; }
		}
	}
}
