using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.FabricationServices
{
  /// <summary>
  /// A fabrication item (category, service, part material) known by its id and name. Two items are
  /// equal when they are of the same kind and have the same id and name.
  /// </summary>
  public abstract class FabDataModel
  {
    protected FabDataModel(int id, string name)
    {
      Id = id;
      Name = name;
    }

    public int Id { get; }
    public string Name { get; }

    public abstract FabDataModel Clone();

    public override bool Equals(object obj)
    {
      return obj is FabDataModel other && other.GetType() == GetType() && other.Id == Id && other.Name == Name;
    }

    public override int GetHashCode()
    {
      return (GetType(), Id, Name).GetHashCode();
    }

    public override string ToString() => Name;
  }

  public class FabCategory : FabDataModel
  {
    public FabCategory(int id, string name) : base(id, name)
    {}

    public override FabDataModel Clone() => new FabCategory(Id, Name);
  }

  public class FabService : FabDataModel
  {
    public FabService(int id, string name, string abbreviation) : base(id, name)
    {
      Abbreviation = abbreviation;
    }

    public string Abbreviation { get; }

    public override FabDataModel Clone() => new FabService(Id, Name, Abbreviation);
  }

  /// <summary>
  /// The part materials one service uses in a category.
  /// </summary>
  public class FabServicePartMaterials
  {
    public FabServicePartMaterials(FabService service, IEnumerable<PartMaterial> partMaterials)
    {
      Service = service;
      PartMaterials = partMaterials;
    }

    public FabService Service { get; }
    public IEnumerable<PartMaterial> PartMaterials { get; set; }
  }

  /// <summary>
  /// The services, with their part materials, that have parts in a category.
  /// </summary>
  public class FabCategoryServicePartMaterials
  {
    public FabCategoryServicePartMaterials(FabCategory category, IEnumerable<FabServicePartMaterials> servicePartMaterials)
    {
      Category = category;
      ServicePartMaterials = servicePartMaterials;
    }

    public FabCategory Category { get; }
    public IEnumerable<FabServicePartMaterials> ServicePartMaterials { get; set; }
  }

  /// <summary>
  /// The categories a kind of rule condition can apply to.
  /// </summary>
  public class FabConditionCategories
  {
    public FabConditionCategories(Rules.ConditionsTypes condition, IEnumerable<FabCategory> possibleCategories)
    {
      Condition = condition;
      PossibleCategories = possibleCategories;
    }

    public Rules.ConditionsTypes Condition { get; }
    public IEnumerable<FabCategory> PossibleCategories { get; set; }
  }

  /// <summary>
  /// A parameter that rule conditions can test. Shared parameters carry their GUID, others null.
  /// Equal when id, name and GUID are equal.
  /// </summary>
  public class FabParameter
  {
    public FabParameter(int id, string name, string guid)
    {
      Id = id;
      Name = name;
      Guid = guid;
    }

    public int Id { get; }
    public string Name { get; }
    public string Guid { get; }

    public override bool Equals(object obj)
    {
      return obj is FabParameter other && other.Id == Id && other.Name == Name && other.Guid == Guid;
    }

    public override int GetHashCode() => (Id, Name, Guid).GetHashCode();

    public override string ToString() => Name;
  }

  /// <summary>
  /// One value a parameter takes in the model, with its display text. Equal when the values are equal.
  /// </summary>
  public class FabParameterValue
  {
    public FabParameterValue(object value, string displayValue)
    {
      Value = value;
      DisplayValue = displayValue;
    }

    public object Value { get; }
    public string DisplayValue { get; }

    public override bool Equals(object obj)
    {
      return obj is FabParameterValue other && Equals(other.Value, Value);
    }

    public override int GetHashCode() => Value?.GetHashCode() ?? 0;

    public override string ToString() => DisplayValue;
  }

  /// <summary>
  /// A parameter and the values it takes in the model, read when first needed.
  /// </summary>
  public class FabParameterValues
  {
    public FabParameterValues(FabParameter parameter, Lazy<IEnumerable<FabParameterValue>> possibleValues)
    {
      Parameter = parameter;
      LazyPossibleValues = possibleValues;
    }

    public FabParameter Parameter { get; }
    public Lazy<IEnumerable<FabParameterValue>> LazyPossibleValues { get; private set; }
    public IEnumerable<FabParameterValue> PossibleValues => LazyPossibleValues.Value;

    /// <summary>
    /// Adds the other values not held yet, after the current ones; neither side is read before
    /// <see cref="PossibleValues"/> is.
    /// </summary>
    public void AddValues(Lazy<IEnumerable<FabParameterValue>> otherValues)
    {
      var currentValues = LazyPossibleValues;
      LazyPossibleValues = new Lazy<IEnumerable<FabParameterValue>>(() => currentValues.Value.Union(otherValues.Value).ToList());
    }
  }

  /// <summary>
  /// The parameters, with their values, of a category.
  /// </summary>
  public class FabCategoryParametersValues
  {
    public FabCategoryParametersValues(FabCategory category, IEnumerable<FabParameterValues> fabParametersValues)
    {
      Category = category;
      FabParametersValues = fabParametersValues;
    }

    public FabCategory Category { get; }
    public IEnumerable<FabParameterValues> FabParametersValues { get; set; }
  }
}
