/*
 * Places and fills a spool sheet's title block, and records which sheet-grid cells the title block
 * and logo cover. Static readers attach the sheet, the title block and its grid, the spool
 * assembly and the FabPro objects to a SpoolSheet, and the instance methods rely on those members
 * already being set. Title block filling takes one of two paths. One places a BIMPro spool-data
 * family at a fixed point for each sheet size and fills it from the assembly and extensible
 * storage. The other copies mapped values into a custom title block's parameters. Logo placement
 * moves the logo, then marks the grid cells under its bounding box. Failures are logged and added
 * to ErrorMessages instead of being thrown.
 */
using ObroLix.HELPERS;
using ObroLix.HELPERS.Parameters;
using ObroLix.ProjectManagement;
using ObroLix.Spools;
using BradeLia.Data;
using static BradeLia.Data.KeyDefs;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.ElementDistillation;
using Autodesk.Revit.DB;
using System;
using System.Linq;
using System.Reflection;
using BradeLia.Common.Enumerations;
using ObroLix.HELPERS.Families;
using ObroLix.HELPERS.Application;
using BradeLia.Controllers;
using BradeLia.Revit;
using BradeLia.Maths.Units;
using ViewFrames_Revit.Sheets;
using System.IO;
using ObroLix.HELPERS.Sheets;
using Creation;
using Elements;
using static BradeLia.Data.KeyDefs.BIMPro;

namespace ViewFrames_Revit.Sheets
{
    internal partial class SpoolSheet
    {
        /// <summary>
        /// Returns the insertion point of the BIMPro spool-data family for the selected sheet size,
        /// in Revit sheet coordinates (internal units, feet). Each size has a fixed X. Y is the
        /// small internal margin for every size except EighteenByTwentyfour.
        /// </summary>
        private XYZ getBimProSpoolDataCoord(SpoolSheetSettings settings)
        {
            // Vertical inset shared by most sizes below. The logo placement uses the same value as
            // its own margin.
            const double internalMargin = 0.001041666667;

            switch (settings.UserSizeSelect)
            {
                case TitleBlockSize.EightByEleven:
                    {
                        var x = 0.303124999999999;
                        var y = internalMargin;
                        return new XYZ(x, y, 0);
                    }
                case TitleBlockSize.ElevenBySeventeen:
                    {
                        var x = 0.54270833333333;
                        var y = internalMargin;
                        return new XYZ(x, y, 0);
                    }
                // This size sits directly on the sheet's bottom edge, with Y = 0 and no margin.
                case TitleBlockSize.EighteenByTwentyfour:
                    {
                        var x = 0.790016666666667;
                        var y = 0.0;
                        return new XYZ(x, y, 0);
                    }
                case TitleBlockSize.TwentyfourByThirtysix:
                    {
                        var x = 1.19395833333333;
                        var y = internalMargin;
                        return new XYZ(x, y, 0);
                    }
                case TitleBlockSize.ThirtyByFourtytwo:
                    {
                        var x = 1.4066;
                        var y = internalMargin;
                        return new XYZ(x, y, 0);
                    }
                // Uses the same point as ThirtyByFourtytwo.
                case TitleBlockSize.ThirtySixByFourtyEight:
                    {
                        var x = 1.4066;
                        var y = internalMargin;
                        return new XYZ(x, y, 0);
                    }
                // Any other size places the family at the sheet origin.
                default:
                    return XYZ.Zero;
            }
        }

