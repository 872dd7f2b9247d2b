using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace BradeLia.Revit.FabricationServices
{
  /// <summary>
  /// Wraps the document's FabricationConfiguration and reads services, palettes, buttons and part
  /// materials by id or by name.
  /// </summary>
  public class FabricationServicesManager
  {
    private FabricationConfiguration _fabConfig;

    public FabricationServicesManager(Document document)
    {
      _fabConfig = FabricationConfiguration.GetFabricationConfiguration(document);
    }

    public IEnumerable<FabricationService> GetServices()
    {
      return _fabConfig.GetAllLoadedServices().ToList();
    }

    public FabricationService GetService(string name)
    {
      // Matches the name exactly and case-sensitively; the result is null when no loaded service
      // has that name.
      return GetServices().FirstOrDefault(s => s.Name.Equals(name));
    }

    public FabricationService GetService(int id)
    {
      return _fabConfig.GetService(id);
    }

    public IEnumerable<int> GetAllPartMaterialsIds()
    {
      // A null part asks the configuration for every part material, not one part's materials.
      return _fabConfig.GetAllMaterials(null);
    }

    /// <summary>
    /// Get all part material ids from multiple parts.
    /// </summary>
    /// <param name="parts">Parts to get part materials from.</param>
    /// <returns>A distinct list of part materials ids.</returns>
    public IEnumerable<int> GetPartMaterialsIds(IEnumerable<FabricationPart> parts)
    {
      return parts.SelectMany(part => GetPartMaterialsIds(part)).Distinct().ToList();
    }

    /// <summary>
    /// Get all part material ids from one part.
    /// </summary>
    /// <param name="part">Part to get part materials from.</param>
    /// <returns>A list of part materials ids.</returns>
    public IEnumerable<int> GetPartMaterialsIds(FabricationPart part)
    {
      return _fabConfig.GetAllMaterials(part);
    }

    /// <summary>
    /// Get all part material names from multiple parts.
    /// </summary>
    /// <param name="parts">Parts to get part materials from.</param>
    /// <returns>A distinct list of part materials including group name and material name.</returns>
    public IEnumerable<string> GetPartMaterials(IEnumerable<FabricationPart> parts)
    {
      // Distinct works on the formatted "group: name" strings, so two ids that format to the same
      // text collapse into one entry.
      return parts.SelectMany(part => GetPartMaterials(part)).Distinct().ToList();
    }

    /// <summary>
    /// Get all part material names from one part.
    /// </summary>
    /// <param name="part">Part to get part materials from.</param>
    /// <returns>A list of part materials including group name and material name.</returns>
    public IEnumerable<string> GetPartMaterials(FabricationPart part)
    {
      return GetPartMaterialsIds(part).Select(pmId => GetPartMaterial(pmId)).ToList();
    }

    public Dictionary<int, string> GetAllPalettes(string serviceName)
    {
      // The name overloads yield a null service for an unknown name, and the palette and button
      // helpers then read from that null service.
      return getAllPalettes(GetService(serviceName));
    }

    public Dictionary<int, string> GetAllPalettes(int serviceId)
    {
      return getAllPalettes(GetService(serviceId));
    }

    public IEnumerable<FabricationServiceButton> GetAllButtons(string serviceName)
    {
      return getAllButtons(GetService(serviceName));
    }

    public IEnumerable<FabricationServiceButton> GetAllButtons(int serviceId)
    {
      return getAllButtons(GetService(serviceId));
    }

    public IEnumerable<FabricationServiceButton> GetButtons(string serviceName, int palette)
    {
      return getButtons(GetService(serviceName), palette);
    }

    public IEnumerable<FabricationServiceButton> GetButtons(int serviceId, int palette)
    {
      return getButtons(GetService(serviceId), palette);
    }

    public IEnumerable<FabricationServiceButton> GetButtons(string serviceName, string palette)
    {
      return getButtons(GetService(serviceName), palette);
    }

    public IEnumerable<FabricationServiceButton> GetButtons(int serviceId, string palette)
    {
      return getButtons(GetService(serviceId), palette);
    }

    /// <summary>
    /// Get the part material name from the part material id.
    /// </summary>
    /// <param name="id">Id of the part material.</param>
    /// <returns>The part material name as used in the UI, including group name and material name.</returns>
    public string GetPartMaterial(int id)
    {
      string materialName = _fabConfig.GetMaterialName(id);
      string materialGroup = _fabConfig.GetMaterialGroup(id);
      // With a group, the result reads like "Group: Material"; without one, only the material name
      // is returned.
      return !string.IsNullOrEmpty(materialGroup) ? materialGroup + ": " + materialName : materialName;
    }

    public static FabricationServiceButton getButton(FabricationService service, int palette, string buttonName)
    {
      return getButtons(service, palette).FirstOrDefault(b => b.Name.Equals(buttonName));
    }

    public static FabricationServiceButton getButton(FabricationService service, string palette, string buttonName)
    {
      return getButtons(service, palette).FirstOrDefault(b => b.Name.Equals(buttonName));
    }

    private static Dictionary<int, string> getAllPalettes(FabricationService service)
    {
      var palettes = new Dictionary<int, string>();
      // Palette keys are the zero-based indices 0 to PaletteCount - 1, which the button lookups
      // take as the palette argument.
      for (int p = 0; p < service.PaletteCount; p++)
      {
        palettes.Add(p, service.GetPaletteName(p));
      }
      return palettes;
    }

    private static IEnumerable<FabricationServiceButton> getAllButtons(FabricationService service)
    {
      var buttons = new List<FabricationServiceButton>();
      for (int p = 0; p < service.PaletteCount; p++)
      {
        buttons.AddRange(getButtons(service, p));
      }
      return buttons;
    }

    private static IEnumerable<FabricationServiceButton> getButtons(FabricationService service, string palette)
    {
      // If no palette has this name, an empty list is returned.
      int? key = getAllPalettes(service).Where(p => p.Value.Equals(palette)).Select(p => (int?)p.Key).FirstOrDefault();
      return key.HasValue ? getButtons(service, key.Value) : Enumerable.Empty<FabricationServiceButton>();
    }

    private static IEnumerable<FabricationServiceButton> getButtons(FabricationService service, int palette)
    {
      var buttons = new List<FabricationServiceButton>();
      // The count is read once before the loop, not on every iteration.
      for (int b = 0, buttonsCount = service.GetButtonCount(palette); b < buttonsCount; b++)
      {
        buttons.Add(service.GetButton(palette, b));
      }
      return buttons;
    }
  }
}
