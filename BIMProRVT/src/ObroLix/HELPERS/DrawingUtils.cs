/*
 * Makes and finds Revit image types for solid colour swatches, and applies colour and pattern
 * graphic overrides to elements in a view. A colour maps to a fixed PNG name in the temp folder.
 * The colour overload of GetImageType first looks for an existing image type whose name contains
 * that name. Only if none is found does it write a 16x16 PNG (when the file is missing) and import
 * it as a new type. Creating image types and setting overrides change the document, so callers
 * need an open transaction.
 */
using Autodesk.Revit.DB;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace ObroLix.HELPERS
{
  internal static class DrawingUtils
  {

    public static string CalculateImageName(System.Drawing.Color color)
    {
      return DrawingUtils.CalculateImageName((int) color.R, (int) color.G, (int) color.B);
    }

    public static string CalculateImageName(int r, int g, int b)
    {
      // D3 pads each channel to three digits, so colour (5, 120, 255) gives "R005-G120-B255.png".
      return "R" + (r.ToString("D3") + "-G" + g.ToString("D3") + "-B" + b.ToString("D3") + ".png");
    }

    public static ImageType GetImageTypeFromModel(Document doc, string imageFullPath, bool mustBeUsed)
    {
      string _imageName = Path.GetFileNameWithoutExtension(imageFullPath);
      System.Collections.Generic.List<ImageType> imageTypes = new FilteredElementCollector(doc).OfClass(typeof (ImageType)).Cast<ImageType>().ToList<ImageType>();
      System.Collections.Generic.List<ImageType> usedOrAllTypes = new System.Collections.Generic.List<ImageType>();
      if (mustBeUsed)
      {
        foreach (ImageType _imageType in imageTypes)
        {
          // For each type this collects every raster image again, and keeps the type if at least
          // one placed image uses it.
          if (new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_RasterImages).ToElements().ToList<Element>().Where<Element>(image => image.GetTypeId() == _imageType.Id).ToList<Element>().Count > 0)
            usedOrAllTypes.Add(_imageType);
        }
      }
      else
        usedOrAllTypes = imageTypes;
      // Matching is by substring, so the first type whose name contains the file name without its
      // extension wins; returns null when none match.
      return usedOrAllTypes.FirstOrDefault<ImageType>(imageType1 => imageType1.Name.Contains(_imageName));
    }

    public static ImageType GetImageTypeFromPath(Document doc, string imageFullPath)
    {
      ImageTypeOptions options = new ImageTypeOptions(imageFullPath, false, ImageTypeSource.Import);
      return ImageType.Create(doc, options);
    }

    public static void CreateImage(string imageFullPath, System.Drawing.Color color)
    {
      Bitmap bitmap = new Bitmap(16, 16);
      Graphics graphics = Graphics.FromImage(bitmap);
      System.Drawing.SolidBrush solidBrush = new System.Drawing.SolidBrush(color);
      graphics.Clear(color);
      // Clear has already filled the whole bitmap, and the rectangle from (1,1) repaints in the
      // same colour, so the swatch is uniform.
      graphics.FillRectangle(solidBrush, 1, 1, 16, 16);
      graphics.Flush();
      bitmap.Save(imageFullPath, ImageFormat.Png);
    }

    public static ImageType GetImageType(Document doc, System.Drawing.Color color)
    {
      // GetTempPath ends with a directory separator, so plain concatenation yields a full file
      // path.
      string imageFullPath = System.IO.Path.GetTempPath() + DrawingUtils.CalculateImageName(color);
      ImageType imageType = DrawingUtils.GetImageTypeFromModel(doc, imageFullPath, false);
      if (imageType == null)
      {
        if (!File.Exists(imageFullPath))
          DrawingUtils.CreateImage(imageFullPath, color);
        imageType = DrawingUtils.GetImageTypeFromPath(doc, imageFullPath);
      }
      return imageType;
    }

    public static ImageType GetImageType(Document doc, string imageFullPath, bool mustBeUsed)
    {
      ImageType imageType = DrawingUtils.GetImageTypeFromModel(doc, imageFullPath, mustBeUsed);
      // With mustBeUsed set, a failed lookup stays null and nothing is imported; otherwise null is
      // also returned when the file does not exist.
      if (imageType == null && !mustBeUsed)
      {
        if (!File.Exists(imageFullPath))
          return null;
        imageType = DrawingUtils.GetImageTypeFromPath(doc, imageFullPath);
      }
      return imageType;
    }

    public static Element GetFirstInstance(this ImageType imageType, Document doc)
    {
      FilteredElementCollector elementCollector = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_RasterImages);
      // Returns the first placed raster image of this type, or null if there is none.
      return elementCollector?.ToElements()?.FirstOrDefault<Element>(x => x.GetTypeId() == imageType.Id);
    }

            public static void PaintElement(
              FillPatternElement pattern,
              Autodesk.Revit.DB.Color color,
              ElementId elementId,
              View view,
              Document doc)
            {
                Autodesk.Revit.DB.Color black = new Autodesk.Revit.DB.Color((byte)0, (byte)0, (byte)0);
                OverrideGraphicSettings overrideGraphicSettings = new OverrideGraphicSettings();
                // Black (0,0,0) skips every setter, so an empty override is applied, which
                // replaces any existing overrides on the element.
                if ((int)color.Red > 0 || (int)color.Green > 0 || (int)color.Blue > 0)
                {
                    // From sub-version 2018.2 on, projection lines are drawn black rather than in
                    // the fill colour.
                    if (ObroLix.HELPERS.Application.FabPro1.RevitSubVersionNumber >= 2018.2)
                        overrideGraphicSettings.SetProjectionLineColor(black);
                    else
                        overrideGraphicSettings.SetProjectionLineColor(color);
                    overrideGraphicSettings.SetSurfaceForegroundPatternColor(color);
                    overrideGraphicSettings.SetCutForegroundPatternColor(color);
                    overrideGraphicSettings.SetSurfaceForegroundPatternId(pattern.Id);
                    overrideGraphicSettings.SetCutForegroundPatternId(pattern.Id);
                    overrideGraphicSettings.SetSurfaceForegroundPatternVisible(true);
                    overrideGraphicSettings.SetCutForegroundPatternVisible(true);
                    // Surfaces are shown at 10 percent transparency.
                    overrideGraphicSettings.SetSurfaceTransparency(10);
                }
                Element element = doc.GetElement(elementId);
                if (element is FamilyInstance)
                {
                    // Nested sub-components get the same settings before the parent element
                    // itself.
                    foreach (ElementId subComponentId in (element as FamilyInstance).GetSubComponentIds())
                        view.SetElementOverrides(subComponentId, overrideGraphicSettings);
                }
                view.SetElementOverrides(elementId, overrideGraphicSettings);
            }
  }
}
