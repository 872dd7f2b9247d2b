/*
 * Works out end preparation names for ducts and pipes. Duct ends come from four fabrication
 * properties or connector names, or from four family parameters. Pipe ends go through a chain:
 * connector names or family parameters, then end preps parsed from the names of neighbours reached
 * through the element pool, then the Revit type for linear categories. After that comes optional
 * normalisation by GetInterpretedEndPrep, and finally Plain End or the form type's description.
 * Parsing neighbour names relies on FamilyEndPrepRegex and the AcceptedEndPreps set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Creation;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Traversal;

namespace ZalraVel.Data
{
	internal static class EndPrepsComputableExtensions
	{
		/// <summary>
		/// Fabrication parts take precedence over the duct check; an element that is neither gets
		/// an empty list.
		/// </summary>
		internal static List<string> GetDuctEndPreps(this IEndPrepsComputable endPrepsComputable)
		{
			var _endPreps = new List<string>();

			if (endPrepsComputable.RevitElementType == RevitElementType.FabricationPart)
				_endPreps = getFabPartDuctEndPreps(endPrepsComputable);
			else if (endPrepsComputable.MepType == MepType.Duct)
				_endPreps = getFamilyDuctEndPreps(endPrepsComputable);
			return _endPreps;
		}

		private static List<string> getFabPartDuctEndPreps(this IEndPrepsComputable endPrepsComputable)
		{
			var _endPreps = new List<string>();
			//return due to Fabpart prop
			var _endPrep1 = endPrepsComputable.ElementData.GetProperty(BradeLia.Data.KeyDefs.BIMPro.FpEndPrep1, true)?.DisplayValue;
			var _endPrep2 = endPrepsComputable.ElementData.GetProperty(BradeLia.Data.KeyDefs.BIMPro.FpEndPrep2, true)?.DisplayValue;
			var _endPrep3 = endPrepsComputable.ElementData.GetProperty(BradeLia.Data.KeyDefs.BIMPro.FpEndPrep3, true)?.DisplayValue;
			var _endPrep4 = endPrepsComputable.ElementData.GetProperty(BradeLia.Data.KeyDefs.BIMPro.FpEndPrep4, true)?.DisplayValue;
			// When all four properties are filled they are returned as they are, and connector
			// names are not consulted.
			if (!string.IsNullOrEmpty(_endPrep1) && !string.IsNullOrEmpty(_endPrep2) &&
				!string.IsNullOrEmpty(_endPrep3) && !string.IsNullOrEmpty(_endPrep4))
			{
				_endPreps.Add(_endPrep1);
				_endPreps.Add(_endPrep2);
				_endPreps.Add(_endPrep3);
				_endPreps.Add(_endPrep4);
				return _endPreps;
			}

			if (endPrepsComputable?.ConnectorDatas != null)
			{
				// Only connectors with Id 0 to 3 fill a blank slot, each in its matching position;
				// other ids are ignored. The list always holds four entries, and a slot that stays
				// unset is null or empty.
				foreach (var _connector in endPrepsComputable.ConnectorDatas)
				{
					switch (_connector.Id)
					{
						case 0:
							if (string.IsNullOrEmpty(_endPrep1))
								_endPrep1 = _connector.Name;
							break;
						case 1:
							if (string.IsNullOrEmpty(_endPrep2))
								_endPrep2 = _connector.Name;
							break;
						case 2:
							if (string.IsNullOrEmpty(_endPrep3))
								_endPrep3 = _connector.Name;
							break;
						case 3:
							if (string.IsNullOrEmpty(_endPrep4))
								_endPrep4 = _connector.Name;
							break;
					}
				}
			}

			_endPreps.Add(_endPrep1);
			_endPreps.Add(_endPrep2);
			_endPreps.Add(_endPrep3);
			_endPreps.Add(_endPrep4);
			return _endPreps;
		}

		private static List<string> getFamilyDuctEndPreps(this IEndPrepsComputable endPrepsComputable)
		{
			var _endPreps = new List<string>();
			//return due to family property
			var _connectorName1 = endPrepsComputable.ElementData.ItemProperties.FirstOrDefault(p =>
				p.IsRevitInstanceParameter && p.PropertyName == "Connector Name1")?.DisplayValue;
			var _connectorName2 = endPrepsComputable.ElementData.ItemProperties.FirstOrDefault(p =>
				p.IsRevitInstanceParameter && p.PropertyName == "Connector Name2")?.DisplayValue;
			var _connectorName3 = endPrepsComputable.ElementData.ItemProperties.FirstOrDefault(p =>
				p.IsRevitInstanceParameter && p.PropertyName == "Connector Name3")?.DisplayValue;
			var _connectorName4 = endPrepsComputable.ElementData.ItemProperties.FirstOrDefault(p =>
				p.IsRevitInstanceParameter && p.PropertyName == "Connector Name4")?.DisplayValue;
			_endPreps.Add(_connectorName1);
			_endPreps.Add(_connectorName2);
			_endPreps.Add(_connectorName3);
			_endPreps.Add(_connectorName4);
			return _endPreps;
		}

		internal static void GetPipeEndPreps(this IEndPrepsComputable endPrepsComputable, ObjectPool<ITraversable> elementPool, bool useInterpretedEndPreps, out string end1, out string end2)
		{
			// Both outputs start empty; with no connectors the method returns here and none of the
			// fallbacks below apply.
			end1 = end2 = string.Empty;

			if (endPrepsComputable.ConnectorDatas == null || endPrepsComputable.ConnectorDatas.Count == 0)
				return;

			//orderedby id and first two non curve connectors
			foreach (var _connector in endPrepsComputable.ConnectorDatas.OrderBy(p => p.Id))
			{
				if (_connector.RevitConnectorType == RevitConnectorType.Curve)
					continue;

				if (endPrepsComputable.RevitElementType == RevitElementType.FabricationPart)
				{
					if (string.IsNullOrEmpty(end1))
						end1 = _connector.Name;
					else if (string.IsNullOrEmpty(end2))
						end2 = _connector.Name;
				}
				else if (endPrepsComputable.RevitElementType == RevitElementType.SysQueFamily)
				{
					getProperty_CConnectorName(ref end1, ref end2);
					if (string.IsNullOrWhiteSpace(end1) || string.IsNullOrWhiteSpace(end2))
						continue;
				}
				else if (endPrepsComputable.RevitElementType == RevitElementType.QuaretixFamily)
				{
					getProperty_PipeEndPrep(ref end1, ref end2);
					if (string.IsNullOrWhiteSpace(end1) || string.IsNullOrWhiteSpace(end2))
						continue;
				}
				else
				{
					// Unrecognised element types try Connector Name1 and Name2 first. If either is
					// blank, Pipe End Prep overwrites both.
					getProperty_CConnectorName(ref end1, ref end2);
					if (string.IsNullOrWhiteSpace(end1) || string.IsNullOrWhiteSpace(end2))
					{
						getProperty_PipeEndPrep(ref end1, ref end2);
						if (string.IsNullOrWhiteSpace(end1) || string.IsNullOrWhiteSpace(end2))
							continue;
					}
				}
			}

			// A blank end1 is taken from a neighbour of the first non-curve connector in list
			// order, not Id order; end2 below uses the last one.
			if (string.IsNullOrWhiteSpace(end1))
			{
				//need first connector
				var _connector = endPrepsComputable.ConnectorDatas.FirstOrDefault(p => p.RevitConnectorType != RevitConnectorType.Curve);
				if (_connector != null)
					end1 = endPrepsComputable.getConnectedFamilyEndPrep(elementPool, _connector);
			}

			if (string.IsNullOrWhiteSpace(end2))
			{
				//need last connector
				var _connector = endPrepsComputable.ConnectorDatas.LastOrDefault(p => p.RevitConnectorType != RevitConnectorType.Curve);
				if (_connector != null)
					end2 = endPrepsComputable.getConnectedFamilyEndPrep(elementPool, _connector);
			}

			//else as in old ProBIM, get type
			if (string.IsNullOrWhiteSpace(end1) && string.IsNullOrWhiteSpace(end2))
			{
				if (new HashSet<string>
				{
					"OST_CableTray",
					"OST_Conduit",
					"OST_DuctCurves",
					"OST_PipeCurves"
				}.Contains(endPrepsComputable.CategoryName))
				{
					var _type = endPrepsComputable.ElementData.GetProperty(BradeLia.Data.KeyDefs.BuiltInRevit.Type)?.DisplayValue;
					end1 = end2 = _type;
				}
			}

			// Normalisation runs before the form type fallback, so Plain End and form type
			// descriptions added below are never reinterpreted.
			if (useInterpretedEndPreps)
			{
				end1 = GetInterpretedEndPrep(end1);
				end2 = GetInterpretedEndPrep(end2);
			}

			//else as in old ProBIM, get form type
			if (string.IsNullOrWhiteSpace(end1))
			{
				if (Elements.FormTypes.IsStraight(endPrepsComputable.FormType))
					end1 = "Plain End";
				else
					end1 = endPrepsComputable.FormType.GetDescription();
			}

			if (string.IsNullOrWhiteSpace(end2))
			{
				if (Elements.FormTypes.IsStraight(endPrepsComputable.FormType))
					end2 = "Plain End";
				else
					end2 = endPrepsComputable.FormType.GetDescription();
			}

			// If the form type description is blank, the remaining end is copied across so both
			// sides match.
			if (string.IsNullOrWhiteSpace(end1) && !string.IsNullOrWhiteSpace(end2))
			{
				end1 = end2;
				return;
			}
			if (!string.IsNullOrWhiteSpace(end1) && string.IsNullOrWhiteSpace(end2))
			{
				end2 = end1;
				return;
			}

			void getProperty_CConnectorName(ref string _end1, ref string _end2)
			{
				_end1 = endPrepsComputable.ElementData.ItemProperties.FirstOrDefault(p =>
					p.IsRevitInstanceParameter && p.PropertyName == "Connector Name1")?.DisplayValue;
				_end2 = endPrepsComputable.ElementData.ItemProperties.FirstOrDefault(p =>
					p.IsRevitInstanceParameter && p.PropertyName == "Connector Name2")?.DisplayValue;
			}

			// A value in parentheses holds both ends separated by a lowercase x: "(Groove x
			// Thread)" gives end1 "Groove " and end2 " Thread", untrimmed. With no x, end1 gets
			// the whole inner text and end2 keeps its earlier value. Any other value, including
			// null, sets both ends to it.
			void getProperty_PipeEndPrep(ref string _end1, ref string _end2)
			{
				var _endPrep = endPrepsComputable.ElementData.ItemProperties.FirstOrDefault(p =>
					p.IsRevitInstanceParameter && p.PropertyName == "Pipe End Prep")?.DisplayValue;
				if (!string.IsNullOrWhiteSpace(_endPrep) && _endPrep.StartsWith("("))
				{
					var _ends = _endPrep.Replace("(", "").Replace(")", "").Split('x');
					_end1 = _ends[0];
					if (_ends.Length > 1)
						_end2 = _ends[1];
					return;
				}
				_end1 = _end2 = _endPrep;
			}
		}

		/// <summary>
		/// Traverses up to depth 2 from the connector and drops the element itself by comparing Ids
		/// as strings. Each neighbour's connectors are searched for one whose connected connector
		/// matches a connector in the current list by Id and owner. On a match, that neighbour's
		/// connectors become the list for the next neighbour, following the chain outward.
		/// </summary>
		private static string getConnectedFamilyEndPrep(this IEndPrepsComputable endPrepsComputable, ObjectPool<ITraversable> elementPool, ConnectorData _connector)
		{
			var _endPrep = string.Empty;
			var _connectors = endPrepsComputable.ConnectorDatas;
			var _connectedTraversables = Traversal.TraverseToDepth(elementPool, _connector, 2)
				.Where(p => p.Id != endPrepsComputable.Id?.ToString()).ToList();
			var _connectedElementConnectors = _connectors.ToList();
			//For Connectors with Connected Connector
			foreach (var _connectedElement in _connectedTraversables)
			{
				ConnectorData _sourceConnector = null;
				var _neighbourConnectors = _connectedElement.ConnectorDatas;
				foreach (var _connectedElementConnector in _neighbourConnectors)
				{
					if (_connectedElementConnector.ConnectedConnector != null)
					{
						if (_connectedElementConnectors.Any(p =>
							p.Id == _connectedElementConnector.ConnectedConnector.Id &&
							p.OwnerUniqueId == _connectedElementConnector.ConnectedConnector.OwnerUniqueId))
						{
							_sourceConnector = _connectedElementConnector;
							_connectedElementConnectors = _neighbourConnectors;
							break;
						}

						if (_sourceConnector != null)
							break;
					}
				}

				//For Connectors with Old Connectors, No Connected connectors
				if (_connectedElement is IEndPrepsComputable _endPrepsComputable)
				{
					// Only SysQue and Quaretix family neighbours that are not joints give an end
					// prep. Each one that does overwrites the result from earlier neighbours.
					if (_endPrepsComputable.RevitElementType == RevitElementType.SysQueFamily ||
						_endPrepsComputable.RevitElementType == RevitElementType.QuaretixFamily)
					{
						if (!Elements.FormTypes.IsJoint(_connectedElement.FormType) &&
							_endPrepsComputable.RevitElementType != RevitElementType.FabricationPart &&
							_endPrepsComputable.RevitElementType != RevitElementType.None)
						{
							// The Family and Type name is parsed first; the lookup table name is
							// tried only when that result is not an accepted end prep.
							var _propLookup = _endPrepsComputable.ElementData.GetProperty(BradeLia.Data.KeyDefs.BuiltInRevit.FamilyAndType)
								?.DisplayValue;
							if (!string.IsNullOrWhiteSpace(_propLookup))
								_endPrep =
									getSplitPipeFamilyEndPrep(_propLookup, _neighbourConnectors,
										_sourceConnector);

							// Accepted names are lowercase, so the result from the name split is
							// compared in lowercase.
							if (!AcceptedEndPreps.Contains(_endPrep?.ToLower()))
							{
								var _lookupTableName = _endPrepsComputable.ElementData
									.GetProperty(BradeLia.Data.KeyDefs.BuiltInRevit.LookupTableName, false)?.DisplayValue;
								if (!string.IsNullOrWhiteSpace(_lookupTableName))
									_endPrep =
										getSplitPipeFamilyEndPrep(_lookupTableName, _neighbourConnectors,
											_sourceConnector);
							}
						}
					}
				}
			}

			// Normalises casing to an upper first letter and lower rest, so "GRV" becomes "Grv".
			if (!string.IsNullOrWhiteSpace(_endPrep))
				_endPrep = _endPrep.First().ToString().ToUpper() + _endPrep.Substring(1).ToLower();

			return _endPrep;
		}

		/// <summary>
		/// Matches FamilyEndPrepRegex against the end of the name, upper-cases the captured run and
		/// splits it on X. The source connector's position in the neighbour's connector list picks
		/// the entry. A missing connector, or a position past the last entry, falls back to the
		/// first. For a name such as "GRV x THD", position 1 gives "THD".
		/// </summary>
		private static string getSplitPipeFamilyEndPrep(string _lookupTableName, List<ConnectorData> _connectedElementConnectors, ConnectorData _sourceConnector)
		{
			var _endPrep = string.Empty;
			if (!string.IsNullOrWhiteSpace(_lookupTableName))
			{
				var m = FamilyEndPrepRegex.Match(_lookupTableName);
				if (!m.Success)
					return string.Empty;

				var _endPreps = m.Groups["endPreps"].Value?.ToUpper().Split(new[] { 'X' });
				if (_endPreps.Count() > 0)
				{
					var _connectorIndex = _connectedElementConnectors.IndexOf(_sourceConnector);
					if (_connectorIndex == -1 || _endPreps.Count() < (_connectorIndex + 1))
					{
						//Default to first end prep if connector index not found
						_endPrep = _endPreps.FirstOrDefault()?.Trim();
					}
					else
						_endPrep = _endPreps[_connectorIndex]?.Trim();
				}
			}

			return _endPrep;
		}

		/// <summary>
		/// Maps free text to a fixed vocabulary using case-insensitive substring tests whose order
		/// matters. Copper, or cu without groove, is tested first, so "Cu Groove" reaches the
		/// grooved test instead. "weld socket" is checked before plain weld, so it gives Socket
		/// Weld, not Bevelled. "Plain + Cap" keeps its tail in lowercase as "Plain End + cap".
		/// "none" gives an empty string, and unmatched text is returned with its original casing.
		/// </summary>
		public static string GetInterpretedEndPrep(string endPrep)
		{
			if (string.IsNullOrWhiteSpace(endPrep))
				return string.Empty;
			var _endPrep = endPrep.ToLower();
			if (_endPrep.Contains("copper") || (_endPrep.Contains("cu") && !_endPrep.Contains("groove")))
				return "Straight";
			if (_endPrep.Contains("groove") || _endPrep.Contains("grv") ||
				_endPrep.Equals("vg"))
			{
				if (_endPrep.Contains("ags"))
					return "AGS Grooved";
				return "Grooved";
			}
			if (_endPrep.Contains("thread") || _endPrep.Contains("npt") || _endPrep.Contains("fpt") ||
				_endPrep.Contains("mpt") || _endPrep.Equals("th"))
				return "Threaded";
			if ((_endPrep.Contains("plain") && !_endPrep.Contains("+"))
				|| _endPrep.Contains("pvc") || _endPrep.Equals("p") || _endPrep.Equals("c"))
				return "Plain End";
			if (_endPrep.Contains("plain") && _endPrep.Contains("+"))
				return "Plain End " + _endPrep.Substring(_endPrep.IndexOf("+"));
			if (_endPrep.Contains("bevel") || _endPrep.Contains("bev"))
				return "Bevelled";
			if (_endPrep.Contains("tube") || _endPrep.Contains("copper") || _endPrep.Contains("solder"))
				return "Straight";
			if (_endPrep.Contains("weld socket") || _endPrep.Contains("socket weld"))
				return "Socket Weld";
			if (_endPrep.Contains("weld") || _endPrep.Contains("wld") ||
				_endPrep.Contains("flgd") || _endPrep.Equals("bw") ||
				_endPrep.Equals("bv") || _endPrep.Equals("sw"))
				return "Bevelled";
			if (_endPrep.Equals("none"))
				return string.Empty;
			return endPrep;
		}

		/// <summary>
		/// Six alternatives capture, longest first, six down to one letter runs, each joined by an
		/// x with optional non-word characters around it. The trailing $ ties the capture to the
		/// end of the name.
		/// </summary>
		private static string _familyEndPrepPattern = @"((?<endPreps>[a-zA-Z]+?(\W*[xX]\W*)[a-zA-Z]+?(\W*[xX]\W*)[a-zA-Z]+?(\W*[xX]\W*)[a-zA-Z]+?(\W*[xX]\W*)[a-zA-Z]+?(\W*[xX]\W*)[a-zA-Z]+?)|(?<endPreps>[a-zA-Z]+?(\W*[xX]\W*)[a-zA-Z]+?(\W*[xX]\W*)[a-zA-Z]+?(\W*[xX]\W*)[a-zA-Z]+?(\W*[xX]\W*)[a-zA-Z]+?)|(?<endPreps>[a-zA-Z]+?(\W*[xX]\W*)[a-zA-Z]+?(\W*[xX]\W*)[a-zA-Z]+?(\W*[xX]\W*)[a-zA-Z]+?)|(?<endPreps>[a-zA-Z]+?(\W*[xX]\W*)[a-zA-Z]+?(\W*[xX]\W*)[a-zA-Z]+?)|(?<endPreps>[a-zA-Z]+?(\W*[xX]\W*)[a-zA-Z]+?)|(?<endPreps>[a-zA-Z]+?))$";
		public static Regex FamilyEndPrepRegex = new Regex(_familyEndPrepPattern);

		/// <summary>
		/// Lowercase end prep names that are accepted when parsed from a neighbour's Family and
		/// Type name.
		/// </summary>
		public static HashSet<string> AcceptedEndPreps = new HashSet<string>
		{
			"bevelled",
			"grooved",
			"hub",
			"outlet",
			"plain end",
			"spg",
			"socket weld",
			"straight",
			"threaded",
		};
	}
}
