/*
 * Applies and clears per-element graphic overrides in a Revit view and writes the chosen colours
 * back into element parameters. Strip resets overrides to defaults, and ShowSpooled paints
 * assembly members blue and loose elements red. Color and ColorServices each build a static lookup
 * first, then set overrides and call setColorParameters inside a transaction that they open only
 * when the document is not already modifiable. GetOverrideGraphicSettings turns one ColorSelection
 * into override settings and is shared by every colouring path. The two static maps hold state
 * between calls, and each is cleared and rebuilt at the start of the method that uses it.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Application;
using ObroLix.HELPERS.Parameters;
using ObroLix.BRADELIA.WPF;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData;
using ZalraVel;
using Revit_Core.Controllers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Revit_Core.Utilities
{
    internal static class GraphicUtils_Revit
    {
        internal static Document Document;
        /// <summary>
        /// Keyed by the ColorSelection object itself; getColorSelectionMap rebuilds it on each
        /// Color call, and Color reads it afterwards to find the settings for a matched selection.
        /// </summary>
        internal static Dictionary<ColorSelection, OverrideGraphicSettings> ColorSelectionMap = new Dictionary<ColorSelection, OverrideGraphicSettings>();
        /// <summary>
        /// Service name to the elements in that service; getColorServiceMap rebuilds it on each
        /// ColorServices call, and elements with an empty service name are left out.
        /// </summary>
        internal static Dictionary<string, List<Element>> ColorServiceMap = new Dictionary<string, List<Element>>();

        /// <summary>
        /// Resets view overrides on the given elements and on their dependents in the categories
        /// from ConnectorData_Revit.DisallowedTraversalCategoryIds, and returns every id it reset;
        /// if the view does not allow overrides it changes nothing and returns an empty list.
        /// </summary>
        internal static List<ElementId> Strip(View view, List<Element> elements)
        {
            var _strippedElementIds = new List<ElementId>();

            if (view.AreGraphicsOverridesAllowed())
            {
                // A freshly constructed OverrideGraphicSettings carries no overrides, so applying
                // it returns each element to the view's normal look.
                var _emptySettings = new OverrideGraphicSettings();

                // Each stored category value is cast to BuiltInCategory and wrapped in its own
                // category filter, so the OR filter below matches a dependent in any of those
                // categories.
                var _categoryFilter = ConnectorData_Revit.DisallowedTraversalCategoryIds.Select(category => new ElementCategoryFilter((BuiltInCategory)category)).Cast<ElementFilter>().ToList();

                var _logicalOrFilter = new LogicalOrFilter(_categoryFilter.ToList());

                foreach (var e in elements)
                {
                    if (e != null && e.IsValidObject)
                    {
                        // Dependents are added before their host; an id reached from several hosts
                        // is added more than once, so the returned list can hold duplicates.
                        e.GetDependentElements(_logicalOrFilter).ToList().ForEach(eleId =>
                        {
                            _strippedElementIds.Add(eleId);
                        });

                        _strippedElementIds.Add(e.Id);
                    }
                }

                _strippedElementIds.ForEach(eleId =>
                {
                    view.SetElementOverrides(eleId, _emptySettings);
                });
            }

            return _strippedElementIds;
        }

        internal static void ShowSpooled(Document doc, View view, List<Element> elements)
        {
            // Elements are split by assembly membership: a non-invalid AssemblyInstanceId counts
            // as spooled.
            var spooledElements = elements.Where(p => p.AssemblyInstanceId != null && p.AssemblyInstanceId != ElementId.InvalidElementId).ToList();
            var unspooledElements = elements.Where(p => p.AssemblyInstanceId == null || p.AssemblyInstanceId == ElementId.InvalidElementId).ToList();

            // First() throws if the document has no solid fill pattern, before any override is
            // set.
            var solidFillPattern = new FilteredElementCollector(doc).OfClass(typeof(FillPatternElement)).OfType<FillPatternElement>().Where(p => p.GetFillPattern().IsSolidFill).ToList().First();

            // Red marks elements outside any assembly and blue marks assembly members; both
            // override lines and surfaces with no transparency.
            var unspooledOverrides = GetOverrideGraphicSettings(new ColorSelection { Identifier = "Default Red Color", ColorValue = System.Drawing.Color.Red, ColorLines = true, ColorSurface = true, Transparency = 0, IsSelected = true }, solidFillPattern);
            var spooledOverrides = GetOverrideGraphicSettings(new ColorSelection { Identifier = "Default Blue Color", ColorValue = System.Drawing.Color.Blue, ColorLines = true, ColorSurface = true, Transparency = 0, IsSelected = true }, solidFillPattern);

            if (view.AreGraphicsOverridesAllowed())
            {
                foreach (var ele in spooledElements)
                {
                    if (ele != null && ele.IsValidObject)
                        view.SetElementOverrides(ele.Id, spooledOverrides);
                }

                foreach (var ele in unspooledElements)
                {
                    if (ele != null && ele.IsValidObject)
                        view.SetElementOverrides(ele.Id, unspooledOverrides);
                }
            }
        }

        /// <summary>
        /// Colours assemblies whose type name ends in a selection's identifier and returns the ids
        /// of the assemblies coloured, or null if anything throws.
        /// </summary>
        internal static List<ElementId> Color(
            Document doc,
            ColorCommand commandTitle,
            View view,
            IEnumerable<ElementId> elementIds,
            List<ColorSelection> colorSelections)
        {
            var title = commandTitle.GetDescription();
            // The progress maximum of 2 matches the two Increment calls below.
            var progressForm = new ProgressForm(title,
                title + Environment.NewLine, 2, false, true, false);

            var _coloredElementIds = new List<ElementId>();
            using (var trans = new Transaction(doc, title))
            {
                // When the caller already holds an open transaction the document is modifiable, so
                // this one is never started and the HasStarted checks leave commit or rollback to
                // that caller.
                if (!doc.IsModifiable)
                {
                    trans.Start();
                }
                try
                {
                    // FirstOrDefault gives null when no solid fill exists;
                    // GetOverrideGraphicSettings reads its Id only for selections with
                    // ColorSurface set.
                    var solidFillPattern = new FilteredElementCollector(doc).OfClass(typeof(FillPatternElement))
                    .Cast<FillPatternElement>().FirstOrDefault(fpe => fpe.GetFillPattern().IsSolidFill);

                    // Builds the override settings for each selection once, so every member of
                    // every matching assembly reuses the same settings object.
                    colorSelections.getColorSelectionMap(solidFillPattern);

                    progressForm.Increment();

                    foreach (var eleId in elementIds)
                    {
                        AssemblyInstance insideAssemblyInstance;
                        var assembly = doc.GetElement(eleId); // if item is spooled
                        if (assembly is AssemblyInstance)
                        {
                            insideAssemblyInstance = assembly as AssemblyInstance;

                            if (insideAssemblyInstance != null && insideAssemblyInstance.IsValidObject)
                            {
                                // The key is only the last character of the assembly type name, so
                                // a type named "Spool-B" matches a selection whose Identifier is
                                // "B".
                                var _spoolIdString = insideAssemblyInstance.AssemblyTypeName.Substring(insideAssemblyInstance.AssemblyTypeName.Length - 1);

                                var colorSelection = colorSelections.FirstOrDefault(p => p.Identifier.Equals(_spoolIdString));

                                if (colorSelection != null && ColorSelectionMap.ContainsKey(colorSelection))
                                {
                                    var overrideSettings = ColorSelectionMap[colorSelection];
                                    if (overrideSettings != null)
                                    {
                                        // A selection that asks for no line colour, no surface
                                        // colour and no transparency leaves the assembly unchanged
                                        // and out of the returned list.
                                        if (colorSelection.ColorLines || colorSelection.ColorSurface || colorSelection.Transparency > 0)
                                        {
                                            if (overrideSettings != null)
                                            {
                                                foreach (var memberId in insideAssemblyInstance.GetMemberIds())
                                                {
                                                    view.SetElementOverrides(memberId, overrideSettings);
                                                }
                                            }

                                            // Passes the assembly, so for commands other than the
                                            // service ones its Image and spool colour parameters
                                            // are written as well as those of its members.
                                            setColorParameters(doc, colorSelection, commandTitle, insideAssemblyInstance);

                                            // The returned list holds assembly ids, not the member
                                            // ids whose overrides were set.
                                            _coloredElementIds.Add(eleId);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    progressForm.Increment();

                    if (trans.HasStarted())
                    {
                        trans.Commit();
                    }
                }
                catch (Exception ex)
                {
                    if (trans.HasStarted())
                    {
                        trans.RollBack();
                    }
                    progressForm.Close();
                    // A null result is how callers learn that the operation failed and was rolled
                    // back.
                    _coloredElementIds = null;
                    Log.Instance.Error(ex);
                }
            }
            progressForm.Close();
            return _coloredElementIds;
        }

        /// <summary>
        /// Colours elements by service name: each selection's Identifier is matched against a
        /// service name, and each element found gets that selection's overrides and colour
        /// parameters; afterwards each assembly takes the colour of the service with the most
        /// members in it.
        /// </summary>
        internal static List<ElementId> ColorServices(
            Document doc,
            ColorCommand commandTitle,
            View view,
            IEnumerable<ElementId> elementIds,
            List<ColorSelection> colorSelections)
        {
            var title = commandTitle.GetDescription();
            // The maximum is one step for building the map, one per selection that matches a
            // service, and one for the assembly pass.
            var progressForm = new ProgressForm(title,
                title + ": " + Environment.NewLine, colorSelections.Count + 2, false, true, false);

            var _coloredElementIds = new List<ElementId>();

            // The service map is built before the transaction, so a failure here propagates to the
            // caller instead of being logged.
            getColorServiceMap(elementIds.ToList(), doc);
            progressForm.Increment();

            using (var trans = new Transaction(doc, commandTitle.GetDescription() ?? ""))
            {
                if (!doc.IsModifiable)
                {
                    trans.Start();
                }
                try
                {
                    var solidFillPattern = new FilteredElementCollector(doc).OfClass(typeof(FillPatternElement))
                    .Cast<FillPatternElement>().Where(p => p.GetFillPattern().IsSolidFill).ToList().First();

                    var assemblyIdColorCounts = new Dictionary<ElementId, Dictionary<string, int>>();
                    foreach (var colorSelection in colorSelections)
                    {
                        // Settings are built for every selection, including those that match no
                        // service and are then skipped.
                        var overrideSettings = GetOverrideGraphicSettings(colorSelection, solidFillPattern);

                        if (ColorServiceMap.ContainsKey(colorSelection.Identifier))
                        {

                            var elements = ColorServiceMap[colorSelection.Identifier];

                            foreach (var ele in elements)
                            {
                                view.SetElementOverrides(ele.Id, overrideSettings);

                                setColorParameters(doc, colorSelection, commandTitle, null, ele);

                                // Only elements inside an assembly are tallied; the tally is per
                                // assembly and per identifier, so an assembly holding three
                                // "Supply" elements and one "Return" element ends with counts 3
                                // and 1.
                                if (ele.AssemblyInstanceId != ElementId.InvalidElementId)
                                {

                                    if (colorSelection.Identifier == null)
                                        continue;

                                    if (assemblyIdColorCounts.ContainsKey(ele.AssemblyInstanceId))
                                    {
                                        var assemblyColorCount = assemblyIdColorCounts[ele.AssemblyInstanceId];
                                        if (assemblyColorCount.ContainsKey(colorSelection.Identifier))
                                        {
                                            assemblyColorCount[colorSelection.Identifier]++;
                                        }
                                        else
                                        {
                                            assemblyColorCount.Add(colorSelection.Identifier, 1);
                                        }
                                    }
                                    else
                                    {
                                        assemblyIdColorCounts.Add(ele.AssemblyInstanceId, new Dictionary<string, int> { { colorSelection.Identifier, 1 } });
                                    }
                                }
                                // Every matched element is returned, whether or not it belongs to
                                // an assembly.
                                _coloredElementIds.Add(ele.Id);
                            }

                            progressForm.Increment();
                        }
                    }

                    // Each assembly takes the colour of the selection with the most of its
                    // elements; ties go to the selection counted first.
                    foreach (var assemblyIdCount in assemblyIdColorCounts)
                    {
                        // With counts Supply 3 and Return 1, OrderByDescending puts Supply first,
                        // so the assembly gets the Supply colour.
                        var topIdentifier = assemblyIdCount.Value.OrderByDescending(p => p.Value).First().Key;
                        var topSelection = colorSelections.FirstOrDefault(p => p.Identifier == topIdentifier);
                        if (topSelection != null)
                        {
                            // A one-entry dictionary is passed, so setColorParameters writes only
                            // this assembly's parameters.
                            setColorParameters(doc, topSelection, commandTitle, null, null,
                                new Dictionary<ElementId, Dictionary<string, int>> { { assemblyIdCount.Key, assemblyIdCount.Value } });
                        }
                    }

                    progressForm.Increment();

                    if (trans.HasStarted())
                    {
                        trans.Commit();
                    }
                }
                catch (Exception ex)
                {
                    if (trans.HasStarted())
                    {
                        trans.RollBack();
                    }

                    Log.Instance.Error(ex);
                    progressForm.Close();
                    // ServiceColorsJson is set to null on both the failure and the success exit.
                    FabPro1.ServiceColorsJson = null;
                    return null;
                }
            }
            progressForm.Close();
            FabPro1.ServiceColorsJson = null;
            return _coloredElementIds;
        }

        /// <summary>
        /// When two entries are equal as dictionary keys, only the first is added, and later ones
        /// reuse its settings.
        /// </summary>
        private static void getColorSelectionMap(this List<ColorSelection> colorSelections, FillPatternElement fillPatternElement)
        {
            ColorSelectionMap.Clear();
            foreach (var colorSelection in colorSelections)
            {
                if (!ColorSelectionMap.ContainsKey(colorSelection))
                {
                    var overrideSettings = GetOverrideGraphicSettings(colorSelection, fillPatternElement);
                    ColorSelectionMap.Add(colorSelection, overrideSettings);
                }
            }
        }
        /// <summary>
        /// Groups valid elements by the service name from ElementUtils.GetElementServiceName; ids
        /// that resolve to nothing, invalid elements and empty names are skipped.
        /// </summary>
        private static void getColorServiceMap(this List<ElementId> elements, Document doc)
        {
            ColorServiceMap.Clear();
            foreach (var eleId in elements)
            {
                var ele = doc.GetElement(eleId);

                if (ele != null && ele.IsValidObject)
                {
                    var serviceName = ElementUtils.GetElementServiceName(ele, doc);

                    if (serviceName == string.Empty)
                    {
                        continue;
                    }
                    if (ColorServiceMap.ContainsKey(serviceName))
                    {
                        ColorServiceMap[serviceName].Add(ele);
                    }
                    else
                    {
                        ColorServiceMap.Add(serviceName, new List<Element> { ele });
                    }
                }
            }
        }

        private static OverrideGraphicSettings GetOverrideGraphicSettings(ColorSelection colorSelection, FillPatternElement solidFillPattern)
        {
            // Only R, G and B are copied; the alpha of ColorValue is dropped because Revit colours
            // have no alpha.
            var color = new Autodesk.Revit.DB.Color(colorSelection.ColorValue.R, colorSelection.ColorValue.G, colorSelection.ColorValue.B);

            OverrideGraphicSettings overrideSettings = new OverrideGraphicSettings();
            if (colorSelection.ColorLines)
            {
                // Line colouring affects projection lines only; cut lines keep their usual colour.
                overrideSettings.SetProjectionLineColor(color);
            }
            if (colorSelection.ColorSurface)
            {
                // Surface colouring paints both the projected and the cut faces with the solid
                // pattern in the chosen colour, so solidFillPattern must be non-null here.
                overrideSettings.SetSurfaceForegroundPatternColor(color);
                overrideSettings.SetCutForegroundPatternColor(color);
                overrideSettings.SetSurfaceForegroundPatternId(solidFillPattern.Id);
                overrideSettings.SetCutForegroundPatternId(solidFillPattern.Id);
                overrideSettings.SetSurfaceForegroundPatternVisible(true);
                overrideSettings.SetCutForegroundPatternVisible(true);
            }
            // Zero means no transparency override, and any positive value is passed to Revit as it
            // is.
            if (colorSelection.Transparency > 0)
            {
                overrideSettings.SetSurfaceTransparency(colorSelection.Transparency);
            }
            return overrideSettings;
        }

        /// <summary>
        /// Writes the colour into shared parameters; which elements get written depends on the
        /// command and on which of the three optional targets the caller passes.
        /// </summary>
        private static void setColorParameters(
            Document document, ColorSelection colorSelection, ColorCommand command, AssemblyInstance assemblyInstance = null, Element element = null, Dictionary<ElementId, Dictionary<string, int>> assemblyIdColorCounts = null)
        {
            var drawnColor = colorSelection.ColorValue;
            if (command.Equals(ColorCommand.ColorServices) || command.Equals(ColorCommand.SpoolSheetColorServices))
            {
                // Color.Name gives the known colour name where there is one, such as "Red", and
                // otherwise the hexadecimal ARGB value.
                var argbColorName = drawnColor.Name;
                // Alpha is always written as 255; for Color.Red this string is
                // {"A":255,"R":255,"G":0,"B":0}.
                var argbColorString = "{\"A\":255,\"R\":" + colorSelection.ColorValue.R + ",\"G\":" + colorSelection.ColorValue.G + ",\"B\":" + colorSelection.ColorValue.B + "}";
                // A single element is written only when no assembly is passed, which is how the
                // per-element calls in ColorServices reach this branch.
                if (assemblyInstance == null && element != null)
                {
                    ParameterHelpers.SetParameterValue(element.get_Parameter(PropDefs.BIMPro.m_service_color_argb.Guid), argbColorString, argbColorString, true);
                    ParameterHelpers.SetParameterValue(element.get_Parameter(PropDefs.BIMPro.m_service_color_name.Guid), argbColorName, argbColorName, true);
                }
                // In the service branch this pass is used for the assembly tally, writing the same
                // colour to each assembly whose id is a key here.
                if (assemblyIdColorCounts != null && assemblyIdColorCounts.Any())
                {
                    foreach (var assemblyIdCount in assemblyIdColorCounts)
                    {
                        var assemblyElement = document.GetElement(assemblyIdCount.Key) as AssemblyInstance;
                        if (assemblyElement != null && assemblyElement.IsValidObject)
                        {
                            ParameterHelpers.SetParameterValue(assemblyElement.get_Parameter(PropDefs.BIMPro.m_service_color_argb.Guid), argbColorString, argbColorString, true);
                            ParameterHelpers.SetParameterValue(assemblyElement.get_Parameter(PropDefs.BIMPro.m_service_color_name.Guid), argbColorName, argbColorName, true);
                        }
                    }
                }
            }
            else
            {
                // For the other commands an image type for the colour comes from DrawingUtils, and
                // its id is stored in the assembly's "Image" parameter with its name as the
                // display value.
                var imageType = DrawingUtils.GetImageType(document, drawnColor);

                ParameterHelpers.SetParameterValue(assemblyInstance.LookupParameter("Image"), imageType.Id, imageType.Name, true);

                var argbColorString = "{\"A\":255,\"R\":" + colorSelection.ColorValue.R + ",\"G\":" + colorSelection.ColorValue.G + ",\"B\":" + colorSelection.ColorValue.B + "}";

                ParameterHelpers.SetParameterValue(assemblyInstance.get_Parameter(PropDefs.BIMPro.m_spool_color.Guid), argbColorString, argbColorString, true);
                // The same colour string goes to the assembly and to each valid member, so the
                // members' spool colour matches the assembly's.
                foreach (var memberId in assemblyInstance.GetMemberIds())
                {
                    var memberElement = document.GetElement(memberId);
                    if (memberElement != null && memberElement.IsValidObject)
                    {
                        ParameterHelpers.SetParameterValue(memberElement.get_Parameter(PropDefs.BIMPro.m_spool_color.Guid), argbColorString, argbColorString, true);
                    }
                }
            }
        }
    }
}