        /// <summary>
        /// Computes the point to which the logo is moved when the BIMPro title block is used. It
        /// returns null when there is no logo, and XYZ.Zero for a size not listed. For each size, X
        /// is a fixed left edge plus half the logo's width. Y is the margin plus half the logo's
        /// height. A logo shorter than that size's band is also lifted by half the leftover height,
        /// so it is centred vertically in the band.
        /// </summary>
        private XYZ getBimProLogoCoord(SpoolSheetSettings settings)
        {
            if (Logo == null)
            {
                return null;
            }

            var document = Sheet.Document;
            var margin = 0.001041666667;
            // The logo's width and height are read from its SHEET_WIDTH and SHEET_HEIGHT
            // parameters. Every size below uses them to turn a left/bottom anchor into a centre
            // point.
            var w = Logo.get_Parameter(BuiltInParameter.SHEET_WIDTH).AsDouble();
            var h = Logo.get_Parameter(BuiltInParameter.SHEET_HEIGHT).AsDouble();
            var xPosition = 0.0;
            var yPosition = 0.0;
            var zPosition = 0.0;
            var verticalOffset = 0.0;
            var constrainedHeight = 0.0;

            switch (settings.UserSizeSelect)
            {
                case TitleBlockSize.EightByEleven:
                    {
                        // Worked example: the band is 3.5/24 ≈ 0.1458. A logo with h = 0.1 gets
                        // verticalOffset = (0.1458 − 0.1) / 2 ≈ 0.0229, so Y ≈ 0.00104 + 0.05 +
                        // 0.0229 ≈ 0.0739. A logo as tall as the band or taller gets no offset.
                        constrainedHeight = (3.5 / 24.0);
                        if (h < constrainedHeight)
                        {
                            verticalOffset = (constrainedHeight - h) / 2.0;
                        }
                        xPosition = (11.50 / 24.0) + (0.5 * w);
                        yPosition = margin + (0.5 * h) + verticalOffset;

                        return new XYZ(xPosition, yPosition, zPosition);
                    }
                case TitleBlockSize.ElevenBySeventeen:
                    {
                        constrainedHeight = (4.8125 / 24.0);
                        if (h < constrainedHeight)
                        {
                            verticalOffset = (constrainedHeight - h) / 2.0;
                        }
                        xPosition = (18.50 / 24.0) + (0.5 * w);
                        yPosition = margin + (0.5 * h) + verticalOffset;

                        return new XYZ(xPosition, yPosition, zPosition);
                    }
                case TitleBlockSize.EighteenByTwentyfour:
                    {
                        constrainedHeight = (7.875 / 24.0);
                        if (h < constrainedHeight)
                        {
                            verticalOffset = (constrainedHeight - h) / 2.0;
                        }

                        // Unlike the other sizes, this Y leaves out the margin, which matches the
                        // spool-data family sitting at Y = 0 for this size.
                        xPosition = (110.25 / 96.0) + (0.5 * w);
                        yPosition = (0.5 * h) + verticalOffset;

                        return new XYZ(xPosition, yPosition, zPosition);
                    }
                case TitleBlockSize.TwentyfourByThirtysix:
                    {
                        constrainedHeight = (10.453125 / 24.0);
                        if (h < constrainedHeight)
                        {
                            verticalOffset = (constrainedHeight - h) / 2.0;
                        }

                        xPosition = (161.125 / 96.0) + (0.5 * w);
                        yPosition = margin + (0.5 * h) + verticalOffset;

                        return new XYZ(xPosition, yPosition, zPosition);
                    }
                case TitleBlockSize.ThirtyByFourtytwo:
                    {
                        constrainedHeight = (13.125 / 24.0);
                        if (h < constrainedHeight)
                        {
                            verticalOffset = (constrainedHeight - h) / 2.0;
                        }

                        xPosition = (196.9375 / 96.0) + (0.5 * w);
                        yPosition = margin + (0.5 * h) + verticalOffset;

                        return new XYZ(xPosition, yPosition, zPosition);
                    }
                case TitleBlockSize.ThirtySixByFourtyEight:
                    {
                        // Same band and anchor as ThirtyByFourtytwo, so both sizes put the logo at
                        // the same point.
                        constrainedHeight = (13.125 / 24.0);
                        if (h < constrainedHeight)
                        {
                            verticalOffset = (constrainedHeight - h) / 2.0;
                        }

                        xPosition = (196.9375 / 96.0) + (0.5 * w);
                        yPosition = margin + (0.5 * h) + verticalOffset;

                        return new XYZ(xPosition, yPosition, zPosition);
                    }
            }

            return XYZ.Zero;
        }

