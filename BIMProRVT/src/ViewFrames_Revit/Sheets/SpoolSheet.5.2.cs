/*
 * Lays out a spool assembly's Revit sheet: it finds the sheet, reads its title block into a grid
 * of cells, places the logo, and fills title block parameters. The static Read methods attach the
 * sheet, the assembly's elements and their FabPro objects to a SpoolSheet instance. ReadTitleblock
 * then builds SheetGrid, which SetTitleblockUsedCells and SetLogoLocation use to mark cells as
 * taken. So Sheet, Titleblock and SheetGrid must be set before those calls.
 * SetTitleblockParameters either places and fills the BIMPro spool-data family or copies values
 * through the user's parameter maps. Failures in the public setters are logged and added to
 * ErrorMessages rather than thrown.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Application;
using ObroLix.HELPERS.Families;
using ObroLix.HELPERS.Parameters;
using ObroLix.HELPERS.Sheets;
using ObroLix.Spools;
using BradeLia.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ObroLix.ProjectManagement;
using BradeLia.Data;
using BradeLia.Maths.Units;
using BradeLia.Common.Enumerations;
using BradeLia.Controllers;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit;
using BradeLia.Revit.ElementDistillation;
using Creation;
using Elements;
namespace ViewFrames_Revit.Sheets
{
    internal partial class SpoolSheet
    {
        /// <summary>
        /// Returns a fixed placement point, in sheet coordinates, for the spool-data family that
        /// setBimProTitleblockParameters creates. There is one hard-coded point per title block
        /// size, and any size not listed falls through to XYZ.Zero.
        /// </summary>
        private XYZ getBimProSpoolDataCoord(SpoolSheetSettings settings)
        {
            switch (settings.UserSizeSelect)
            {

                case TitleBlockSize.EightByEleven:
                    return new XYZ(0.303124999999999, 0.001041666667, 0);
                case TitleBlockSize.ElevenBySeventeen:
                    return new XYZ(0.54270833333333, 0.001041666667, 0);
                case TitleBlockSize.EighteenByTwentyfour:
                    // Unlike the other sizes, this case uses a Y of 0 instead of the small shared
                    // offset.
                    return new XYZ(0.790016666666667, 0, 0);
                case TitleBlockSize.TwentyfourByThirtysix:
                    return new XYZ(1.19395833333333, 0.001041666667, 0);
                case TitleBlockSize.ThirtyByFourtytwo:
                    return new XYZ(1.4066, 0.001041666667, 0);
                // Uses the same point as ThirtyByFourtytwo.
                case TitleBlockSize.ThirtySixByFourtyEight:
                    return new XYZ(1.4066, 0.001041666667, 0);
            }
            return XYZ.Zero;
        }
        /// <summary>
        /// Computes the vector that SetLogoLocation passes to Logo.Location.Move, which shifts the
        /// logo by that vector. X is a fixed per-size base plus half the logo width. Y is yy plus
        /// half the height, plus padding when the logo is shorter than the size's minimum height.
        /// It returns null when there is no logo and XYZ.Zero for an unlisted size.
        /// </summary>
        private XYZ getBimProLogoCoord(SpoolSheetSettings settings)
        {
            if (Logo == null)
                return null;

            Document document = Sheet.Document;

            // Shared vertical offset, added to Y for every size except EighteenByTwentyfour.
            double yy = 0.001041666667;
            // The logo's width and height are read from its rectangle parameters, in Revit
            // internal length units.
            double width = Logo.get_Parameter(BuiltInParameter.RECTANGLE_WIDTH).AsDouble();
            double height = Logo.get_Parameter(BuiltInParameter.RECTANGLE_HEIGHT).AsDouble();
            double auto_y = 0;
            double manual_y = 0;
            double min_height = 0;
            switch (settings.UserSizeSelect)
            {
                // Example: a logo 0.1 tall gives manual_y = (0.145833 - 0.1) / 2 = 0.022917. Y is
                // then 0.001042 + 0.05 + 0.022917 = 0.073958. With width 0.2, X is 0.479167 + 0.1
                // = 0.579167.
                case TitleBlockSize.EightByEleven: min_height = 0.145833333333332;
                    // The padding is half of the shortfall below min_height; logos at or above
                    // min_height get no padding.
                    if (height < min_height)
                        manual_y = (min_height - height) / 2;
                    
                    double xx_8x11 = 0.47916666640000005 + (0.5 * width);
                        
                    auto_y = yy + (0.5 * height) + manual_y;
                    return new XYZ(xx_8x11, auto_y, 0);
                case TitleBlockSize.ElevenBySeventeen: min_height = 0.2005208337;
                    if (height < min_height)
                        manual_y = (min_height - height) / 2;

                    double xx_11x17 = 0.7708333330000001 + (0.5 * width);
                    
                    auto_y = yy + (0.5 * height) + manual_y;
                    return new XYZ(xx_11x17, auto_y, 0);
                case TitleBlockSize.EighteenByTwentyfour: min_height = 0.3281249994;
                    if (height < min_height)
                        manual_y = (min_height - height) / 2;

                    double xx_18x24 = 1.1484375004 + (0.5 * width);
                    
                    // The yy offset is not added here, so for this size Y is only half the height
                    // plus the padding.
                    auto_y = (0.5 * height) + manual_y;
                    return new XYZ(xx_18x24, auto_y, 0);
                case TitleBlockSize.TwentyfourByThirtysix: min_height = 0.43554687290000005;
                    if (height < min_height)
                        manual_y = (min_height - height) / 2;

                    double xx_24x36 = 1.6783854157000002 + (0.5 * width);
                    
                    auto_y = yy + (0.5 * height) + manual_y;
                    return new XYZ(xx_24x36, auto_y, 0);
                case TitleBlockSize.ThirtyByFourtytwo: min_height = 0.5468749995000001;
                    if (height < min_height)
                        manual_y = (min_height - height) / 2;

                    double xx_30x42 = 2.0514322864 + (0.5 * width);
                    auto_y = yy + (0.5 * height) + manual_y;
                    return new XYZ(xx_30x42, auto_y, 0);
                // Uses the same minimum height and X base as ThirtyByFourtytwo.
                case TitleBlockSize.ThirtySixByFourtyEight: min_height = 0.5468749995000001;
                    if (height < min_height)
                        manual_y = (min_height - height) / 2;
                    double xx_36x48 = 2.0514322864 + (0.5 * width);

                    auto_y = yy + (0.5 * height) + manual_y;
                    return new XYZ(xx_36x48, auto_y, 0);
            }
            return XYZ.Zero;
        }
        /// <summary>
        /// Returns the per-size box (height and width) for the logo image, with Image set to Logo.
        /// It returns null when there is no logo or the size is not one of the listed cases.
        /// </summary>
        private ImageDetails getBimProLogoSize(SpoolSheetSettings settings)
        {
            if (Logo == null)
                return null;
            switch (settings.UserSizeSelect)
            {
                case TitleBlockSize.EightByEleven:
                    return new ImageDetails()
                    {
                        Image = Logo,
                        Height = 0.145833333333332,
                        Width = 0.2291666666666667
                    };
                case TitleBlockSize.ElevenBySeventeen:
                    return new ImageDetails()
                    {
                        Image = Logo,
                        Height = 0.2005208333333333,
                        Width = 0.25
                    };
                case TitleBlockSize.EighteenByTwentyfour:
                    return new ImageDetails()
                    {
                        Image = Logo,
                        Height = 0.328125,
                        Width = 0.470703125
                    };
                case TitleBlockSize.TwentyfourByThirtysix:
                    return new ImageDetails()
                    {
                        Image = Logo,
                        Height = 0.435546875,
                        Width = 0.7057291666666667
                    };
                case TitleBlockSize.ThirtyByFourtytwo:
                    return new ImageDetails()
                    {
                        Image = Logo,
                        Height = 0.546875,
                        Width = 0.735677083333333
                    };
                // Same box as ThirtyByFourtytwo.
                case TitleBlockSize.ThirtySixByFourtyEight:
                    return new ImageDetails()
                    {
                        Image = Logo,
                        Height = 0.546875,
                        Width = 0.735677083333333
                    };
            }
            return null;
        }

        /// <summary>
        /// Finds the first title block instance placed on the sheet and stores it on spoolSheet as
        /// a FamilyInstanceSize, then builds the cell grid. When all four bounds are given, the
        /// grid covers that rectangle. Otherwise it covers the full title block width and height.
        /// If the sheet has no title block, neither Titleblock nor SheetGrid is set.
        /// </summary>
        public static void ReadTitleblock(ViewSheet sheet, SpoolSheet spoolSheet, double? minX, double? maxX, double? minY, double? maxY, double sheetColumnWidth, double sheetRowHeight)
        {
            // The collector is restricted to the sheet's view id, so only elements owned by this
            // sheet are searched.
            FamilyInstance titleblock = (from FamilyInstance fi in new FilteredElementCollector(sheet.Document, sheet.Id)
                                                                        .OfClass(typeof(FamilyInstance))
                                                                        .OfCategory(BuiltInCategory.OST_TitleBlocks)
                                         select fi).FirstOrDefault();
            if (titleblock != null)
            {
                spoolSheet.Titleblock = new FamilyInstanceSize(titleblock);
                int numOfRows;
                int numOfColumns;
                // All four bounds must have values; if any one is missing, the grid falls back to
                // the title block's size.
                if (minX.HasValue && maxX.HasValue && minY.HasValue && maxY.HasValue)
                {
                    // Cell counts round up so a partial row or column still gets a cell. Example:
                    // a span of 1.0 with row height 0.3 gives 3.33, which becomes 4 rows. A zero
                    // row height with a non-zero span gives infinity, and Convert.ToInt32 throws
                    // OverflowException.
                    numOfRows = Convert.ToInt32(Math.Ceiling((maxY.Value - minY.Value) / sheetRowHeight));
                    numOfColumns = Convert.ToInt32(Math.Ceiling((maxX.Value - minX.Value) / sheetColumnWidth));
                    spoolSheet.SheetGrid = new BIMProSheetGrid(sheet, spoolSheet.Titleblock, minX.Value, maxX.Value, minY.Value, maxY.Value, numOfColumns, numOfRows);
                }
                else
                {
                    // Same round-up rule, applied to the title block's own height and width.
                    numOfRows = Convert.ToInt32(Math.Ceiling(spoolSheet.Titleblock.Height / sheetRowHeight));
                    numOfColumns = Convert.ToInt32(Math.Ceiling(spoolSheet.Titleblock.Width / sheetColumnWidth));
                    spoolSheet.SheetGrid = new BIMProSheetGrid(sheet, spoolSheet.Titleblock, numOfColumns, numOfRows);
                }           
            }
        }
        
        /// <summary>
        /// Marks the user-listed cells as occupied by the title block, so later placement treats
        /// them as taken. This only happens when the grid was built from the whole title block,
        /// that is, when any explicit bound is missing. Item1 is the column and Item2 the row.
        /// Addresses outside the grid, or any address when SheetGrid is null, are skipped.
        /// </summary>
        public void SetTitleblockUsedCells(SpoolSheetSettings settings)
        {
            try
            {
                if (!(settings.TitleblockMinX.HasValue && settings.TitleblockMaxX.HasValue && settings.TitleblockMinY.HasValue && settings.TitleblockMaxY.HasValue))
                {
                    foreach (Tuple<int, int> address in settings.UsedCellAddresses)
                    {
                        if (SheetGrid != null && (address.Item1 >= 0 && address.Item1 < SheetGrid.Columns.Length && address.Item2 >= 0 && address.Item2 < SheetGrid.Rows.Length))
                        {
                            SheetGrid[address.Item1, address.Item2].Contents = Titleblock;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and reported through ErrorMessages instead of being thrown to
                // the caller.
                ErrorMessages.Add("Unable to initiliaze titleblock");
                Log.Instance.Error(ex);
            }
        }
        /// <summary>
        /// Places the BIMPro spool-data family on the sheet and fills its fields. Values come from
        /// the assembly, the project's extensible storage settings and PdfPathName. Blank text
        /// fields become "Undeclared", and a blank job number becomes "0". Each field is written
        /// only when the instance has that parameter. Any exception is logged and reported once for
        /// the whole method.
        /// </summary>
        private void setBimProTitleblockParameters(SpoolSheetSettings settings)
        {
            string undeclaredValue = "Undeclared";
            Document document = Sheet.Document;
            try
            {
                // The family name depends on the title block size, and the symbol is looked up by
                // that name and its .rfa file name.
                string innerFamilyName = BIMProFamilyName.GetSpoolDataName(settings.UserSizeSelect);
                FamilySymbol fs = FamilyUtils.GetFamilySymbol(document, innerFamilyName + ".rfa", innerFamilyName);

                // A family symbol must be active before Revit can place an instance of it.
                if(fs != null)
                  fs.Activate();

                XYZ location = getBimProSpoolDataCoord(settings);
                // The instance is created as a view-specific element on the sheet at the per-size
                // point, then pinned so it is not moved by accident.
                FamilyInstance instance = document.Create.NewFamilyInstance(location, fs, Sheet);
                instance.Pinned = true;

                Parameter created = instance.get_Parameter(KeyDefs.BIMPro.FpCreatedOn.GUID);
                Parameter createdOnAssembly = SpoolAssembly.Assembly.get_Parameter(KeyDefs.BIMPro.FpCreatedOn.GUID);
                if (created != null)
                {
                    // Created-on takes the assembly's own created-on value when it exists and is
                    // non-empty. Otherwise it takes the current local time in US format.
                    string value = string.Empty;
                    if (createdOnAssembly != null)
                        value = createdOnAssembly.AsString();

                    if (createdOnAssembly == null || string.IsNullOrEmpty(value))
                        value = DateTime.Now.FormatUS();

                    created.Set(value);
                }
                Parameter customer = KeyDefs.BIMPro.FpCustomer.GetPotentiallyDepricatedFamilyParameter(instance);
                if (customer != null)
                {
                    // The storage value is cast to string; null or empty gives "Undeclared".
                    string value = (string)BimProExtensibleStorageManager.Instance.GetValue(BimProExtensibleStorageManager.Settings.Customer);
                    if (string.IsNullOrEmpty(value))
                        value = undeclaredValue;
                    customer.Set(value);
                }

                Parameter jobName = KeyDefs.BIMPro.FpJobNameFamily.GetPotentiallyDepricatedFamilyParameter(instance);
                if (jobName != null)
                {
                    string value = (string)BimProExtensibleStorageManager.Instance.GetValue(BimProExtensibleStorageManager.Settings.JobName);
                    if (string.IsNullOrEmpty(value))
                        value = undeclaredValue;
                    jobName.Set(value);
                }
                Parameter number = KeyDefs.BIMPro.FpJobNumberFamily.GetPotentiallyDepricatedFamilyParameter(instance);
                // The job number is read even when the instance lacks the parameter, but it is
                // only written when the parameter exists.
                string jobNumber = (string)BimProExtensibleStorageManager.Instance.GetValue(BimProExtensibleStorageManager.Settings.JobNumber);
                if (number != null)
                {
                    if (string.IsNullOrEmpty(jobNumber))
                        jobNumber = "0";
                    number.Set(jobNumber);
                }
	    
                Parameter spoolNumber = KeyDefs.BIMPro.FpSpoolNumber.GetPotentiallyDepricatedFamilyParameter(instance);
                if (spoolNumber != null)
                {
                    // The spool number is the assembly instance's name.
                    spoolNumber.Set(SpoolAssembly.Assembly.Name);
                }

                Parameter location1 = KeyDefs.BIMPro.FpLocation.GetPotentiallyDepricatedFamilyParameter(instance);
                var locationValue = (string)BimProExtensibleStorageManager.Instance.GetValue(BimProExtensibleStorageManager.Settings.Location);
                if (location1 != null)
                {
                    // Location and notes use IsNullOrWhiteSpace, so whitespace-only values are
                    // also replaced with "Undeclared".
                    if (string.IsNullOrWhiteSpace(locationValue))
                        locationValue = undeclaredValue;
                    location1.Set(locationValue);
                }

                Parameter notes = KeyDefs.BIMPro.FpNotes.GetPotentiallyDepricatedFamilyParameter(instance);
                // Notes come from the assembly's "Comments" parameter; the null-conditional leaves
                // notesValue null when that parameter is missing.
                var notesValue = SpoolAssembly.Assembly.LookupParameter("Comments")?.AsString();
                if (notes != null)
                {
                    if (string.IsNullOrWhiteSpace(notesValue))
                        notesValue = undeclaredValue;
                    notes.Set(notesValue);
                }
                Parameter myPDFFilename = instance.get_Parameter(KeyDefs.BIMPro.FpPDF.GUID);
                if (myPDFFilename != null)
                {
                    // Only the file name part of PdfPathName is written, not the folder.
                    if (string.IsNullOrWhiteSpace(PdfPathName))
                        myPDFFilename.Set(undeclaredValue);
                    else
                        myPDFFilename.Set(Path.GetFileName(PdfPathName));
                }

                Parameter totalSpoolWeightParameter = KeyDefs.BIMPro.FpSpoolWeight.GetPotentiallyDepricatedFamilyParameter(instance);
                double totalSpoolWeight = 0;
                // The weight is first read from the assembly's weight parameter, converted through
                // Weight and rounded to two decimals. Example: 123.456 becomes 123.46.
                Parameter spoolWeightParameter = SpoolAssembly.Assembly.get_Parameter(KeyDefs.BIMPro.m_weight.GUID);
                if (spoolWeightParameter != null)
                {
                    totalSpoolWeight = Math.Round((new Weight(spoolWeightParameter.AsDouble()).Value), 2);
                }

                // A missing, zero or negative stored weight falls back to the weight computed from
                // the spool's elements.
                if (totalSpoolWeight <= 0)
                    totalSpoolWeight = SpoolHelpers_Revit.GetSpoolWeight(SpoolAssembly.SpoolElements);

                // The weight parameter is the last field filled, so returning here only skips the
                // weight.
                if (totalSpoolWeightParameter == null) return;
                totalSpoolWeightParameter.Set(totalSpoolWeight);

            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                ErrorMessages.Add("Unable to apply Spool parameters");
            }
        }
        /// <summary>
        /// Copies values into the user's own title block through TitleblockMap. It does nothing
        /// when there are no maps. A map is used only when its ParameterName is non-blank and
        /// listed in TitleblockMap.ParameterNames. Its BIMProSource, compared with the enum
        /// descriptions, chooses project information, FabPro settings or the assembly as the
        /// source. Maps with any other source are ignored.
        /// </summary>
        private void setCustomTitleblockParameters(SpoolSheetSettings settings)
        {
            if (settings.TitleblockMap == null || settings.TitleblockMap.ParameterMaps == null || settings.TitleblockMap.ParameterMaps.Count == 0)
                return;
            Document document = Sheet.Document;
            try
            {
                // The ProjectInfo properties are fetched once through reflection and matched by
                // name against each map's BIMProName.
                ProjectInfo projectInformation = document.ProjectInformation as ProjectInfo;
                var projectInfoPropertyInfo = projectInformation.GetType().GetProperties();
                var maps = settings.TitleblockMap.ParameterMaps.Where(p => !string.IsNullOrWhiteSpace(p.ParameterName)).ToList();
                
                foreach (ParameterMap map in maps)
                {
                    if (string.IsNullOrWhiteSpace(map.ParameterName) || !settings.TitleblockMap.ParameterNames.Contains(map.ParameterName))
                        continue;

                    if(map.BIMProSource == EnumExtensions.GetDescription(ParameterMapSources.ProjectInfo))
                    {
                        // Only names listed in ProjectInformationParams are looked up, which
                        // limits reflection to the expected properties.
                        if (!ParameterNames.ProjectInformationParams.Contains(map.BIMProName))
                            continue;

                        string projectInfoValue = string.Empty;
                        foreach (var ppi in projectInfoPropertyInfo)
                        {
                            // The matching property's value is cast to string, and only a
                            // non-blank value is written through setMapByValue.
                            if (ppi.Name == map.BIMProName)
                                projectInfoValue = (string)ppi.GetValue(projectInformation);
                            if (!string.IsNullOrWhiteSpace(projectInfoValue))
                                setMapByValue(map, projectInfoValue);
                        }
                        continue;
                    }
                    
                    if(map.BIMProSource == EnumExtensions.GetDescription(ParameterMapSources.FabPro))
                    {
                        // SettingsVersion serves as the no-match marker: a BIMProName that matches
                        // none of the known names leaves it in place, and no value is written.
                        BimProExtensibleStorageManager.Settings setting = BimProExtensibleStorageManager.Settings.SettingsVersion;
                        // Job number, job name, customer and location compare against the possibly
                        // deprecated family parameter names. The package name and id compare
                        // against their plain parameter names.
                        if (map.BIMProName == KeyDefs.BIMPro.FpJobNumberFamily.GetPotentiallyDepricatedFamilyParameterName())
                            setting = BimProExtensibleStorageManager.Settings.JobNumber;
                        else if (map.BIMProName == KeyDefs.BIMPro.FpJobNameFamily.GetPotentiallyDepricatedFamilyParameterName())
                            setting = BimProExtensibleStorageManager.Settings.JobName;
                        else if (map.BIMProName == KeyDefs.BIMPro.FpElementPackageName.ParameterName)
                            setting = BimProExtensibleStorageManager.Settings.PackageName;
                        else if (map.BIMProName == KeyDefs.BIMPro.FpElementPackageId.ParameterName)
                            setting = BimProExtensibleStorageManager.Settings.PackageID;
                        else if (map.BIMProName == KeyDefs.BIMPro.FpCustomer.GetPotentiallyDepricatedFamilyParameterName())
                            setting = BimProExtensibleStorageManager.Settings.Customer;
                        else if (map.BIMProName == KeyDefs.BIMPro.FpLocation.GetPotentiallyDepricatedFamilyParameterName())
                            setting = BimProExtensibleStorageManager.Settings.Location;
                        else
                            setting = BimProExtensibleStorageManager.Settings.SettingsVersion;

                        if (setting != BimProExtensibleStorageManager.Settings.SettingsVersion)
                                setMapByBimProSetting(map, setting);

                        continue;
                    }
                                        
                    if(map.BIMProSource == EnumExtensions.GetDescription(ParameterMapSources.Assembly))
                    {
                        Parameter assemblyParam = null;
                        // "Weight" is read by the weight parameter's GUID. Any other name is
                        // looked up on the assembly by its display name.
                        if (map.BIMProName == "Weight")
                            assemblyParam = SpoolAssembly.Assembly.get_Parameter(KeyDefs.BIMPro.m_weight.GUID);
                        else
                            assemblyParam = SpoolAssembly.Assembly.LookupParameter(map.BIMProName);
                        if (assemblyParam != null)
                        setMapByParameter(map, assemblyParam);
                        continue;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                ErrorMessages.Add("Unable to apply Spool parameters");
            }
        }
        /// <summary>
        /// Moves the logo, then marks every grid cell under its bounding box as holding the logo.
        /// The move vector comes from the fixed BIMPro layout when useBimProTitleblock is set, and
        /// from the custom logo location otherwise. Nothing moves when there is no logo or the
        /// location is null.
        /// </summary>
        public void SetLogoLocation(SpoolSheetSettings settings, bool useBimProTitleblock)
        {
            try
            {
                XYZ location = null;
                if (useBimProTitleblock)
                {
                    location = getBimProLogoCoord(settings);
                }
                else
                {
                    location = getCustomLogoCoordinate(settings.LogoLocation, Logo);
                }
                if(Logo != null && location != null)
                {
                    // Location.Move translates the element by the vector instead of placing it at
                    // that point.
                    Logo.Location.Move(location);
                    // The bounding box is taken in the sheet view after the move, so the cells
                    // reflect the new position.
                    BoundingBoxXYZ bbox = Logo.get_BoundingBox(Sheet);
                    // Convert.ToInt32 rounds to the nearest integer, with ties going to even,
                    // rather than truncating. Example: with row height 0.02, a Min.Y of 0.05 gives
                    // 2.5, which becomes row 2. A Max.Y of 0.11 gives 5.5, which becomes row 6, so
                    // rows 2 to 6 are marked.
                    int maxRow = Convert.ToInt32(bbox.Max.Y / SheetGrid.RowHeight);
                    int minRow = Convert.ToInt32(bbox.Min.Y / SheetGrid.RowHeight);
                    int minColumn = Convert.ToInt32(bbox.Min.X / SheetGrid.ColumnWidth);
                    int maxColumn = Convert.ToInt32(bbox.Max.X / SheetGrid.ColumnWidth);
                    for (int r = minRow; r <= maxRow; r++)
                    {
                        for (int c = minColumn; c <= maxColumn; c++)
                        {
                            // Cells outside the grid are skipped, so a logo that runs past the
                            // grid edge only marks the cells inside it.
                            if (SheetGrid != null && (c >= 0 && c < SheetGrid.Columns.Length && r >= 0 && r < SheetGrid.Rows.Length))
                            {
                                SheetGrid[c, r].Contents = Logo;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorMessages.Add("Unable to set logo location");
                Log.Instance.Error(ex);
            }
        }
        /// <summary>
        /// Writes one extensible storage setting into the title block parameter named by the map.
        /// Nothing is written when the parameter is missing, read-only or the value is null. A
        /// double, ElementId or int goes in as its ToString text when the target stores strings,
        /// and as the typed value otherwise. A string is written as is, and values of any other
        /// type are ignored.
        /// </summary>
        private void setMapByBimProSetting(ParameterMap map, BimProExtensibleStorageManager.Settings setting)
        {
            if (map == null || string.IsNullOrWhiteSpace(map.ParameterName))
                return;
            Parameter titleblockParam = Titleblock.Instance.LookupParameter(map.ParameterName);
            object value = BimProExtensibleStorageManager.Instance.GetValue(setting);
            if (titleblockParam != null && value != null && !titleblockParam.IsReadOnly)
            {
                if (value is double)
                {
                    if (titleblockParam.StorageType == StorageType.String)
                        titleblockParam.Set(value.ToString());
                    else
                        titleblockParam.Set((double)value);

                    return;
                }
                if (value is ElementId)
                {
                    if (titleblockParam.StorageType == StorageType.String)
                        titleblockParam.Set(value.ToString());
                    else
                        titleblockParam.Set((ElementId)value);

                    return;
                }
                if (value is int)
                {
                    if (titleblockParam.StorageType == StorageType.String)
                        titleblockParam.Set(value.ToString());
                    else
                        titleblockParam.Set((int)value);

                    return;
                }
                if (value is string)
                {
                    titleblockParam.Set((string)value);
                }
            }
        }
        /// <summary>
        /// Copies a source parameter into the title block parameter named by the map, under the
        /// same missing and read-only rules. When the target stores strings, numeric and ElementId
        /// sources use AsValueString, which is Revit's display text with unit formatting, rather
        /// than the raw stored value. String sources are copied with AsString.
        /// </summary>
        private void setMapByParameter(ParameterMap map, Parameter source)
        {
            if (map == null || string.IsNullOrWhiteSpace(map.ParameterName))
                return;
            Parameter titleblockParam = Titleblock.Instance.LookupParameter(map.ParameterName);
            if (titleblockParam != null && source != null && !titleblockParam.IsReadOnly)
            {
                if (source.StorageType == StorageType.Double)
                {
                    if (titleblockParam.StorageType == StorageType.String)
                        titleblockParam.Set(source.AsValueString());
                    else
                        titleblockParam.Set(source.AsDouble());
                }
                else if (source.StorageType == StorageType.ElementId)
                {
                    if (titleblockParam.StorageType == StorageType.String)
                        titleblockParam.Set(source.AsValueString());
                    else
                        titleblockParam.Set(source.AsElementId());
                }
                else if (source.StorageType == StorageType.Integer)
                {
                    if (titleblockParam.StorageType == StorageType.String)
                        titleblockParam.Set(source.AsValueString());
                    else
                        titleblockParam.Set(source.AsInteger());
                }
                else if (source.StorageType == StorageType.String)
                {
                    titleblockParam.Set(source.AsString());
                }

                return;
            }
        }
        /// <summary>
        /// Writes a plain value, here the reflected project-information text, into the title block
        /// parameter named by the map. It follows the same type rules as setMapByBimProSetting,
        /// with one difference for an ElementId going into a string target. There the id is
        /// resolved in the title block's document and the element's Name is written. If no element
        /// is found, nothing is written.
        /// </summary>
        private void setMapByValue(ParameterMap map, object source)
        {
            if (map == null || string.IsNullOrWhiteSpace(map.ParameterName)) return;
            Parameter titleblockParam = Titleblock.Instance.LookupParameter(map.ParameterName);
            if (titleblockParam != null && source != null && !titleblockParam.IsReadOnly)
            {
                if (source is double)
                {
                    if (titleblockParam.StorageType == StorageType.String)
                        titleblockParam.Set(source.ToString());
                    else
                        titleblockParam.Set((double)source);
                    return;
                }
                if (source is ElementId)
                {
                    if (titleblockParam.StorageType == StorageType.String)
                    {
                        Element element = titleblockParam.Element.Document.GetElement((ElementId)source);
                        if (element != null)
                            titleblockParam.Set(element.Name);
                    }
                    else
                    {
                        titleblockParam.Set((ElementId)source);             
                    }
                    return;
                }
                if (source is int)
                {
                    if (titleblockParam.StorageType == StorageType.String)
                        titleblockParam.Set(source.ToString());
                    else
                        titleblockParam.Set((int)source);
                    return;
                }
                if (source is string)
                {
                    titleblockParam.Set((string)source);
                }
            }
        }
        /// <summary>
        /// Chooses between the BIMPro spool-data family and the user's mapped title block. Each
        /// path already catches its own exceptions, and this outer catch adds a more general
        /// message.
        /// </summary>
        public void SetTitleblockParameters(SpoolSheetSettings settings, bool useBimProTitleblock)
        {
            try
            {
                if (useBimProTitleblock)
                {
                    setBimProTitleblockParameters(settings);
                }
                else
                {
                    setCustomTitleblockParameters(settings);
                }

            }
            catch (Exception ex)
            {
                ErrorMessages.Add("Unable to set titleblock parameters");
                Log.Instance.Error(ex);
            }
        }
        /// <summary>
        /// Wraps the assembly in a SpoolAssembly built from its members and stores it on
        /// spoolSheet. Each member id is resolved through elementPool, and only BIMProElement_Revit
        /// entries are kept, so other members are left out of SpoolElements.
        /// </summary>
        public static void ReadSpoolSheetAssembly(ObjectPool<ITraversable> elementPool, AssemblyInstance assembly, SpoolSheet spoolSheet)
        {
            Document doc = assembly.Document;
            
            SpoolAssembly spoolAssembly = new SpoolAssembly(assembly.GetMemberIds()
                                                                    .Select(p => elementPool[p])
                                                                    .OfType<BIMProElement_Revit>()
                                                                    .ToList(), assembly);
            spoolSheet.SpoolAssembly = spoolAssembly;
        }
        /// <summary>
        /// Reads or creates the FabPro objects for the spool's elements and splits them by
        /// ObjectType into cuts, materials, joints and hangers. Objects of any other type, or that
        /// are not FabProObject_Revit, are not stored in any list. Each list is rebuilt from the
        /// same factory result, so an object appears in at most one of them.
        /// </summary>
        public static void ReadFabProObjects(FabProObjectFactory factory, SpoolAssembly spoolAssembly, SpoolSheet spoolSheet)
        {           
            List<FabProObject> fabProObjects = factory.ReadOrCreateFabProObjects<FabProObject_Revit>(
                                                    spoolAssembly.SpoolElements
                                                        .OfType<BIMProElement>()
                                                        .ToList());
            
            spoolSheet.FabProCuts = fabProObjects
                                .OfType<FabProObject_Revit>()
                                .Where(p => p.ObjectType == ObjectType.Cut)
                                .ToList();

            spoolSheet.FabProMaterials = fabProObjects
                                .OfType<FabProObject_Revit>()
                                .Where(p => p.ObjectType == ObjectType.Material)
                                .ToList();

            spoolSheet.FabProJoints = fabProObjects
                                .OfType<FabProObject_Revit>()
                                .Where(p => p.ObjectType == ObjectType.Joint)
                                .ToList();

            spoolSheet.FabProHangers = fabProObjects
                                .OfType<FabProObject_Revit>()
                                .Where(p => p.ObjectType == ObjectType.Hanger)
                                .ToList();

        }
        /// <summary>
        /// Needs SpoolAssembly to be set first, by ReadSpoolSheetAssembly or otherwise, since it
        /// reads the assembly from it.
        /// </summary>
        public void ReadSheet()
        {
            ReadSheet(SpoolAssembly.Assembly, this);
        }
        /// <summary>
        /// Looks up the sheet associated with the assembly and stores it as spoolSheet.Sheet. The
        /// title block, logo and parameter steps all read from Sheet, so this must run before them.
        /// </summary>
        public static void ReadSheet(AssemblyInstance assembly, SpoolSheet spoolSheet)
        {
            Document doc = assembly.Document;
            
            //Sheet
            ViewSheet sheet = SpoolHelpers_Revit.GetSpoolViewSheet(assembly);
            spoolSheet.Sheet = sheet;
        }
        /// <summary>
        /// Reads the logo for this instance's Sheet through the three-argument overload.
        /// </summary>
        public void ReadLogo() {
            ReadLogo(Sheet, this, string.Empty);
        }
    }
}
