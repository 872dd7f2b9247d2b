/*
 * Holds the older stored form of quick tag rules and the settings container that lists them. The
 * newer QuickTagSettings names this container as its previous type and converts each rule it
 * holds. The rule class notifies bound views through PropertyChanged, and it keeps placement and
 * position consistent when placement changes. Rules identify themselves by ID alone.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using ObroLix.HELPERS.Annotations;
using ObroLix.HELPERS.Views;
using BradeLia.XMLSettings;
using SelectAllLike.ExternalCommandIntegration;
using ViewFrames;

namespace Tags.Model.OldSettings
{
	public class QuickTagRule : INotifyPropertyChanged
	{
		private AnnotationPlacementType _annotationPlacementType;
		private AnnotationPositionType _annotationPositionType;
		private SelectAllLikeSearchView _search;
		private string _tagName;
		private string _quickTagRuleName;
		private bool _addLeader;
		private bool _addLeaderElbow;
		private bool _tagOnValueChange;
		private PropertyView _parameterToWatchForChanges;
		private bool _isSelected;
		public string QuickTagRuleName
		{
			get { return _quickTagRuleName; }
			set
			{
				_quickTagRuleName = value;
				OnPropertyChanged();
			}
		}

		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				_isSelected = value;
				OnPropertyChanged();
			}
		}

		public SelectAllLikeSearchView Search
		{
			get { return _search; }
			set
			{
				_search = value;
				OnPropertyChanged();
			}
		}

		public string TagName
		{
			get { return _tagName; }
			set
			{
				_tagName = value;
				OnPropertyChanged();
			}
		}
		
		public AnnotationPlacementType AnnotationPlacementType
		{
			get { return _annotationPlacementType; }
			set
			{
				_annotationPlacementType = value;
				OnPropertyChanged();
				// Choosing AvoidOverlaps clears the position through its public setter. Listeners
				// then get a second notification, for AnnotationPositionType, after the one for
				// placement.
				if (value == AnnotationPlacementType.AvoidOverlaps)
				{
					AnnotationPositionType = AnnotationPositionType.None;
				}
			}
		}

		public AnnotationPositionType AnnotationPositionType
		{
			get { return _annotationPositionType; }
			set
			{
				_annotationPositionType = value;
				OnPropertyChanged();
			}
		}

		public bool AddLeader
		{
			get { return _addLeader; }
			set
			{
				_addLeader = value;
				OnPropertyChanged();
			}
		}

		public bool AddLeaderElbow
		{
			get { return _addLeaderElbow; }
			set
			{
				_addLeaderElbow = value;
				OnPropertyChanged();
			}
		}
		
		public bool TagOnValueChange
		{
			get => _tagOnValueChange;
			set
			{
				_tagOnValueChange = value;
			}
		}

		public PropertyView ParameterToWatchForChanges
		{
			get => _parameterToWatchForChanges;
			set
			{
				_parameterToWatchForChanges = value;
				OnPropertyChanged();
			}
		}

		/// <inheritdoc />
		public event PropertyChangedEventHandler PropertyChanged;

		/// <inheritdoc />
		public void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			// The null-conditional call skips raising the event when no handler is attached.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}



		public Guid ID { get; set; } = Guid.NewGuid();

		public QuickTagRule()
		{
			// The initializer and the constructor both generate a fresh ID. A value assigned after
			// construction, as during XML deserialization, replaces it, and that value is the one
			// migration carries over.
			ID = Guid.NewGuid();
		}

		/// <summary>
		/// Equality uses only ID, so two rules with different settings but the same ID are equal.
		/// GetHashCode below also uses only ID, so the two agree.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is QuickTagRule rhs)
			{
				return ID.Equals(rhs.ID);
			}

			return false;
		}

		public override int GetHashCode()
		{
			return 1213502048 + ID.GetHashCode();
		}
	}

	public class QuickTagSettings : BradeLia.XMLSettings.ISettingsXML
	{
		public BradeLia.XMLSettings.BRADELIA_Version SettingsVersion { get; set; }
		/// <summary>
		/// Fixed minimum version reported through ISettingsXML. Unlike SettingsVersion, it has no
		/// setter.
		/// </summary>
		public BradeLia.XMLSettings.BRADELIA_Version MiniumCompatibleVersion { get => new BradeLia.XMLSettings.BRADELIA_Version(6, 2, 2, 0); }
		public List<QuickTagRule> QuickTagRules { get; set; } = new List<QuickTagRule>();
	}
}
