/*
 * Holds the fabrication choices available per category: services with their part materials,
 * categories grouped under conditions, parameter values, sizes, and the category sets for
 * size-type change, clamping and insulation. An instance is built through a constructor and can
 * then be grown by merging other settings with Add or AddRange. Merging changes this instance and
 * the nested entries it holds. Lookups by FabCategory match with Equals and return new lists,
 * which are empty when the category is absent. PossibleCategories is derived from
 * ConditionsCategories and is rebuilt whenever those change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Maths.Units;

namespace BradeLia.Revit.FabricationServices
{
  public class FabSettings
  {
    /// <summary>
    /// Defaults to 2 inches, and only the longer constructor replaces it.
    /// </summary>
    public Length MinimalDuctSize { get; private set; } = new Length("2\"", LengthUnits.FractionalInches);
    public IEnumerable<FabCategoryServicePartMaterials> PossibleServicesPartMaterials { get; private set; }
    public IEnumerable<FabConditionCategories> ConditionsCategories { get; private set; }
    /// <summary>
    /// Flattened from every condition's categories in condition order, so a category listed under
    /// two conditions appears twice.
    /// </summary>
    public IEnumerable<FabCategory> PossibleCategories { get; private set; }
    public IEnumerable<FabCategoryParametersValues> PossibleParametersValues { get; private set; }
    public IEnumerable<FabCategory> SizeTypeChangeable { get; private set; }
    /// <summary>
    /// Built from a copied list, so later changes to the constructor argument don't reach it; Add
    /// replaces it with a new merged list.
    /// </summary>
    public IReadOnlyCollection<FabCategory> ClampableCategories { get; private set; }
    public IReadOnlyCollection<FabCategory> InsulationInsertableCategories { get; private set; }

    /// <summary>
    /// Fallback size list, shared by every instance and returned whenever no size list was
    /// supplied.
    /// </summary>
    private static readonly IEnumerable<Length> _defaultSizes = new List<Length>
      {
        new Length("1/8\"", LengthUnits.FractionalInches),
        new Length("1/4\"", LengthUnits.FractionalInches),
        new Length("3/8\"", LengthUnits.FractionalInches),
        new Length("1/2\"", LengthUnits.FractionalInches),
        new Length("3/4\"", LengthUnits.FractionalInches),
        new Length("1\"", LengthUnits.FractionalInches),
        new Length("1 1/4\"", LengthUnits.FractionalInches),
        new Length("1 1/2\"", LengthUnits.FractionalInches),
        new Length("2\"", LengthUnits.FractionalInches),
        new Length("2 1/2\"", LengthUnits.FractionalInches),
        new Length("3\"", LengthUnits.FractionalInches),
        new Length("3 1/2\"", LengthUnits.FractionalInches),
        new Length("4\"", LengthUnits.FractionalInches),
        new Length("4 1/2\"", LengthUnits.FractionalInches),
        new Length("5\"", LengthUnits.FractionalInches),
        new Length("6\"", LengthUnits.FractionalInches),
        new Length("7\"", LengthUnits.FractionalInches),
        new Length("8\"", LengthUnits.FractionalInches),
        new Length("9\"", LengthUnits.FractionalInches),
        new Length("10\"", LengthUnits.FractionalInches),
        new Length("11\"", LengthUnits.FractionalInches),
        new Length("12\"", LengthUnits.FractionalInches),
        new Length("14\"", LengthUnits.FractionalInches),
        new Length("16\"", LengthUnits.FractionalInches),
        new Length("18\"", LengthUnits.FractionalInches),
        new Length("20\"", LengthUnits.FractionalInches),
        new Length("22\"", LengthUnits.FractionalInches),
        new Length("24\"", LengthUnits.FractionalInches),
        new Length("26\"", LengthUnits.FractionalInches),
        new Length("28\"", LengthUnits.FractionalInches),
        new Length("30\"", LengthUnits.FractionalInches),
        new Length("32\"", LengthUnits.FractionalInches),
        new Length("34\"", LengthUnits.FractionalInches),
        new Length("36\"", LengthUnits.FractionalInches),
        new Length("38\"", LengthUnits.FractionalInches),
        new Length("40\"", LengthUnits.FractionalInches),
        new Length("42\"", LengthUnits.FractionalInches),
        new Length("48\"", LengthUnits.FractionalInches),
        new Length("54\"", LengthUnits.FractionalInches),
        new Length("60\"", LengthUnits.FractionalInches),
        new Length("66\"", LengthUnits.FractionalInches),
        new Length("72\"", LengthUnits.FractionalInches),
        new Length("78\"", LengthUnits.FractionalInches),
        new Length("84\"", LengthUnits.FractionalInches),
        new Length("90\"", LengthUnits.FractionalInches),
        new Length("96\"", LengthUnits.FractionalInches),
        new Length("102\"", LengthUnits.FractionalInches),
        new Length("108\"", LengthUnits.FractionalInches),
        new Length("120\"", LengthUnits.FractionalInches),
        new Length("144\"", LengthUnits.FractionalInches)
      };

    private IEnumerable<Length> _possibleMepSizes;
    public IEnumerable<Length> PossibleMepSizes
    {
      // A null backing field yields the shared defaults; this is the case after the shorter
      // constructor or when null sizes are passed.
      get { return _possibleMepSizes ?? _defaultSizes; }
      private set { _possibleMepSizes = value; }
    }

    public FabSettings(IEnumerable<FabCategoryServicePartMaterials> possibleServicesPartMaterials, IEnumerable<FabConditionCategories> conditionsCategories, IEnumerable<FabCategoryParametersValues> possibleParametersValues, IEnumerable<FabCategory> sizeTypeChangeable, IEnumerable<FabCategory> clampableCategories, IEnumerable<FabCategory> insulationInsertableCategories)
    {
      // These sequences are kept as passed, not copied.
      PossibleServicesPartMaterials = possibleServicesPartMaterials;
      ConditionsCategories = conditionsCategories;
      // ToList takes a snapshot, and a null conditionsCategories makes SelectMany throw.
      PossibleCategories = ConditionsCategories.SelectMany(v => v.PossibleCategories).ToList();
      PossibleParametersValues = possibleParametersValues;
      SizeTypeChangeable = sizeTypeChangeable;
      ClampableCategories = new System.Collections.ObjectModel.ReadOnlyCollection<FabCategory>(clampableCategories.ToList());
      InsulationInsertableCategories = new System.Collections.ObjectModel.ReadOnlyCollection<FabCategory>(insulationInsertableCategories.ToList());
    }

    public FabSettings(IEnumerable<FabCategoryServicePartMaterials> possibleServicesPartMaterials, IEnumerable<FabConditionCategories> conditionsCategories, IEnumerable<FabCategoryParametersValues> possibleParametersValues, IEnumerable<FabCategory> sizeTypeChangeable,
      IEnumerable<FabCategory> clampableCategories, IEnumerable<FabCategory> insulationInsertableCategories, IEnumerable<Length> possibleGalrinixSizes, Length minimalDuctSize)
      : this(possibleServicesPartMaterials, conditionsCategories, possibleParametersValues, sizeTypeChangeable, clampableCategories, insulationInsertableCategories)
    {
      // Runs after the chained constructor, and a null size list leaves PossibleMepSizes on the
      // defaults.
      PossibleMepSizes = possibleGalrinixSizes;
      MinimalDuctSize = minimalDuctSize;
    }

    /// <summary>
    /// Adds missing element from each settings argument and puts them right at the end.
    /// If knowledge of order is required, then you should know what you are doing.
    /// </summary>
    /// <param name="otherSettingsList"></param>
    public void AddRange(IEnumerable<FabSettings> otherSettingsList)
    {
      // Merges one at a time, so each later settings object is matched against the result of the
      // earlier merges, and their order decides where new entries land.
      foreach(FabSettings otherSettings in otherSettingsList)
      {
        Add(otherSettings);
      }
    }

    /// <summary>
    /// Adds missing element from each settings argument and puts them right at the end.
    /// If knowledge of order is required, then you should know what you are doing.
    /// </summary>
    /// <param name="otherSettings"></param>
    public void Add(FabSettings otherSettings)
    {
      //Adding possible PartMaterials of FabServicePartMaterials of FabCategoryServicePartMaterials that are already in the settings
      foreach (var category in PossibleServicesPartMaterials)
      {
        // Categories are matched with Equals, and a category only this instance has keeps its
        // services unchanged.
        FabCategoryServicePartMaterials otherCategory = otherSettings.PossibleServicesPartMaterials.FirstOrDefault(pspm => pspm.Category.Equals(category.Category));
        if (otherCategory == null)
        {
          continue;
        }

        foreach (FabServicePartMaterials service in category.ServicePartMaterials)
        {
          FabServicePartMaterials otherPSPM = otherCategory.ServicePartMaterials.FirstOrDefault(spm => spm.Service.Equals(service.Service));
          if(otherPSPM == null)
          {
            continue;
          }
          // Union keeps this service's materials first, appends the other's unseen ones and drops
          // duplicates, judged by PartMaterial's equality; for example, {m1} with {m1, m2} gives
          // {m1, m2}.
          service.PartMaterials = service.PartMaterials.Union(otherPSPM.PartMaterials).ToList();
        }

        // Services present in both were merged above, and here the services that only the other
        // category has are appended after the existing ones.
        List<FabServicePartMaterials> categoryNewServicePartMaterials = category.ServicePartMaterials.ToList();
        foreach (FabServicePartMaterials otherService in otherCategory.ServicePartMaterials)
        {
          if(category.ServicePartMaterials.FirstOrDefault(spm => spm.Service.Equals(otherService.Service)) == null)
          {
            categoryNewServicePartMaterials.Add(otherService);
          }
        }
        // Replaces the category's collection, while the category object itself is this instance's
        // own, now changed in place.
        category.ServicePartMaterials = categoryNewServicePartMaterials;
      }

      //Adding new FabCategoryServicePartMaterials.
      List<FabCategoryServicePartMaterials> newPossibleServicesPartMaterials = PossibleServicesPartMaterials.ToList();
      // Categories the other settings has and this one lacks are appended whole; for example, this
      // {A} and other {A, B} end as {A, B}, with A's services merged above.
      foreach (var otherCategory in otherSettings.PossibleServicesPartMaterials)
      {
        if (PossibleServicesPartMaterials.FirstOrDefault(pspm => pspm.Category.Equals(otherCategory.Category)) == null)
        {
          newPossibleServicesPartMaterials.Add(otherCategory);
        }
      }
      PossibleServicesPartMaterials = newPossibleServicesPartMaterials;

      //Adding possible FabCategories matching FabConditions, and adding new
      foreach (var condition in ConditionsCategories)
      {
        // Conditions are matched with ==, not Equals as categories are, so the match follows
        // whatever equality that operator gives the condition type.
        FabConditionCategories otherCondition = otherSettings.ConditionsCategories.FirstOrDefault(cc => cc.Condition == condition.Condition);
        if (otherCondition == null)
        {
          continue;
        }
        // For example, condition X with {A} merged with X holding {A, B} yields {A, B}.
        condition.PossibleCategories = condition.PossibleCategories.Union(otherCondition.PossibleCategories).ToList();
      }

      List<FabConditionCategories> newFabConditionCategories = ConditionsCategories.ToList();
      foreach (var otherCondition in otherSettings.ConditionsCategories)
      {
        if (ConditionsCategories.FirstOrDefault(cc => cc.Condition == otherCondition.Condition) == null)
        {
          newFabConditionCategories.Add(otherCondition);
        }
      }
      ConditionsCategories = newFabConditionCategories;

      // Must follow the condition merge so the flattened list includes the merged and newly added
      // categories.
      PossibleCategories = ConditionsCategories.SelectMany(v => v.PossibleCategories).ToList();

      //Get the already defined FabParameterValues, and get the differences FabPrameterValues
      foreach (var category in PossibleParametersValues)
      {
        FabCategoryParametersValues otherCategory = otherSettings.PossibleParametersValues.FirstOrDefault(ppv => ppv.Category.Equals(category.Category));
        if(otherCategory == null)
        {
          continue;
        }

        foreach (FabParameterValues parameter in category.FabParametersValues)
        {
          FabParameterValues otherParameter = otherCategory.FabParametersValues.FirstOrDefault(fpv => fpv.Parameter.Equals(parameter.Parameter));
          if(otherParameter == null)
          {
            continue;
          }
          // Values of a parameter that both categories define are handed to that parameter's
          // AddValues, and how they combine is up to that method.
          parameter.AddValues(otherParameter.LazyPossibleValues);
        }

        List<FabParameterValues> newFabParametersValues = category.FabParametersValues.ToList();
        foreach (var otherParameter in otherCategory.FabParametersValues)
        {
          if(category.FabParametersValues.FirstOrDefault(fpv => fpv.Parameter.Equals(otherParameter.Parameter)) == null)
          {
            newFabParametersValues.Add(otherParameter);
          }
        }
        // Parameters only the other category defines were appended after the existing ones before
        // this replacement.
        category.FabParametersValues = newFabParametersValues;
      }

      List<FabCategoryParametersValues> newPossibleParametersValues = PossibleParametersValues.ToList();
      foreach (var otherCategory in otherSettings.PossibleParametersValues)
      {
        if (PossibleParametersValues.FirstOrDefault(ppv => ppv.Category.Equals(otherCategory.Category)) == null)
        {
          newPossibleParametersValues.Add(otherCategory);
        }
      }
      PossibleParametersValues = newPossibleParametersValues;
      
      // The three category sets become unions, with this instance's order first and then the
      // other's unseen entries.
      SizeTypeChangeable = SizeTypeChangeable.Union(otherSettings.SizeTypeChangeable).ToList();
      ClampableCategories = ClampableCategories.Union(otherSettings.ClampableCategories).ToList();
      InsulationInsertableCategories = InsulationInsertableCategories.Union(otherSettings.InsulationInsertableCategories).ToList();
    }

    public IEnumerable<FabService> GetPossibleServices(FabCategory category)
    {
      FabCategoryServicePartMaterials categoryServicePM = PossibleServicesPartMaterials.FirstOrDefault(pspm => pspm.Category.Equals(category));
      // Returns a new list on each call, or an empty list when no entry matches the category.
      return categoryServicePM?.ServicePartMaterials.Select(spm => spm.Service).ToList() ?? new List<FabService>();
    }

    public IEnumerable<FabParameterValues> GetPossibleParametersValues(FabCategory category)
    {
      FabCategoryParametersValues categoryParametersValues = PossibleParametersValues.FirstOrDefault(ppv => ppv.Category.Equals(category));
      // Follows the same pattern as GetPossibleServices: a new list, or an empty one when
      // unmatched.
      return categoryParametersValues?.FabParametersValues.ToList() ?? new List<FabParameterValues>();
    }

    public IEnumerable<PartMaterial> GetPartMaterials(FabCategory category, IEnumerable<FabService> fabServices)
    {
      IEnumerable<FabServicePartMaterials> possibleServicesPartMaterials = PossibleServicesPartMaterials.FirstOrDefault(pspm => pspm.Category.Equals(category))?.ServicePartMaterials ?? new List<FabServicePartMaterials>();
      // Gathers the part materials of each requested service within the category, then removes
      // repeats; for example, S1 {m1, m2} and S2 {m2, m3} asked for [S1, S2] give [m1, m2, m3],
      // and unknown services or categories add nothing.
      return fabServices.SelectMany(s => possibleServicesPartMaterials.Where(pspm => pspm.Service.Equals(s)).SelectMany(pspm => pspm.PartMaterials)).Distinct().ToList();
    }
  }
}
