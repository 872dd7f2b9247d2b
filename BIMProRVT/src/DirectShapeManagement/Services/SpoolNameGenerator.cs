/*
 * Builds spool names from a naming configuration and per-spool context values. GenerateName uses a
 * prefix-dash-number name when default naming is switched on or there are no token settings;
 * otherwise it joins one text piece per setting, in the settings' order. In both paths the number
 * is the configured starting value, or 1 when none is set, plus the caller's index.
 */
using System;
using System.Text;

namespace DirectShapeManagement.Services
{
	using Models;
	using Models.NamingConfigurations;
	using Models.SettingsConfiguration;

	public class SpoolNameGenerator
	{
		private readonly SpoolNamingConfiguration<DraggableSetting> _config;
		public SpoolNameGenerator(SpoolNamingConfiguration<DraggableSetting> config)
		{
			_config = config;
		}

		public string GenerateName(SpoolNamingContext context, int index)
		{
			if (_config.UseDefaultNaming || _config.SpoolSettings == null || _config.SpoolSettings.Count == 0)
			{
				return GenerateDefaultName(context, index);
			}

			return GenerateCustomName(_config.SpoolSettings, context, index);
		}

		private string GenerateDefaultName(SpoolNamingContext context, int index)
		{
			// Example: a starting value of 100, index 2 and no prefix give "SP-102"; an empty
			// prefix also falls back to "SP".
			int numberStarting = _config.NumberIncrementStarting?.Value ?? 1;
			string part = !string.IsNullOrEmpty(context.Prefix) ? context.Prefix : "SP";
			return $"{part}-{numberStarting + index}";
		}

		private string GenerateCustomName(System.Collections.ObjectModel.ObservableCollection<DraggableSetting> settings, SpoolNamingContext context, int index)
		{
			var name = new StringBuilder();

			int baseNumber = _config.NumberIncrementStarting?.Value ?? 1;
			
			foreach (var setting in settings)
			{
				// Pieces are joined with no separator, so dashes or underscores appear only where
				// a separator setting sits in the list.
				name.Append(ResolveToken(setting, context, baseNumber + index));
			}

			return name.ToString();
		}

		private string ResolveToken(DraggableSetting setting, SpoolNamingContext context, int currentIndex)
		{
			// Matches on OriginalName. An unknown name yields its example text, and "Text" yields
			// the setting's own name as literal text.
			switch (setting.OriginalName)
			{
				case "Number Increment":
					return currentIndex.ToString();
				case "Level":
					return context.Level ?? string.Empty;
				case "System Abbreviation":
					return context.SystemAbbreviation ?? string.Empty;
				case "Package Name":
					return context.PackageName ?? string.Empty;
				case "Pipe Size":
					return context.PipeSize ?? string.Empty;
				case "Service Type":
					return context.ServiceType ?? string.Empty;
				case "Material":
					return context.Material ?? string.Empty;
				case "Prefix":
					return context.Prefix ?? string.Empty;
				case "- Dash":
					return "-";
				case "_ Underscore":
					return "_";
				case "Text":
					return setting.SettingName ?? string.Empty;
				default:
					return setting.SettingsExample ?? string.Empty;
			}
		}
	}

	public class SpoolNamingContext
	{
		public string Prefix { get; set; }
		public string Level { get; set; }
		public string SystemAbbreviation { get; set; }
		public string PackageName { get; set; }
		public string PipeSize { get; set; }
		public string ServiceType { get; set; }
		public string Material { get; set; }
	}
}
