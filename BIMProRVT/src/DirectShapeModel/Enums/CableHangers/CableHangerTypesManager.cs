/*
 * Keeps one lazily built registry of all MEF-exported cable hanger types, keyed by Id, and
 * forwards settings and wire diameter requests to the type stored under a key. An unknown key is
 * logged and rethrown as an InvalidOperationException that lists the registered entries. Callers
 * that may hold an unknown key can check HasHangerType first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.UI.ViewModel.SelectLists;
using Galrinix;
using BradeLia.Logging;

namespace DirectShapeModel.Enums.CableHangers
{
	internal class CableHangerTypesManager
	{
		private static CableHangerTypesManager _instance;
		private Dictionary<string, CableHangerType> CableHangerTypes { get; } = new Dictionary<string, CableHangerType>();

		private CableHangerTypesManager(IEnumerable<CableHangerType> cableHangerTypes)
		{
			foreach (CableHangerType cht in cableHangerTypes)
			{
				CableHangerTypes.Add(cht.Id, cht);
			}
		}

		public static CableHangerTypesManager GetInstance()
		{
			// The first call builds the registry from the composition container, and every later
			// call returns that same object.
			if (_instance == null)
			{
				_instance = new CableHangerTypesManager(Composition.CompositionContainer.GetExportedValues<CableHangerType>().ToList());
			}
			return _instance;
		}

		public HangerSettings GetSettings(string hangerType)
		{
			try
			{
				// The indexer throws KeyNotFoundException for an unknown key and
				// ArgumentNullException for a null key, and the catch wraps either one.
				return CableHangerTypes[hangerType]?.GetSettings();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
				// Joining the dictionary writes each entry as "[key, value]" text, one per line.
				string types = string.Join("\n", CableHangerTypes);
				throw new InvalidOperationException("Cable hanger types manager can not retrieve a hanger type " + hangerType + "\nExisting types:\n" + types, ex);
			}
		}

		public List<DefaultItem> GetWireDiameters(string hangerType)
		{
			try
			{
				// Lookup failures are handled the same way as in GetSettings, with the same
				// message.
				return CableHangerTypes[hangerType]?.GetWireDiameters();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
				string types = string.Join("\n", CableHangerTypes);
				throw new InvalidOperationException("Cable hanger types manager can not retrieve a hanger type " + hangerType + "\nExisting types:\n" + types, ex);
			}
		}
		public bool HasHangerType(string hangerType)
		{
			// A null key throws ArgumentNullException here instead of returning false.
			return CableHangerTypes.ContainsKey(hangerType);
		}
	}
}
