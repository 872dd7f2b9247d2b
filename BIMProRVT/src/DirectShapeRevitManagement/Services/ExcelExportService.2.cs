/*
 * Builds spreadsheet tabs from hanger view models: one bill-of-materials tab made by joining row
 * blocks in a fixed order, plus one tab per hanger type that lists each hanger's values. Each BOM
 * block is a bold header row followed by rows grouped by a key, where quantities are usually item
 * counts multiplied by the hanger's ReportHeader.Quantity, and it ends with a blank spacer row. A
 * category block that gathers no rows beyond its header returns nothing, so it leaves no empty
 * section behind. For the per-type tabs, FilterColumn drops columns that carry no useful data and
 * aligns every row to the same ordered keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DirectShapeModel.PrimaryAnchors;
using DirectShapeModel.PrimaryAnchors.Models;
using DirectShapeParameters;
using HangerWorksPro_Revit.Settings;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.System_Classes;
using ZalraVel.Excel;
using DirectShapeManagement.Models.MonoSettings;
using DirectShapeManagement.Models.Settings;
using DirectShapeControl.Static;

namespace DirectShapeRevitManagement.Services
{
    public class ExcelExportService
    {
        /// <summary>
        /// Stores the context as given; GetBOMHeader later reads its Job for the project name and
        /// number.
        /// </summary>
        public ExcelExportService(ProjectManagementContext projectManagementContext)
        {
            ProjectManagementContext = projectManagementContext;
        }

        public ProjectManagementContext ProjectManagementContext { get; }

        /// <summary>
        /// Blocks are appended in call order, so this sequence is the top-to-bottom layout of the
        /// sheet; each block carries its own trailing blank row as a separator. The result is a
        /// single-tab list.
        /// </summary>
        public IEnumerable<Tab> ExportBOMToExcel(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var tabs = new List<Tab>();
            var rows = new List<IEnumerable<TabCell>>();
            
            rows.AddRange(GetBOMHeader(hangerViewModels));
            rows.AddRange(GetBOMRods(hangerViewModels));
            rows.AddRange(GetBOMAnchors(hangerViewModels));
            rows.AddRange(GetBOMHardware(hangerViewModels));
            rows.AddRange(GetBOMBeamClamps(hangerViewModels));
            rows.AddRange(GetBOMHangerType(hangerViewModels));
            rows.AddRange(GetBOMHangerTypeStrut(hangerViewModels));
            rows.AddRange(GetBOMInsulationInsert(hangerViewModels));
            rows.AddRange(GetBOMClamps(hangerViewModels));
            
            tabs.Add(new Tab("Bill of Materials (BOM)", rows));
            
            return tabs;
        }

        /// <summary>
        /// Hangers are grouped by ReportHeader.Type and each group becomes a tab named after that
        /// type.
        /// </summary>
        public IEnumerable<Tab> ExportHangersToExcel(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var tabs = new List<Tab>();
            foreach (var hangerVMsPerType in hangerViewModels.GroupBy(vm => vm.ReportHeader.Type))
            {
                var tab = new List<List<TabCell>>();
                var type = hangerVMsPerType.Key;
                // FilterColumn returns rows whose items all follow the same key order, so the
                // header row built from the first row matches every later row.
                foreach (var cleanedHangerVMs in FilterColumn(hangerVMsPerType.Select(vm => vm.GetValues())))
                {
                    // The bold header row of item keys is written once, just before the first data
                    // row.
                    if (!tab.Any())
                        tab.Add(cleanedHangerVMs.Select(item => new TabCell(item.Key, 11, true)).ToList());
                    
                    tab.Add(cleanedHangerVMs.Select(item => new TabCell(item)).ToList());
                }
                tabs.Add(new Tab(type, tab));
            }
            return tabs;
        }
        
        /// <summary>
        /// Yields title, blank line, project name, project number, package list and a closing blank
        /// row, in that order.
        /// </summary>
        private IEnumerable<IEnumerable<TabCell>> GetBOMHeader(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var job = ProjectManagementContext.Job;
            var header = new List<IEnumerable<TabCell>>
            {
                // BOM HEADER
                new List<TabCell> {new TabCell("Bill of Materials (BOM) - All Elements for Purchasing", 16, true)},
                Enumerable.Empty<TabCell>(),

                // PROJECT NAME
                new List<TabCell> {new TabCell("Project Name", 11, true), new TabCell(job.JobName, 11)},

                // PROJECT NUMBER
                new List<TabCell> {new TabCell("Project Number", 11, true)!, new TabCell(job.JobNumber, 11)},
            };


            // Distinct package names with empty ones removed, joined by commas; for example "A",
            // "A", "", "B" gives "A, B".
            var packageNames = hangerViewModels.Select(vm => vm.ReportHeader.PackageName).Distinct().Where(name => !string.IsNullOrEmpty(name));
            var packageName = string.Join(", ", packageNames);

            // PACKAGE(S)
            header.Add(new List<TabCell> { new TabCell("Package(s)", 11, true), new TabCell(packageName, 11) });

            // The header already holds five rows at this point, so the spacer row is always
            // appended.
            if (!header.IsNullOrEmpty())
                header.Add(Enumerable.Empty<TabCell>());

            return header;
        }

        /// <summary>
        /// Totals rod length per rod size, weighting each rod by the quantity of the hanger it
        /// belongs to.
        /// </summary>
        private IEnumerable<IEnumerable<TabCell>> GetBOMRods(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var rods = new List<IEnumerable<TabCell>>
                {TabCell.Create(new List<object> {"Rods", "Size", "Length Totals"}, 11, true)};

            const LengthUnits lengthUnit = LengthUnits.FractionalFootInches;
            // Null view models and null rod lists are skipped here, so hangers without rod data
            // add nothing.
            var groupedItems =
                from vm in hangerViewModels
                where vm?.ReportBody?.BillOfMaterial_Rods != null
                from r in vm.ReportBody.BillOfMaterial_Rods
                let x = new
                {
                    vm.ReportHeader.Quantity,
                    Length = new Length(r.TotalRodLength, LengthUnits.FractionalInches),
                    r.RodSize
                }
                group x by x.RodSize;
            
            foreach (var grouping in groupedItems)
            {
                // Sums in fractional inches; two rods of 12 inches, each on a hanger with quantity
                // 3, give 12×3 + 12×3 = 72.
                var length = grouping.Sum(r => r.Length.Value * r.Quantity);
                // The inch total is read in FractionalFootInches and wrapped again so that
                // DisplayValue gives the foot-inch text.
                var formattedLength = new Length(new Length(length, LengthUnits.FractionalInches)[lengthUnit], lengthUnit);
                // The rod size key fills both the name column and the size column.
                rods.Add(TabCell.Create(new List<object> {grouping.Key, grouping.Key, formattedLength.DisplayValue}, 11));
            }
            
            
            // Only the header row means no rods were found, so the block is dropped from the BOM.
            if (rods.Count <= 1)
                return Enumerable.Empty<IEnumerable<TabCell>>();
            
            if (!rods.IsNullOrEmpty())
                rods.Add(Enumerable.Empty<TabCell>());
            
            return rods;
        }

        /// <summary>
        /// Groups upper attachments by their description, leaving out empty descriptions, and
        /// totals them across hangers.
        /// </summary>
        private IEnumerable<IEnumerable<TabCell>> GetBOMAnchors(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var anchors = new List<IEnumerable<TabCell>>
                {TabCell.Create(new List<object> {"Anchor Name", "Size", "Length Totals", "Quantity"}, 11, true)};
            
            var anchorManager = PrimaryAnchorManager.GetInstance();
            var groupedItems =
                from vm in hangerViewModels
                from a in vm.ReportBody.BillOfMaterial_UpperAttachment
                select new
                {
                    vm.ReportHeader.Quantity,
                    PrimaryAttachmentQuantity = a.Quantity,
                    UpperAttachment = a.UpperAttachment,
                }
                into x
                group x by x.UpperAttachment
                into d
                where d.Key != string.Empty
                select d;

            
            foreach (var grouping in groupedItems)
            {
                var description = grouping.Key;
                
                // The size column comes from the matching PrimaryAnchor; when none is found, the
                // size cell is left empty.
                PrimaryAnchor primaryAnchor = anchorManager.GetAnchorByDescription(description, 1);
                var connectionSizes = primaryAnchor != null ? primaryAnchor.GetConnectionSizes() : Enumerable.Empty<string>();
                // Repeated connection sizes are collapsed before joining, so the cell lists each
                // size once.
                var connectionSize = !connectionSizes.IsNullOrEmpty() ? string.Join(", ", connectionSizes.Distinct()) : string.Empty;

                // The quantity is attachment count times hanger quantity, summed; 2 anchors on a
                // hanger of quantity 5 plus 1 on a hanger of quantity 4 gives 14.
                anchors.Add(TabCell.Create(new List<object>
                {
                    description,
                    connectionSize,
                    "N/A",
                    grouping.Sum(a => a.PrimaryAttachmentQuantity * a.Quantity) 
                }, 11));
            }
            
            
            if (anchors.Count <= 1)
                return Enumerable.Empty<IEnumerable<TabCell>>();

            if (!anchors.IsNullOrEmpty())
                anchors.Add(Enumerable.Empty<TabCell>());

            return anchors;
        }

        /// <summary>
        /// Totals beam clamps by name across hangers that have a non-empty beam clamp list.
        /// </summary>
        private IEnumerable<IEnumerable<TabCell>> GetBOMBeamClamps(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var beamClamps = new List<IEnumerable<TabCell>>
                {TabCell.Create(new List<object> {"Beam Clamps", "Size", "Length Totals", "Quantity"}, 11, true)};

            var groupedItems = hangerViewModels
                .Where(vm => !vm.ReportBody.BillOfMaterial_BeamClamps.IsNullOrEmpty())
                .SelectMany(vm => vm.ReportBody.BillOfMaterial_BeamClamps, (vm, bom) => new
                {
                    HangersQuantity = vm.ReportHeader.Quantity,
                    bom.Quantity,
                    bom.Size,
                    bom.Name
                }).GroupBy(a => a.Name);

            // With no beam clamp entries at all, this returns an empty block straight away, before
            // any rows are built.
            if (groupedItems.IsNullOrEmpty())
                return new List<IEnumerable<TabCell>>();

            foreach (var grouping in groupedItems)
            {
                // Entries named Constants.None are placeholders and are not listed.
                if (grouping.Key == Constants.None) continue;
                // The size shown is taken from the first entry of the group only, even if other
                // entries with the same name carry different sizes.
                var firstItem = grouping.FirstOrDefault();
                var size = firstItem?.Size ?? string.Empty;
                beamClamps.Add(TabCell.Create(new List<object>
                {
                    grouping.Key,
                    size,
                    "N/A",
                    grouping.Sum(a => a.Quantity * a.HangersQuantity)
                }, 11));
            }


            if (beamClamps.Count <= 1)
                return Enumerable.Empty<IEnumerable<TabCell>>();

            if (!beamClamps.IsNullOrEmpty())
                beamClamps.Add(Enumerable.Empty<TabCell>());

            return beamClamps;
        }

        /// <summary>
        /// Totals hardware items by description; the size column shows the distinct rod diameters
        /// seen for that item.
        /// </summary>
        private IEnumerable<IEnumerable<TabCell>> GetBOMHardware(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var hardware = new List<IEnumerable<TabCell>>
                {TabCell.Create(new List<object> {"Hardware", "Size", "Length Totals", "Quantity"}, 11, true)};
            
            var groupedItems =
                from vm in hangerViewModels
                from bom in vm.ReportBody.BillOfMaterial_Hardware.Items
                select new
                {
                    vm.ReportHeader.Quantity,
                    HarwareQuantity = bom.Quantity,
                    Diameter = bom.RodDiameter,
                    Name = bom.Description,
                }
                into a
                group a by a.Name;

            foreach (var grouping in groupedItems)
            {
            	// Items named Constants.None are skipped, so they never reach the purchasing list.
            	if (grouping.Key == Constants.None) continue;

                // Diameters are de-duplicated before joining; the values 3/8, 1/2, 3/8 give "3/8,
                // 1/2".
                var rodDiameters = string.Join(", ", grouping.Select(h => h.Diameter).Distinct());
                hardware.Add(TabCell.Create(new List<object>
                {
                    grouping.Key,
                    rodDiameters,
                    "N/A",
                    grouping.Sum(a => a.HarwareQuantity * a.Quantity)
                }, 11));
            }

            
            if (hardware.Count <= 1)
                return Enumerable.Empty<IEnumerable<TabCell>>();

            if (!hardware.IsNullOrEmpty())
                hardware.Add(Enumerable.Empty<TabCell>());

            return hardware;
        }

        /// <summary>
        /// Covers only MonoHangerParameter_ViewModel entries, grouped by hanger type; with none
        /// present, the block is omitted.
        /// </summary>
        private IEnumerable<IEnumerable<TabCell>> GetBOMHangerType(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var monoHangersVm = hangerViewModels.OfType<MonoHangerParameter_ViewModel>();
            if (!monoHangersVm.Any())
                return Enumerable.Empty<IEnumerable<TabCell>>();

            var hangerType = new List<IEnumerable<TabCell>>
                {TabCell.Create(new List<object> {"Hanger Type", "Size", "Length Totals", "Quantity"}, 11, true)};

            var groupedItems = monoHangersVm.Select(vm => new
            {
                vm.ReportHeader.Quantity,
                vm.ReportHeader.Type,
                vm.ReportViewModel.Hanger
            }).GroupBy(vm => vm.Type);

            foreach (var grouping in groupedItems)
            {
                // Each view model's own hanger sizes are first joined into one string.
                var data = grouping.Select(vm => new
                {
                    vm.Quantity,
                    HangerSizes = string.Join(", ", vm.Hanger.Select(h => h.HangerSize))
                });

                // Distinct works on those joined strings, not on single sizes, so "1, 2" and "2"
                // both appear in "1, 2, 2".
                var hangerSizes = string.Join(", ", data.Select(s => s.HangerSizes).Distinct());
                // The quantity is the sum of hanger quantities, one per view model, with no
                // per-item multiplier.
                var quantity = data.Sum(s => s.Quantity);

                hangerType.Add(TabCell.Create(new List<object>
                {
                    grouping.Key,
                    hangerSizes,
                    "N/A",
                    quantity
                }, 11));
            }

            if (hangerType.Count <= 1)
                return Enumerable.Empty<IEnumerable<TabCell>>();

            if (!hangerType.IsNullOrEmpty())
                hangerType.Add(Enumerable.Empty<TabCell>());

            return hangerType;
        }

        /// <summary>
        /// Covers only MultipleHangerParameter_ViewModel entries and totals their channels by strut
        /// type.
        /// </summary>
        private IEnumerable<IEnumerable<TabCell>> GetBOMHangerTypeStrut(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var multipleHangersVm = hangerViewModels.OfType<MultipleHangerParameter_ViewModel>();
            if (!multipleHangersVm.Any())
                return Enumerable.Empty<IEnumerable<TabCell>>();

            var hangerType = new List<IEnumerable<TabCell>>
                {TabCell.Create(new List<object> {"Hanger Type - Strut", "Size", "Length Totals", "Quantity"}, 11, true)};

            var groupedItems = multipleHangersVm
                .SelectMany(vm => vm.ReportViewModel.Channels, (vm, ch) => new
                {
                    vm.ReportHeader.Quantity,
                    ch.ChannelDepth,
                    ch.StrutType
                }).GroupBy(vm => vm.StrutType);

            foreach (var grouping in groupedItems)
            {
                var channelDepth = string.Join(", ", grouping.Select(vm => vm.ChannelDepth).Distinct());
                // Each channel adds its hanger's quantity, so a hanger with two channels of the
                // same strut type is counted twice.
                var totalQuantity = grouping.Sum(s => s.Quantity);
                // Each channel depth is read as fractional inches, converted to
                // FractionalFootInches, multiplied by the hanger quantity, and then summed per
                // strut type.
                var lengths = grouping.Sum(vm => new Length(vm.ChannelDepth, LengthUnits.FractionalInches)[LengthUnits.FractionalFootInches] * vm.Quantity);
                // The summed value is wrapped back into a Length only so that DisplayValue formats
                // it.
                var length = new Length(lengths, LengthUnits.FractionalFootInches).DisplayValue;

                hangerType.Add(TabCell.Create(new List<object>
                {
                    grouping.Key,
                    channelDepth,
                    length,
                    totalQuantity
                }, 11));
            }

            if (hangerType.Count <= 1)
                return Enumerable.Empty<IEnumerable<TabCell>>();

            if (!hangerType.IsNullOrEmpty())
                hangerType.Add(Enumerable.Empty<TabCell>());

            return hangerType;
        }

        /// <summary>
        /// Totals insulation inserts per insulation type and pipe-plus-insulation thickness pair;
        /// the third header column is blank.
        /// </summary>
        private IEnumerable<IEnumerable<TabCell>> GetBOMInsulationInsert(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var insulationInserts = new List<IEnumerable<TabCell>>
                {TabCell.Create(new List<object> {"Insulation Insert Type", "Size", "", "Quantity"}, 11, true)};

            var groupedItems = hangerViewModels
                .SelectMany(vm => vm.ReportBody.BillOfMaterial_Insulation, (vm, ins) => new
                {
                    HangersQuantity = vm.ReportHeader.Quantity,
                    InsulationsQuantity = ins.Quantity,
                    ins.PipeAndInsulationThickness,
                    ins.Insulation
                }).GroupBy(vm => new {vm.Insulation, vm.PipeAndInsulationThickness});

            foreach (var grouping in groupedItems)
            {
                var quantity = grouping.Sum(s => s.HangersQuantity * s.InsulationsQuantity);
                // Groups whose weighted total is zero or negative are not listed, so unused insert
                // types stay off the sheet.
                if (quantity <= 0) continue;

                insulationInserts.Add(TabCell.Create(new List<object>
                {
                    grouping.Key.Insulation,
                    grouping.Key.PipeAndInsulationThickness,
                    "N/A",
                    quantity
                }, 11));
            }

            if (insulationInserts.Count <= 1)
                return Enumerable.Empty<IEnumerable<TabCell>>();

            if (!insulationInserts.IsNullOrEmpty())
                insulationInserts.Add(Enumerable.Empty<TabCell>());

            return insulationInserts;
        }

        /// <summary>
        /// Totals clamps on multiple hangers per clamp type and size pair, weighting each by hanger
        /// quantity.
        /// </summary>
        private IEnumerable<IEnumerable<TabCell>> GetBOMClamps(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var multipleHangersVm = hangerViewModels.OfType<MultipleHangerParameter_ViewModel>();
            if (!multipleHangersVm.Any())
                return Enumerable.Empty<IEnumerable<TabCell>>();

            var clamps = new List<IEnumerable<TabCell>>
                {TabCell.Create(new List<object> {"Clamps", "Size", "", "Quantity"}, 11, true)};

            var groupedItems = multipleHangersVm
                .SelectMany(vm => vm.ReportViewModel.BillOfMaterial_Clamps, (vm, cl) => new
                {
                    HangersQuantity = vm.ReportHeader.Quantity,
                    cl.Type,
                    cl.Size,
                    ClampsQuantity = cl.Quantity
                }).GroupBy(vm => new {vm.Type, vm.Size});

            foreach (var grouping in groupedItems)
            {
                var quantity = grouping.Sum(s => s.HangersQuantity * s.ClampsQuantity);
                // Zero or negative totals are dropped, as in the insulation block.
                if (quantity <= 0) continue;

                clamps.Add(TabCell.Create(new List<object>
                {
                    grouping.Key.Type,
                    grouping.Key.Size,
                    "N/A",
                    quantity
                }, 11));
            }

            if (clamps.Count <= 1)
                return Enumerable.Empty<IEnumerable<TabCell>>();

            if (!clamps.IsNullOrEmpty())
                clamps.Add(Enumerable.Empty<TabCell>());

            return clamps;
        }

        /// <summary>
        /// Decides which keys to keep by looking at all values under each key across every row,
        /// then rebuilds each row in that key order.
        /// </summary>
        private static IEnumerable<IEnumerable<TabItem>> FilterColumn(IEnumerable<IEnumerable<TabItem>> matrix)
        {
            // The matrix is read into a list first because it is walked twice: once to choose
            // columns and once to build rows.
            var rows = matrix.ToList();
            if (!rows.Any())
                return Enumerable.Empty<IEnumerable<TabItem>>();

            // Kept keys follow their first appearance across the rows; this query is lazy and runs
            // again each time a row is enumerated.
            var validKeys = rows.SelectMany(r => r)
                                .GroupBy(r => r.Key)
                                .Where(ShouldKeepColumn)
                                .Select(c => c.Key);

            var result = new List<IEnumerable<TabItem>>();

            // Each row becomes a key lookup; if a key repeats within one row, its last item wins.
            foreach (var row in rows.Select(row => row.GroupBy(x => x.Key).ToDictionary(x => x.Key, x => x.Last())))
            {
                // Keys a row lacks are filled with an empty-string item, so every row has the same
                // columns in the same order.
                result.Add(validKeys.Select(key => row.TryGetValue(key, out var item) ? item : new TabItem(key, string.Empty)));
            }

            return result;
        }

        /// <summary>
        /// Keeps a column when any cell is mandatory, or when every cell is non-null and none is a
        /// string, or when at least one string cell has text. For example, a column holding 5 and
        /// "" is dropped: it contains a string, and that string is empty.
        /// </summary>
        private static bool ShouldKeepColumn(IEnumerable<TabItem> rows)
        {
            // Materializes once so that the three checks below do not enumerate the grouping
            // again.
            var tabItems = rows as TabItem[] ?? rows.ToArray();
            // ItemsAreNotString reads cell.Value with no null guard, so it sits after the
            // all-non-null check and only runs once that check has passed.
            return tabItems.Any(cell => cell is {IsMandatory: true}) ||
                   (tabItems.All(cell => cell?.Value is not null) && ItemsAreNotString(tabItems))  ||
                   StringValuesAreNotNullOrEmpty(tabItems);
        }

        private static bool ItemsAreNotString(IEnumerable<TabItem> rows) =>
            rows.All(cell => cell.Value is not string);

        /// <summary>
        /// True only when at least one string value has text; a column with no string values gives
        /// false, because All over an empty set is true.
        /// </summary>
        private static bool StringValuesAreNotNullOrEmpty(IEnumerable<TabItem> rows) =>
            !rows.Where(cell => cell.Value is string).All(cell => string.IsNullOrEmpty(cell.Value as string));
    }
}