        /// <summary>
        /// Returns the fixed box reserved for the logo at each sheet size, paired with the logo
        /// element. It returns null when there is no logo or the size is not listed. The heights
        /// match the band heights used to centre the logo in getBimProLogoCoord.
        /// </summary>
        private ImageDetails getBimProLogoSize(SpoolSheetSettings settings)
        {
            if (Logo == null)
            {
                return null;
            }

            switch (settings.UserSizeSelect)
            {
                case TitleBlockSize.EightByEleven:
                    {
                        // 0.145833… equals 3.5/24, the same band height used for this size when
                        // positioning the logo.
                        return new ImageDetails()
                        {
                            Image = this.Logo,
                            Height = 0.145833333333332,
                            Width = (5.5 / 24.0)
                        };
                    }
                case TitleBlockSize.ElevenBySeventeen:
                    {
                        return new ImageDetails()
                        {
                            Image = this.Logo,
                            Height = (4.8125 / 24.0),
                            Width = (6.0 / 24.0)
                        };
                    }
                case TitleBlockSize.EighteenByTwentyfour:
                    {
                        return new ImageDetails()
                        {
                            Image = this.Logo,
                            Height = (7.875 / 24.0),
                            Width = (45.1875 / 96.0)
                        };
                    }
                case TitleBlockSize.TwentyfourByThirtysix:
                    {
                        return new ImageDetails()
                        {
                            Image = this.Logo,
                            Height = (10.453125 / 24.0),
                            Width = (67.75 / 96.0)
                        };
                    }
                case TitleBlockSize.ThirtyByFourtytwo:
                    {
                        return new ImageDetails()
                        {
                            Image = this.Logo,
                            Height = (13.125 / 24.0),
                            Width = (70.625 / 96.0)
                        };
                    }
                case TitleBlockSize.ThirtySixByFourtyEight:
                    {
                        return new ImageDetails()
                        {
                            Image = this.Logo,
                            Height = (13.125 / 24.0),
                            Width = (70.625 / 96.0)
                        };
                    }
            }

            return null;
        }


        /// <summary>
        /// Finds the title block on the sheet and builds the sheet grid over it. With all four
        /// bounds given, the grid spans only that rectangle. Otherwise it spans the title block's
        /// full width and height. The cell counts round up, so a partial row or column still gets a
        /// cell. sheetRowHeight and sheetColumnWidth must be non-zero: a zero gives infinity, which
        /// Convert.ToInt32 rejects with an OverflowException. With no title block found, Titleblock
        /// and SheetGrid keep their previous values.
        /// </summary>
        public static void ReadTitleblock(ViewSheet sheet, SpoolSheet spoolSheet, double? minX, double? maxX, double? minY, double? maxY,
            double sheetColumnWidth, double sheetRowHeight, double titleblockOffset = 0)
        {
            var document = sheet.Document;

            // Passing the sheet's id limits the collector to elements in that sheet view. Only the
            // first title block instance is used, even if there are several.
            var titleblock = new FilteredElementCollector(document, sheet.Id).OfClass(typeof(FamilyInstance))
                             .OfCategory(BuiltInCategory.OST_TitleBlocks).Cast<FamilyInstance>().FirstOrDefault();

            if (titleblock != null)
            {
                spoolSheet.Titleblock = new FamilyInstanceSize(titleblock);

                if (minX.HasValue && maxX.HasValue && minY.HasValue && maxY.HasValue)
                {
                    // Worked example: with minY = 0.2, maxY = 1.7 and sheetRowHeight = 0.25, the
                    // span is 1.5 and 1.5 / 0.25 = 6 rows. A span of 1.6 gives 6.4, which rounds
                    // up to 7.
                    var rowCount = Convert.ToInt32(Math.Ceiling(((maxY.Value - minY.Value) / sheetRowHeight)));
                    var colCount = Convert.ToInt32(Math.Ceiling(((maxX.Value - minX.Value) / sheetColumnWidth)));
                    spoolSheet.SheetGrid = new BIMProSheetGrid(sheet, spoolSheet.Titleblock,
                        minX.Value, maxX.Value, minY.Value, maxY.Value, colCount, rowCount, titleblockOffset);
                }
                else
                {
                    // Without explicit bounds, the grid covers the whole title block, measured
                    // through the FamilyInstanceSize wrapper.
                    var rowCount = Convert.ToInt32(Math.Ceiling(spoolSheet.Titleblock.Height / sheetRowHeight));
                    var colCount = Convert.ToInt32(Math.Ceiling(spoolSheet.Titleblock.Width / sheetColumnWidth));
                    spoolSheet.SheetGrid = new BIMProSheetGrid(sheet, spoolSheet.Titleblock, colCount, rowCount, titleblockOffset);
                }
            }
        }

        /// <summary>
        /// Marks the grid cells that the title block occupies, so later layout does not put views
        /// there. It only acts when at least one title block bound in the settings is missing,
        /// which is the case where ReadTitleblock sized the grid from the whole title block.
        /// SheetGrid and Titleblock must already be set by ReadTitleblock.
        /// </summary>
        public void SetTitleblockUsedCells(SpoolSheetSettings settings)
        {
            try
            {
                if (!settings.TitleblockMinX.HasValue ||
                    !settings.TitleblockMaxX.HasValue ||
                    !settings.TitleblockMinY.HasValue ||
                    !settings.TitleblockMaxY.HasValue)
                {
                    foreach (var cell in settings.UsedCellAddresses)
                    {
                        // UsedCellAddresses are relative to the title block. Adding the grid's
                        // title block left column and bottom row turns them into absolute grid
                        // indices. For example, (2, 1) with left 3 and bottom 0 becomes column 5,
                        // row 1.
                        var colNo = cell.Item1 + this.SheetGrid.TitleBlockColumnLeft;
                        var rowNo = cell.Item2 + this.SheetGrid.TitleBlockRowBottom;
                        // Addresses that fall outside the grid after offsetting are skipped
                        // instead of indexing past the arrays.
                        if (this.SheetGrid == null ||
                            (
                                (colNo >= 0 && colNo < this.SheetGrid.Columns.Length) &&
                                (rowNo >= 0 && rowNo < this.SheetGrid.Rows.Length)
                            ))
                        {
                            this.SheetGrid[colNo, rowNo].Contents = this.Titleblock;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing SheetGrid, is logged and reported through
                // ErrorMessages. The caller carries on.
                this.ErrorMessages.Add("Unable to initiliaze titleblock");
                BradeLia.Logging.Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Places the BIMPro spool-data family on the sheet and fills its parameters. Values come
        /// from the spool assembly, the BIMPro extensible storage settings and this sheet's PDF
        /// path. Blank text values fall back to "Undeclared", except the job number, which falls
        /// back to "0". Each parameter is written only if the placed family has it. Because it
        /// creates an element, it must run inside an open Revit transaction, as any document change
        /// does.
        /// </summary>
        private void setBimProTitleblockParameters(SpoolSheetSettings settings)
        {
            const string undeclared = "Undeclared";

            var document = Sheet.Document;

            try
            {
                // The family is looked up by a name that depends on the sheet size, from a file of
                // the same name plus ".rfa". A symbol must be activated before an instance of it
                // can be placed.
                var bimProTitleblockName = BIMProFamilyName.GetSpoolDataName(settings.UserSizeSelect);
                var fs = FamilyUtils.GetFamilySymbol(document, bimProTitleblockName + ".rfa", bimProTitleblockName);
                fs?.Activate();
                var position = getBimProSpoolDataCoord(settings);
                var fi = document.Create.NewFamilyInstance(position, fs, Sheet);
                // The instance is pinned after placement so it cannot be moved by accident on the
                // sheet.
                fi.Pinned = true;

                // The created-on date comes from the assembly's own created-on parameter when it
                // has one with text. Otherwise it is the current date in the US format from
                // FormatUS.
                var createdOn = fi.get_Parameter(FpCreatedOn.GUID);
                var assemblyCreatedOn = SpoolAssembly.Assembly.get_Parameter(FpCreatedOn.GUID);
                if (createdOn != null)
                {
                    var date = string.Empty;
                    if (assemblyCreatedOn != null)
                        date = assemblyCreatedOn.AsString();

                    if (assemblyCreatedOn == null || string.IsNullOrEmpty(date))
                        date = DateTime.Now.FormatUS();

                    createdOn.Set(date);
                }

                // These parameters are found through GetPotentiallyDepricatedFamilyParameter
                // rather than by GUID, so the lookup goes through that helper for each field.
                var customerParameter = FpCustomer.GetPotentiallyDepricatedFamilyParameter(fi);
                if (customerParameter != null)
                {
                    var customerName = (string)BimProExtensibleStorageManager.Instance.GetValue(BimProExtensibleStorageManager.Settings.Customer);
                    if (string.IsNullOrEmpty(customerName))
                        customerName = undeclared;
                    customerParameter.Set(customerName);
                }

                var jobName = FpJobNameFamily.GetPotentiallyDepricatedFamilyParameter(fi);
                if (jobName != null)
                {
                    var jname = (string)BimProExtensibleStorageManager.Instance.GetValue(BimProExtensibleStorageManager.Settings.JobName);
                    if (string.IsNullOrEmpty(jname))
                        jname = undeclared;
                    jobName.Set(jname);
                }

                // The job number falls back to "0" rather than "Undeclared" when storage holds no
                // value.
                var jobNumber = FpJobNumberFamily.GetPotentiallyDepricatedFamilyParameter(fi);
                var jobNumberProp = (string)BimProExtensibleStorageManager.Instance.GetValue(BimProExtensibleStorageManager.Settings.JobNumber);
                if (jobNumber != null)
                {
                    if (string.IsNullOrEmpty(jobNumberProp))
                        jobNumberProp = "0";
                    jobNumber.Set(jobNumberProp);
                }

                // The spool number is the assembly instance's name.
                var spoolNumber = FpSpoolNumber.GetPotentiallyDepricatedFamilyParameter(fi);
                if (spoolNumber != null)
                {
                    spoolNumber.Set(SpoolAssembly.Assembly.Name);
                }

                var location = FpLocation.GetPotentiallyDepricatedFamilyParameter(fi);
                var locationProp = (string)BimProExtensibleStorageManager.Instance.GetValue(BimProExtensibleStorageManager.Settings.Location);
                if (location != null)
                {
                    if (string.IsNullOrWhiteSpace(locationProp))
                        locationProp = undeclared;
                    location.Set(locationProp);
                }

                var commentsParameter = FpNotes.GetPotentiallyDepricatedFamilyParameter(fi);
                // Comments come from the assembly's parameter named "Comments". The ?. yields null
                // when it is absent, which then falls back to "Undeclared".
                var propComments = this.SpoolAssembly.Assembly.LookupParameter("Comments")?.AsString();
                if (commentsParameter != null)
                {
                    if (string.IsNullOrWhiteSpace(propComments))
                        propComments = undeclared;
                    commentsParameter.Set(propComments);
                }

                // Only the file name of the PDF path is stored. For example, "out/S-12.pdf"
                // becomes "S-12.pdf".
                var pdfPathName = fi.get_Parameter(FpPDF.GUID);
                if (pdfPathName != null)
                {
                    if (string.IsNullOrWhiteSpace(this.PdfPathName))
                        pdfPathName.Set(undeclared);
                    else
                        pdfPathName.Set(Path.GetFileName(this.PdfPathName));
                }

                var weight = FpSpoolWeight.GetPotentiallyDepricatedFamilyParameter(fi);
                var propWeight = 0.0;
                // The weight is taken from the assembly's weight parameter, passed through the
                // Weight unit type and rounded to 2 decimals.
                var assemblyWeight = this.SpoolAssembly.Assembly.get_Parameter(m_weight.GUID);
                if (assemblyWeight != null)
                {
                    propWeight = Math.Round(new Weight(assemblyWeight.AsDouble()).Value, 2);
                }

                // A missing, zero or negative assembly weight is replaced by the weight that
                // SpoolHelpers_Revit computes from the spool's elements.
                if (propWeight <= 0.0)
                {
                    propWeight = SpoolHelpers_Revit.GetSpoolWeight(this.SpoolAssembly.SpoolElements);
                }

                if (weight != null)
                {
                    weight.Set(propWeight);
                }

            }
            catch (Exception ex)
            {
                BradeLia.Logging.Log.Instance.Error(ex);
                this.ErrorMessages.Add("Unable to apply Spool parameters");
            }
        }

        /// <summary>
        /// Copies values into a user-chosen (custom) title block, following settings.TitleblockMap.
        /// Each map entry names a title block parameter and a source: a project information
        /// property, a BIMPro storage setting or an assembly parameter. It does nothing when there
        /// are no maps. Entries whose target name is blank, or not listed in ParameterNames, are
        /// skipped.
        /// </summary>
        private void setCustomTitleblockParameters(SpoolSheetSettings settings)
        {
            if (settings.TitleblockMap == null || settings.TitleblockMap.ParameterMaps == null ||
                settings.TitleblockMap.ParameterMaps.Count == 0)
            {
                return;
            }

            var document = Sheet.Document;

            try
            {

                var projectInfo = document.ProjectInformation;
                // Project information values are read by reflection over the ProjectInfo object's
                // public properties, matched by property name.
                var properties = projectInfo.GetType().GetProperties();

                foreach (var map in settings.TitleblockMap.ParameterMaps.Where(p =>
                    !string.IsNullOrWhiteSpace(p.ParameterName)).ToList())
                {
                    if (string.IsNullOrWhiteSpace(map.ParameterName) ||
                        !settings.TitleblockMap.ParameterNames.Contains(map.ParameterName))
                    {
                        continue;
                    }

                    // Project-info maps are only used when the source name is among the known
                    // project information parameters.
                    if (map.BIMProSource ==
                        ParameterMapSources.ProjectInfo.GetDescription()
                        && ParameterNames.ProjectInformationParams.Contains(map.BIMProName))
                    {
                        var value = string.Empty;
                        foreach (var p in properties)
                        {
                            if (p.Name == map.BIMProName)
                            {
                                // The property value is cast to string. A property of another type
                                // throws, and the outer catch handles it.
                                value = (string)p.GetValue(projectInfo);
                            }

                            // Once a matching property gives a non-blank value, the loop keeps
                            // going. The same value is then written again for each remaining
                            // property.
                            if (!string.IsNullOrWhiteSpace(value))
                            {
                                setMapByValue(map, value);
                            }
                        }
                    }
                    else if (map.BIMProSource == ParameterMapSources.FabPro.GetDescription())
                    {
                        // SettingsVersion serves as a "no match" marker. It is only replaced when
                        // BIMProName matches one of the known storage-backed names, and an
                        // unmatched name leads to no write.
                        var val = BimProExtensibleStorageManager.Settings.SettingsVersion;

                        if (map.BIMProName == FpJobNumberFamily.GetPotentiallyDepricatedFamilyParameterName())
                        {
                            val = BimProExtensibleStorageManager.Settings.JobNumber;
                        }
                        else if (map.BIMProName == FpJobNameFamily.GetPotentiallyDepricatedFamilyParameterName())
                        {
                            val = BimProExtensibleStorageManager.Settings.JobName;
                        }
                        else if (map.BIMProName == FpElementPackageName.ParameterName)
                        {
                            val = BimProExtensibleStorageManager.Settings.PackageName;
                        }
                        else if (map.BIMProName == FpElementPackageId.ParameterName)
                        {
                            val = BimProExtensibleStorageManager.Settings.PackageID;
                        }
                        else if (map.BIMProName == FpCustomer.GetPotentiallyDepricatedFamilyParameterName())
                        {
                            val = BimProExtensibleStorageManager.Settings.Customer;
                        }
                        else if (map.BIMProName == FpLocation.GetPotentiallyDepricatedFamilyParameterName())
                        {
                            val = BimProExtensibleStorageManager.Settings.Location;
                        }

                        if (val != BimProExtensibleStorageManager.Settings.SettingsVersion)
                            setMapByBimProSetting(map, val);
                    }
                    else if (map.BIMProSource == ParameterMapSources.Assembly.GetDescription())
                    {
                        Parameter param = null;
                        // "Weight" is read by the weight GUID rather than by name. Every other
                        // name is looked up on the assembly by name.
                        if (map.BIMProName == "Weight")
                        {
                            param = SpoolAssembly.Assembly.get_Parameter(m_weight.GUID);
                        }
                        else
                        {
                            param = SpoolAssembly.Assembly.LookupParameter(map.BIMProName);
                        }

                        if (param != null)
                        {
                            setMapByParameter(map, param);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BradeLia.Logging.Log.Instance.Error(ex);
                this.ErrorMessages.Add("Unable to apply Spool parameters");
            }
        }

        /// <summary>
        /// Moves the logo to its target point and marks the grid cells under the logo as taken. It
        /// needs a SheetGrid with numeric row and column sizes, and it stops with a message if
        /// either is NaN. With no logo, or no point, only the NaN check runs.
        /// </summary>
        public void SetLogoLocation(SpoolSheetSettings settings, bool useBimProTitleblock)
        {
            try
            {
                if (double.IsNaN(this.SheetGrid.RowHeight) || double.IsNaN(this.SheetGrid.ColumnWidth))
                {
                    ErrorMessages.Add("Could not compute bounds of titleblock. View scales and placement may be incorrect.");
                    return;
                }

                XYZ position = null;

                if (useBimProTitleblock)
                {
                    position = getBimProLogoCoord(settings);
                }
                else
                {
                    // For a custom title block, the point comes from the user's logo location
                    // setting.
                    position = getCustomLogoCoordinate(settings.LogoLocation, Logo);
                }


                if (this.Logo != null && position != null)
                {
                    // Location.Move translates the element by the given vector. The computed point
                    // is therefore added to the logo's current location, not set as an absolute
                    // position.
                    this.Logo.Location.Move(position);

                    // The bounding box is read after the move, in sheet coordinates, so the
                    // covered cells reflect the new position.
                    var bounds = Logo.get_BoundingBox(Sheet);
                    // Convert.ToInt32 rounds to the nearest integer, with halves going to even.
                    // For example, a max Y of 0.65 with a row height of 0.25 gives 2.6, so row 3,
                    // while 2.5 gives row 2. Edge cells can therefore be included or left out.
                    var maxRow = Convert.ToInt32(bounds.Max.Y / this.SheetGrid.RowHeight);
                    var minRow = Convert.ToInt32(bounds.Min.Y / this.SheetGrid.RowHeight);
                    var minCol = Convert.ToInt32(bounds.Min.X / this.SheetGrid.ColumnWidth);
                    var maxCol = Convert.ToInt32(bounds.Max.X / this.SheetGrid.ColumnWidth);

                    // Every cell in the inclusive row and column range is marked. Cells outside
                    // the grid are skipped.
                    for (int cellRow = minRow; cellRow <= maxRow; cellRow++)
                    {
                        for (int cellCol = minCol; cellCol <= maxCol; cellCol++)
                        {
                            if (this.SheetGrid == null ||
                            (
                                (cellCol >= 0 && cellCol < this.SheetGrid.Columns.Length) &&
                                (cellRow >= 0 && cellRow < this.SheetGrid.Rows.Length)
                            ))
                            {
                                this.SheetGrid[cellCol, cellRow].Contents = this.Logo;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.ErrorMessages.Add("Unable to set logo location");
                BradeLia.Logging.Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Writes one BIMPro storage setting into the custom title block parameter named by the
        /// map. It only writes when the parameter exists, is writable and the stored value is not
        /// null. A double, ElementId or int is written as text through ToString when the target
        /// stores a string, and natively otherwise. A string is written as is. Values of any other
        /// type are ignored.
        /// </summary>
        private void setMapByBimProSetting(ParameterMap map, BimProExtensibleStorageManager.Settings setting)
        {
            if (map != null && !string.IsNullOrWhiteSpace(map.ParameterName))
            {
                var param = Titleblock.Instance.LookupParameter(map.ParameterName);
                var storedValue = BimProExtensibleStorageManager.Instance.GetValue(setting);

                if (param != null && storedValue != null && !param.IsReadOnly)
                {
                    if (storedValue is double)
                    {
                        if (param.StorageType == StorageType.String)
                        {
                            param.Set(storedValue.ToString());
                        }
                        else
                        {
                            param.Set((double)storedValue);
                        }
                    }
                    else if (storedValue is ElementId)
                    {
                        if (param.StorageType == StorageType.String)
                        {
                            param.Set(storedValue.ToString());
                        }
                        else
                        {
                            param.Set((ElementId)storedValue);
                        }
                    }
                    else if (storedValue is int)
                    {
                        if (param.StorageType == StorageType.String)
                        {
                            param.Set(storedValue.ToString());
                        }
                        else
                        {
                            param.Set((int)storedValue);
                        }
                    }
                    else if (storedValue is string)
                    {
                        param.Set((string)storedValue);
                    }
                }
            }
        }

        /// <summary>
        /// Copies one assembly parameter into the mapped title block parameter under the same
        /// exists/writable/non-null rules. When the target is text, AsValueString supplies the
        /// source's display form, so a double or id arrives as formatted text rather than its raw
        /// internal value.
        /// </summary>
        private void setMapByParameter(ParameterMap map, Parameter source)
        {
            if (map != null && !string.IsNullOrWhiteSpace(map.ParameterName))
            {
                var dest = Titleblock.Instance.LookupParameter(map.ParameterName);

                if (dest != null && source != null && !dest.IsReadOnly)
                {
                    if (source.StorageType == StorageType.Double)
                    {
                        if (dest.StorageType == StorageType.String)
                        {
                            dest.Set(source.AsValueString());
                        }
                        else
                        {
                            dest.Set(source.AsDouble());
                        }
                    }
                    else if (source.StorageType == StorageType.ElementId)
                    {
                        if (dest.StorageType == StorageType.String)
                        {
                            dest.Set(source.AsValueString());
                        }
                        else
                        {
                            dest.Set(source.AsElementId());
                        }
                    }
                    else if (source.StorageType == StorageType.Integer)
                    {
                        if (dest.StorageType == StorageType.String)
                        {
                            dest.Set(source.AsValueString());
                        }
                        else
                        {
                            dest.Set(source.AsInteger());
                        }
                    }
                    else if (source.StorageType == StorageType.String)
                    {
                        dest.Set(source.AsString());
                    }
                }
            }
        }

        /// <summary>
        /// Writes an arbitrary value, here a project information string, into the mapped title
        /// block parameter. The rules match setMapByBimProSetting, except for ElementId.
        /// </summary>
        private void setMapByValue(ParameterMap map, object source)
        {
            if (map != null && !string.IsNullOrWhiteSpace(map.ParameterName))
            {
                var dest = Titleblock.Instance.LookupParameter(map.ParameterName);

                if (dest != null && source != null && !dest.IsReadOnly)
                {
                    if (source is double)
                    {
                        if (dest.StorageType == StorageType.String)
                        {
                            dest.Set(source.ToString());
                        }
                        else
                        {
                            dest.Set((double)source);
                        }
                    }
                    else if (source is ElementId)
                    {
                        if (dest.StorageType == StorageType.String)
                        {
                            // For a text target, an ElementId is written as the referenced
                            // element's name. If the element cannot be found, the target keeps its
                            // old value.
                            var el = dest.Element.Document.GetElement((ElementId)source);
                            if (el != null)
                            {
                                dest.Set(el.Name);
                            }
                        }
                        else
                        {
                            dest.Set((ElementId)source);
                        }
                    }
                    else if (source is int)
                    {
                        if (dest.StorageType == StorageType.String)
                        {
                            dest.Set(source.ToString());
                        }
                        else
                        {
                            dest.Set((int)source);
                        }
                    }
                    else if (source is string)
                    {
                        dest.Set((string)source);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses between the BIMPro spool-data family and the custom title block mapping. Both
        /// branches already catch their own exceptions, so this catch only sees failures outside
        /// them.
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
                this.ErrorMessages.Add("Unable to set titleblock parameters");
                BradeLia.Logging.Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Builds the SpoolAssembly for the sheet from the assembly's members. Each member id is
        /// resolved through the element pool, and only BIMProElement_Revit entries are kept.
        /// Members of any other type are silently dropped. The doc variable is not used.
        /// </summary>
        public static void ReadSpoolSheetAssembly(ObjectPool<ITraversable> elementPool, AssemblyInstance assembly, 
            SpoolSheet spoolSheet)
        {
            var doc = assembly.Document;

            var spoolAssembly = new SpoolAssembly
            (
                assembly.GetMemberIds()
                    .Select(p => elementPool[p])
                    .OfType<BIMProElement_Revit>()
                    .ToList(), 
                assembly
            );

            spoolSheet.SpoolAssembly = spoolAssembly;
        }

        public static void ReadFabProObjects(FabProObjectFactory factory, SpoolAssembly spoolAssembly, SpoolSheet spoolSheet)
        {
            // Reads the FabPro objects for the spool's elements, creating them where needed, then
            // splits them by ObjectType into cuts, materials, joints and hangers. Objects of any
            // other type are not kept in any list.
            var fabProObjects = factory.ReadOrCreateFabProObjects<FabProObject_Revit>(spoolAssembly.SpoolElements.OfType<BIMProElement>().ToList());

            spoolSheet.FabProCuts = fabProObjects.OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Cut).ToList();
            spoolSheet.FabProMaterials = fabProObjects.OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Material).ToList();
            spoolSheet.FabProJoints = fabProObjects.OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Joint).ToList();
            spoolSheet.FabProHangers = fabProObjects.OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Hanger).ToList();
        }


        /// <summary>
        /// Instance shortcut that needs SpoolAssembly already set.
        /// </summary>
        public void ReadSheet()
        {
            ReadSheet(SpoolAssembly.Assembly, this);
        }

        /// <summary>
        /// Looks up the view sheet belonging to the assembly and stores it on the spool sheet.
        /// Later methods reach the document through Sheet, so this must run first.
        /// </summary>
        public static void ReadSheet(AssemblyInstance assembly, SpoolSheet spoolSheet)
        {
            var doc = assembly.Document;
            var sheet = SpoolHelpers_Revit.GetSpoolViewSheet(assembly);
            spoolSheet.Sheet = sheet;
        }

        /// <summary>
        /// Instance shortcut that forwards this sheet and this object to the static ReadLogo
        /// overload, with an empty string as its third argument.
        /// </summary>
        public void ReadLogo()
        {
            ReadLogo(Sheet, this, string.Empty);
        }

    }
}
