/*
 * Turns a collection of hanger view models into spreadsheet tabs: one bill-of-materials tab, or
 * one tab per hanger type. ExportBOMToExcel stacks a project header block and ten part-section
 * builders into a single matrix. Each builder flattens one part list from the view models, groups
 * it, multiplies per-hanger counts by the hanger quantity and sorts its data rows by the parsed
 * size column. It then ends with a blank spacer row, or adds nothing when it finds no rows.
 * ExportHangersToExcel writes each view model's key/value items as a row, after FilterColumn drops
 * columns that carry no data. The only shared state is the project context read by the header
 * block.
 */
using DirectShapeParameters;
using ZalraVel.Excel;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.System_Classes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeRevitManagement.Services
{
    public class ExcelExportService
    {
        /// <summary>
        /// Gets the <see cref="ProjectManagementContext"/>
        /// </summary>
        public ProjectManagementContext ProjectManagementContext { get; }

        public ExcelExportService(ProjectManagementContext projectManagementContext) => ProjectManagementContext = projectManagementContext;

        /// <summary>
        /// Produces a single tab of stacked sections. Every section already carries its own
        /// column-header row and trailing blank row, so the matrix is a plain concatenation with no
        /// separators added here.
        /// </summary>
        public IEnumerable<Tab> ExportBOMToExcel(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var tabs = new List<Tab>();

            var matrix = new List<IEnumerable<TabCell>>();

            // The order of these calls is the row order in the sheet; a section with no rows adds
            // nothing, so the sections after it move up.
            matrix.AddRange(GetBOMHeader(hangerViewModels));
            matrix.AddRange(GetBOMRods(hangerViewModels));
            matrix.AddRange(GetBOMAnchors(hangerViewModels));
            matrix.AddRange(GetBOMHardware(hangerViewModels));
            matrix.AddRange(GetBOMJamNuts(hangerViewModels));
            matrix.AddRange(GetBOMRodCoupling(hangerViewModels));
            matrix.AddRange(GetBOMBeamClamps(hangerViewModels));
            matrix.AddRange(GetBOMHangerType(hangerViewModels));
            matrix.AddRange(GetBOMHangerTypeStrut(hangerViewModels));
            matrix.AddRange(GetBOMInsulationInsert(hangerViewModels));
            matrix.AddRange(GetBOMClamps(hangerViewModels));

            tabs.Add(new Tab("Bill of Materials (BOM)", matrix));

            return tabs;
        }

        /// <summary>
        /// Builds one tab per distinct ReportHeader.Type, titled with that type. Every view model
        /// in the group becomes one row of its GetValues items, after columns with no content
        /// across the whole group have been removed.
        /// </summary>
        public IEnumerable<Tab> ExportHangersToExcel(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var tabs = new List<Tab>();

            foreach (var groupByHangerType in hangerViewModels.GroupBy(vm => vm.ReportHeader.Type))
            {
                var matrix = new List<List<TabCell>>();

                var headerViewModels = groupByHangerType.Select(vm => vm.GetValues());
                // Filtering runs per group, so a column kept in one hanger type's tab can be
                // dropped from another's.
                var fiterredHeaderVMs = FilterColumn(headerViewModels);
                var title = groupByHangerType.Key;

                foreach (var headerVM in fiterredHeaderVMs)
                {
                    // The first row also supplies the header. FilterColumn gives every row the
                    // same keys in the same order, so the keys of the first row label all columns.
                    if (!matrix.Any())
                    {
                        var headers = headerVM.Select(item => new TabCell(item.Key, isMandatory: true)).ToList();

                        matrix.Add(headers);
                    }

                    matrix.Add(headerVM.Select(item => new TabCell(item)).ToList());
                }

                tabs.Add(new Tab(title, matrix));
            }

            return tabs;
        }

        /// <summary>
        /// Builds the fixed opening block: a title row, a blank row, project name and number from
        /// the context's Job, and the package names. Package names come from every view model, with
        /// blanks dropped and duplicates removed before joining; for example A, B, A and an empty
        /// name give "A, B".
        /// </summary>
        private IEnumerable<IEnumerable<TabCell>> GetBOMHeader(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var job = this.ProjectManagementContext.Job;
            var packageNames = hangerViewModels
                .Select(vm => vm.ReportHeader.PackageName)
                .Where(name => !string.IsNullOrEmpty(name))
                .Distinct();
            var combinedPackages = string.Join(", ", packageNames);

            var result = new List<IEnumerable<TabCell>>
            {
                new List<TabCell>
                {
                    new TabCell("Bill of Materials (BOM) - All Elements for Purchasing", isMandatory: true, fontSize: 16),
                },
                Enumerable.Empty<TabCell>(),
                new List<TabCell>
                {
                    new TabCell("Project Name", isMandatory: true),
                    new TabCell(job.JobName),
                },
                new List<TabCell>
                {
                    new TabCell("Project Number", isMandatory: true),
                    new TabCell(job.JobNumber),
                },
                new List<TabCell>
                {
                    new TabCell("Package(s)", isMandatory: true),
                    new TabCell(combinedPackages),
                },
            };

            // The list holds the five rows above at this point, so the spacer row is appended and
            // separates the block from the first part section.
            if (!result.IsNullOrEmpty())
            {
                result.Add(Enumerable.Empty<TabCell>());
            }

            return result;
        }

        /// <summary>
        /// Sums rod length per rod size. Each rod's TotalRodLength is read as fractional inches and
        /// weighted by its hanger's quantity; view models with no report body are skipped as well.
        /// </summary>
        private IEnumerable<IEnumerable<TabCell>> GetBOMRods(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var bomRows = new List<IEnumerable<TabCell>>()
            {
                TabCell.Create(new List<object>() { "Rods", "Size", "Length Totals" }, isMandatory: true)
            };

            // View models with no report body or rod list are skipped before flattening.
            var bomItems = hangerViewModels
                .Where(vm => vm?.ReportBody?.BillOfMaterial_Rods != null)
                .SelectMany(
                    vm => vm.ReportBody.BillOfMaterial_Rods,
                    (o, r) => new
                    {
                        r.RodSize,
                        Length = new Length(r.TotalRodLength, LengthUnits.FractionalInches),
                        HangersQuantity = o.ReportHeader.Quantity
                    })
                .GroupBy(r => r.RodSize)
                .ToList();

            foreach (var bom in bomItems)
            {
                // The weighted inch total is read back in FractionalFootInches and wrapped in a
                // Length of that unit, whose DisplayValue fills Length Totals. Example: 18 inches
                // on a hanger of quantity 4 plus 24 inches on one of quantity 2 gives 72 + 48 =
                // 120 inches, that is 10 feet.
                var sumLength = new Length(new Length(bom.Sum(r => r.Length.Value * r.HangersQuantity), LengthUnits.FractionalInches)[LengthUnits.FractionalFootInches], LengthUnits.FractionalFootInches);
                // The rod size fills both the name and Size columns; SortBOMRowsBySize orders on
                // the Size column.
                bomRows.Add(TabCell.Create(new List<object> { bom.Key, bom.Key, sumLength.DisplayValue }, isMandatory: false));
            }

            // A count of one means only the column-header row exists. The whole section is then
            // omitted, header included, rather than showing an empty table; every section builder
            // below follows the same rule.
            if (bomRows.Count <= 1) return Enumerable.Empty<IEnumerable<TabCell>>();

            SortBOMRowsBySize(bomRows, 1);

            if (!bomRows.IsNullOrEmpty())
            {
                bomRows.Add(Enumerable.Empty<TabCell>());
            }

            return bomRows;
        }

        /// <summary>
        /// Lists upper attachments that resolve to a known primary anchor, with their connection
        /// sizes and weighted quantities.
        /// </summary>
        private IEnumerable<IEnumerable<TabCell>> GetBOMAnchors(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var bomRows = new List<IEnumerable<TabCell>>()
            {
                TabCell.Create(new List<object>() { "Anchor Name", "Size", "Length Totals", "Quantity" }, isMandatory: true),
            };

            // Connection sizes come from the PrimaryAnchorManager instance, which is looked up by
            // the attachment description.
            var anchorManager = DirectShapeModel.PrimaryAnchors.PrimaryAnchorManager.GetInstance();

            // Attachments are grouped by description across all hangers, and a group whose
            // description is the empty string is dropped.
            var bomItems = hangerViewModels
                .SelectMany(
                    vm => vm.ReportBody.BillOfMaterial_UpperAttachment,
                    (o, bom) => new
                    {
                        HangersQuantity = o.ReportHeader.Quantity,
                        UpperAttachmentQuantity = bom.Quantity,
                        bom.UpperAttachment,
                    })
                .GroupBy(a => a.UpperAttachment)
                .Where(x => x.Key != string.Empty)
                .ToList();

            foreach (var bom in bomItems)
            {
                var upperAttachment = bom.Key;

                var primaryAnchor = anchorManager.GetAnchorByDescription(upperAttachment);

                // A description the manager cannot resolve produces no row, so its quantities are
                // left out of the BOM.
                if (primaryAnchor == null) continue;

                var sizes = primaryAnchor.GetConnectionSizes();
                // Repeated connection sizes are listed once, for example 3/8, 3/8, 1/2 become
                // "3/8, 1/2". Such a multi-size string parses to double.MaxValue in
                // ParseFractionToDecimal, so it sorts after single sizes.
                var sizesStr = !sizes.IsNullOrEmpty()
                    ? string.Join(", ", sizes.Distinct())
                    : string.Empty;

                // Quantity is the per-hanger attachment count times the hanger quantity, summed
                // over the group. Example: counts 2 and 1 on hangers of quantity 3 and 5 give 2*3
                // + 1*5 = 11.
                bomRows.Add(TabCell.Create(new List<object> { upperAttachment, sizesStr, "N/A", bom.Sum(a => a.UpperAttachmentQuantity * a.HangersQuantity) }, isMandatory: false));
            }

            if (bomRows.Count <= 1) return Enumerable.Empty<IEnumerable<TabCell>>();

            SortBOMRowsBySize(bomRows, 1);

            if (!bomRows.IsNullOrEmpty())
            {
                bomRows.Add(Enumerable.Empty<TabCell>());
            }

            return bomRows;
        }

        /// <summary>
        /// Lists beam clamps by name. Hangers whose beam-clamp list has no entries are skipped
        /// before flattening.
        /// </summary>
        private IEnumerable<IEnumerable<TabCell>> GetBOMBeamClamps(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var bomRows = new List<IEnumerable<TabCell>>()
            {
                TabCell.Create(new List<object>() { "Beam Clamps", "Size", "Length Totals", "Quantity" }, isMandatory: true),
            };

            var bomItems = hangerViewModels.Where(vm => !vm.ReportBody.BillOfMaterial_BeamClamps.IsNullOrEmpty())
                .SelectMany(
                    vm => vm.ReportBody.BillOfMaterial_BeamClamps,
                    (o, bom) => new
                    {
                        HangersQuantity = o.ReportHeader.Quantity,
                        bom.Quantity,
                        bom.Size,
                        bom.Name
                    })
                .GroupBy(a => a.Name);
            // With no groups at all, the section contributes no rows.
            if (bomItems.IsNullOrEmpty()) return new List<IEnumerable<TabCell>>();

            foreach (var bom in bomItems)
            {
                // Groups whose name equals the None constant produce no row.
                if (bom.Key == DirectShapeControl.Static.Constants.None) continue;

                // The size comes from the group's first entry only. Clamps that share a name but
                // list different sizes still share one row, which shows that first size.
                var beamClampSize = bom.FirstOrDefault()?.Size ?? string.Empty;

                bomRows.Add(TabCell.Create(new List<object> { bom.Key, beamClampSize, "N/A", bom.Sum(a => a.Quantity * a.HangersQuantity) }, isMandatory: false));
            }

            if (bomRows.Count <= 1) return Enumerable.Empty<IEnumerable<TabCell>>();

            SortBOMRowsBySize(bomRows, 1);

            if (!bomRows.IsNullOrEmpty())
            {
                bomRows.Add(Enumerable.Empty<TabCell>());
            }

            return bomRows;
        }

        /// <summary>
        /// Groups hardware by description and rod diameter together, so the same item in two
        /// diameters yields two rows. Quantity is the item count times the hanger quantity, summed
        /// as for anchors.
        /// </summary>
        private IEnumerable<IEnumerable<TabCell>> GetBOMHardware(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var bomRows = new List<IEnumerable<TabCell>>()
            {
                TabCell.Create(new List<object>() { "Hardware", "Size", "Length Totals", "Quantity" }, isMandatory: true),
            };

            var bomItems = hangerViewModels.SelectMany(
                    vm => vm.ReportBody.BillOfMaterial_Hardware.Items,
                    (o, bom) => new
                    {
                        HangersQuantity = o.ReportHeader.Quantity,
                        HardwaresQuantity = bom.Quantity,
                        bom.RodDiameter,
                        bom.Description
                    })
                .GroupBy(a => new
                {
                    a.Description,
                    a.RodDiameter,
                });

            foreach (var bom in bomItems)
            {
                // Entries with an empty description or the None description are left out.
                if (bom.Key.Description == DirectShapeControl.Static.Constants.None || string.IsNullOrEmpty(bom.Key.Description)) continue;

                bomRows.Add(TabCell.Create(new List<object> { bom.Key.Description, bom.Key.RodDiameter, "N/A", bom.Sum(a => a.HardwaresQuantity * a.HangersQuantity) }, isMandatory: false));
            }

            if (bomRows.Count <= 1) return Enumerable.Empty<IEnumerable<TabCell>>();

            SortBOMRowsBySize(bomRows, 1);

            if (!bomRows.IsNullOrEmpty())
            {
                bomRows.Add(Enumerable.Empty<TabCell>());
            }

            return bomRows;
        }

        /// <summary>
        /// Uses the same grouping, filtering and quantity rule as GetBOMHardware, applied to the
        /// jam-nut list.
        /// </summary>
        private IEnumerable<IEnumerable<TabCell>> GetBOMJamNuts(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var bomRows = new List<IEnumerable<TabCell>>()
            {
                TabCell.Create(new List<object>() { "Jam Nuts", "Size", "Length Totals", "Quantity" }, isMandatory: true),
            };

            var bomItems = hangerViewModels.SelectMany(
                    vm => vm.ReportBody.BillOfMaterial_JamNuts.Items,
                    (o, bom) => new
                    {
                        HangersQuantity = o.ReportHeader.Quantity,
                        JamNutsQuantity = bom.Quantity,
                        bom.RodDiameter,
                        bom.Description
                    })
                .GroupBy(a => new
                {
                    a.Description,
                    a.RodDiameter,
                });

            foreach (var bom in bomItems)
            {
                if (bom.Key.Description == DirectShapeControl.Static.Constants.None || string.IsNullOrEmpty(bom.Key.Description)) continue;

                bomRows.Add(TabCell.Create(new List<object> { bom.Key.Description, bom.Key.RodDiameter, "N/A", bom.Sum(a => a.JamNutsQuantity * a.HangersQuantity) }, isMandatory: false));
            }

            if (bomRows.Count <= 1) return Enumerable.Empty<IEnumerable<TabCell>>();

            SortBOMRowsBySize(bomRows, 1);

            if (!bomRows.IsNullOrEmpty())
            {
                bomRows.Add(Enumerable.Empty<TabCell>());
            }

            return bomRows;
        }

        /// <summary>
        /// Uses the same grouping, filtering and quantity rule as GetBOMHardware, applied to the
        /// rod-coupling list.
        /// </summary>
        private IEnumerable<IEnumerable<TabCell>> GetBOMRodCoupling(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var bomRows = new List<IEnumerable<TabCell>>()
            {
                TabCell.Create(new List<object>() { "Rod Coupling", "Size", "Length Totals", "Quantity" }, isMandatory: true),
            };

            var bomItems = hangerViewModels.SelectMany(
                    vm => vm.ReportBody.BillOfMaterial_RodCoupling.Items,
                    (o, bom) => new
                    {
                        HangersQuantity = o.ReportHeader.Quantity,
                        RodCouplingQuantity = bom.Quantity,
                        bom.RodDiameter,
                        bom.Description
                    })
                .GroupBy(a => new
                {
                    a.Description,
                    a.RodDiameter,
                });

            foreach (var bom in bomItems)
            {
                if (bom.Key.Description == DirectShapeControl.Static.Constants.None || string.IsNullOrEmpty(bom.Key.Description)) continue;

                bomRows.Add(TabCell.Create(new List<object> { bom.Key.Description, bom.Key.RodDiameter, "N/A", bom.Sum(a => a.RodCouplingQuantity * a.HangersQuantity) }, isMandatory: false));
            }

            if (bomRows.Count <= 1) return Enumerable.Empty<IEnumerable<TabCell>>();

            SortBOMRowsBySize(bomRows, 1);

            if (!bomRows.IsNullOrEmpty())
            {
                bomRows.Add(Enumerable.Empty<TabCell>());
            }

            return bomRows;
        }

        /// <summary>
        /// Counts hangers per hanger type for MonoHangerParameter_ViewModel instances only; the
        /// section is omitted when there are none.
        /// </summary>
        private IEnumerable<IEnumerable<TabCell>> GetBOMHangerType(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var monoHangers = hangerViewModels.OfType<MonoHangerParameter_ViewModel>();
            if (!monoHangers.Any()) return Enumerable.Empty<IEnumerable<TabCell>>();

            var bomRows = new List<IEnumerable<TabCell>>()
            {
                TabCell.Create(new List<object>() { "Hanger Type", "Size", "Length Totals", "Quantity" }, isMandatory: true),
            };

            var bomItems = monoHangers
                .Select(vm => new
                {
                    vm.ReportHeader.Quantity,
                    vm.ReportHeader.Type,
                    vm.ReportViewModel.Hanger
                })
                .GroupBy(vm => vm.Type);

            foreach (var bom in bomItems)
            {
                // Each hanger's own sizes are joined first, and then identical joined strings are
                // collapsed. For example, two hangers sized "1/2" and one sized "3/4" give "1/2,
                // 3/4".
                var monoHangersDetails = bom.Select(vm => new
                {
                    vm.Quantity,
                    HangerSizes = string.Join(", ", vm.Hanger.Select(h => h.HangerSize))
                });

                var sizes = string.Join(", ", monoHangersDetails.Select(s => s.HangerSizes).Distinct());
                // Quantity here is the sum of the hanger quantities alone; no per-part count is
                // multiplied in.
                var quantity = monoHangersDetails.Sum(s => s.Quantity);

                bomRows.Add(TabCell.Create(new List<object> { bom.Key, sizes, "N/A", quantity }, isMandatory: false));
            }

            if (bomRows.Count <= 1) return Enumerable.Empty<IEnumerable<TabCell>>();

            SortBOMRowsBySize(bomRows, 1);

            if (!bomRows.IsNullOrEmpty())
            {
                bomRows.Add(Enumerable.Empty<TabCell>());
            }

            return bomRows;
        }

        /// <summary>
        /// Summarises the channels of MultipleHangerParameter_ViewModel instances by strut type,
        /// and is omitted when there are none.
        /// </summary>
        private IEnumerable<IEnumerable<TabCell>> GetBOMHangerTypeStrut(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var multipleHangerViewModels = hangerViewModels.OfType<MultipleHangerParameter_ViewModel>();
            if (!multipleHangerViewModels.Any()) return Enumerable.Empty<IEnumerable<TabCell>>();

            var bomRows = new List<IEnumerable<TabCell>>()
            {
                TabCell.Create(new List<object>() { "Hanger Type - Strut", "Size", "Length Totals", "Quantity" }, isMandatory: true),
            };

            // Each channel yields one entry carrying its hanger's quantity. A hanger with two
            // channels of the same strut type is therefore counted twice in that group's total.
            var bomItems = multipleHangerViewModels
                .SelectMany(
                    vm => vm.ReportViewModel.Channels,
                    (o, ch) => new
                    {
                        o.ReportHeader.Quantity,
                        ch.ChannelDepth,
                        ch.StrutType
                    })
                .GroupBy(vm => vm.StrutType);

            foreach (var bom in bomItems)
            {
                var channelDepths = string.Join(", ", bom.Select(vm => vm.ChannelDepth).Distinct());
                var totalQuantity = bom.Sum(s => s.Quantity);
                // Each channel depth is converted from fractional inches to foot-inch units, times
                // its hanger quantity, then summed. Example: depths of 1 5/8 on hangers of
                // quantity 4 and 6 give 16.25 inches in total.
                var dimensions = new BradeLia.Maths.Units.Length(
                    bom.Sum(vm =>
                        new Length(vm.ChannelDepth, LengthUnits.FractionalInches)[LengthUnits.FractionalFootInches] *
                        vm.Quantity), LengthUnits.FractionalFootInches)
                   .DisplayValue;
                   
                bomRows.Add(TabCell.Create(new List<object> { bom.Key, channelDepths, dimensions, totalQuantity }, isMandatory: false));
            }

            if (bomRows.Count <= 1) return Enumerable.Empty<IEnumerable<TabCell>>();

            SortBOMRowsBySize(bomRows, 1);

            if (!bomRows.IsNullOrEmpty())
            {
                bomRows.Add(Enumerable.Empty<TabCell>());
            }

            return bomRows;
        }

        /// <summary>
        /// Groups insulation entries by the pair of insulation type and pipe/insulation thickness.
        /// Groups whose weighted total is zero or less produce no row.
        /// </summary>
        private IEnumerable<IEnumerable<TabCell>> GetBOMInsulationInsert(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var bomRows = new List<IEnumerable<TabCell>>()
            {
                TabCell.Create(new List<object> { "Insulation Insert Type", "Size", "", "Quantity" }, isMandatory: true)
            };

            var bomItems = hangerViewModels.SelectMany(
                    vm => vm.ReportBody.BillOfMaterial_Insulation,
                    (o, ins) => new
                    {
                        HangersQuantity = o.ReportHeader.Quantity,
                        ins.Quantity,
                        ins.PipeAndInsulationThickness,
                        ins.Insulation
                    })
                .GroupBy(vm => (vm.Insulation, vm.PipeAndInsulationThickness));

            foreach (var bom in bomItems)
            {
                var totalQuantity = bom.Sum(s => s.HangersQuantity * s.Quantity);

                if (totalQuantity > 0)
                {
                    bomRows.Add(TabCell.Create(new List<object> { bom.Key.Insulation, bom.Key.PipeAndInsulationThickness, "N/A", totalQuantity }, isMandatory: false));
                }
            }

            if (bomRows.Count <= 1) return Enumerable.Empty<IEnumerable<TabCell>>();

            SortBOMRowsBySize(bomRows, 1);

            if (!bomRows.IsNullOrEmpty())
            {
                bomRows.Add(Enumerable.Empty<TabCell>());
            }

            return bomRows;
        }

        /// <summary>
        /// Groups the clamps of multiple-hanger view models by type and size, weighting each count
        /// by the hanger quantity. As with insulation, a total of zero or less produces no row.
        /// </summary>
        private IEnumerable<IEnumerable<TabCell>> GetBOMClamps(ICollection<HangerParameter_ViewModel> hangerViewModels)
        {
            var multipleHangerViewModels = hangerViewModels.OfType<MultipleHangerParameter_ViewModel>();
            if (!multipleHangerViewModels.Any()) return Enumerable.Empty<IEnumerable<TabCell>>();

            var bomRows = new List<IEnumerable<TabCell>>()
            {
                TabCell.Create(new List<object> { "Clamps", "Size", "", "Quantity" }, isMandatory: true)
            };

            var bomItems = multipleHangerViewModels.SelectMany(
                    vm => vm.ReportViewModel.BillOfMaterial_Clamps,
                    (o, cl) => new
                    {
                        HangersQuantity = o.ReportHeader.Quantity,
                        cl.Type,
                        cl.Size,
                        cl.Quantity
                    })
                .GroupBy(vm => (vm.Type, vm.Size));

            foreach (var bom in bomItems)
            {
                var totalQuantity = bom.Sum(s => s.HangersQuantity * s.Quantity);

                if (totalQuantity > 0)
                {
                    bomRows.Add(TabCell.Create(new List<object> { bom.Key.Type, bom.Key.Size, "N/A", totalQuantity }, isMandatory: false));
                }
            }

            if (bomRows.Count <= 1) return Enumerable.Empty<IEnumerable<TabCell>>();

            SortBOMRowsBySize(bomRows, 1);

            if (!bomRows.IsNullOrEmpty())
            {
                bomRows.Add(Enumerable.Empty<TabCell>());
            }

            return bomRows;
        }

        /// <summary>
        /// Removes columns that carry nothing across all rows and gives every remaining row the
        /// same ordered set of keys. Columns are the distinct keys over all rows, in order of first
        /// appearance. A key repeated within one row keeps its last item, and a row lacking a kept
        /// key gets an empty-string item for it.
        /// </summary>
        private static IEnumerable<IEnumerable<TabItem>> FilterColumn(IEnumerable<IEnumerable<TabItem>> matrix)
        {
            var matrixList = matrix.ToList();

            // With no input rows nothing is returned, so the caller builds no header row either.
            if (!matrixList.Any())
                return Enumerable.Empty<IEnumerable<TabItem>>();

            var validColumnKeys = matrixList
                .SelectMany(r => r)
                .GroupBy(r => r.Key)
                .Where(ShouldKeepColumn)
                .Select(c => c.Key);

            var result = new List<IEnumerable<TabItem>>();

            foreach (var row in matrixList.Select(row => row.GroupBy(x => x.Key).ToDictionary(x => x.Key, x => x.Last())))
            {
                result.Add(validColumnKeys.Select(key =>
                    row.TryGetValue(key, out var item) ? item : new TabItem(key, string.Empty)));
            }

            return result;
        }

        /// <summary>
        /// Keeps a column when any cell is mandatory, when every cell has a value and none is a
        /// string, or when at least one string cell has text. Because &amp;&amp; binds tighter than
        /// ||, the middle test is one clause. A column of numbers with one null value is therefore
        /// dropped unless another clause holds.
        /// </summary>
        private static bool ShouldKeepColumn(IEnumerable<TabItem> rows) =>
            rows.Any(cell => cell != null && cell.IsMandatory) || rows.All(cell => cell?.Value != null) && ItemsAreNotString(rows) || StringValuesAreNotNullOrEmpty(rows);

        private static bool ItemsAreNotString(IEnumerable<TabItem> rows) => rows.All(cell => !(cell.Value is string));
        /// <summary>
        /// With no string cells the inner All is true, so this returns false; it is true only when
        /// some string cell has text.
        /// </summary>
        private static bool StringValuesAreNotNullOrEmpty(IEnumerable<TabItem> rows) => !rows.Where(cell => cell.Value is string).All(cell => string.IsNullOrEmpty(cell.Value as string));

        /// <summary>
        /// Orders every row after the first by the numeric value of its size cell, leaving the
        /// column-header row in place. It must run before the trailing blank row is appended: that
        /// row has no size cell, would parse to 0 and would sort to the top.
        /// </summary>
        private static void SortBOMRowsBySize(List<IEnumerable<TabCell>> bomRows, int sizeColumnIndex = 1)
        {
            // With at most one data row there is nothing to order.
            if (bomRows.Count <= 2) return;

            // List.Sort with a Comparison sorts the whole list, so the data rows are copied out,
            // sorted, and written back after the header.
            var dataRows = bomRows.GetRange(1, bomRows.Count - 1);

            dataRows.Sort((a, b) =>
            {
                // A missing cell or value counts as an empty string, which parses to 0 and sorts
                // first.
                string aSize = a.ElementAtOrDefault(sizeColumnIndex)?.Value?.ToString() ?? string.Empty;
                string bSize = b.ElementAtOrDefault(sizeColumnIndex)?.Value?.ToString() ?? string.Empty;
                double aDecimal = ParseFractionToDecimal(aSize);
                double bDecimal = ParseFractionToDecimal(bSize);
                return aDecimal.CompareTo(bDecimal);
            });

            bomRows.RemoveRange(1, bomRows.Count - 1);
            bomRows.AddRange(dataRows);
        }

        /// <summary>
        /// Reduces a size text to a number used only for ordering. For example, 3/8" x 12" is cut
        /// to 3/8", loses the quote mark and gives 0.375.
        /// </summary>
        private static double ParseFractionToDecimal(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return 0.0;

            // Feet must be tried before the quote marks are stripped, because the foot mark is
            // what TryParseFeetInches splits on. Without it, 1'6" would read as 16 instead of 18.
            string cleaned = value.Trim();
            // Remove any " x " suffix - anything after it is irrelevant
            int xIndex = cleaned.IndexOf(" x ", StringComparison.OrdinalIgnoreCase);
            if (xIndex >= 0)
            {
                cleaned = cleaned.Substring(0, xIndex).Trim();
            }

            // Check if it contains feet (like 1'6")
            if (TryParseFeetInches(cleaned, out double feetInches))
                return feetInches;

            // Remove any inch (") and foot (') symbols
            cleaned = cleaned.Replace("\"", "").Replace("'", "");

            // Check if it's a mixed fraction (like 1 1/2")
            if (TryParseMixedFraction(cleaned, out double mixedFraction))
                return mixedFraction;

            // A plain number such as 2 or 0.5 fails both fraction checks and falls through to
            // double.TryParse, which uses the current culture's number format.
            if (TryParseSimpleFraction(cleaned, out double fraction))
                return fraction;

            // Try parsing as decimal
            if (double.TryParse(cleaned, out double decimalValue))
                return decimalValue;

            // Return a large value for unparseable strings so they sort at the end
            return double.MaxValue;
        }

        /// <summary>
        /// Reads foot-inch text into total inches. It applies only when a foot mark is present and
        /// the text before it is a number. Examples: 2' gives 24, 1'6 gives 18 and 1' 3 1/2 gives
        /// 15.5.
        /// </summary>
        private static bool TryParseFeetInches(string input, out double result)
        {
            result = 0.0;
            
            // Check for feet symbol
            int feetIndex = input.IndexOf('\'');
            if (feetIndex < 0)
                return false;

            // Parse the feet part
            string feetPart = input.Substring(0, feetIndex).Trim();
            if (!double.TryParse(feetPart, out double feet))
                return false;

            // Parse the inches part (if any)
            string inchesPart = input.Substring(feetIndex + 1).Trim();

            // Remove any inch symbols
            inchesPart = inchesPart.Replace("\"", "");

            // A foot value with nothing after the mark converts straight to inches.
            if (string.IsNullOrWhiteSpace(inchesPart))
            {
                result = feet * 12.0;
                return true;
            }

            double inches = 0.0;
            if (TryParseMixedFraction(inchesPart, out double inchesMixed))
            {
                inches = inchesMixed;
            }
            else if (TryParseSimpleFraction(inchesPart, out double inchesFraction))
            {
                inches = inchesFraction;
            }
            else if (double.TryParse(inchesPart, out double inchesDecimal))
            {
                inches = inchesDecimal;
            }
            else
            {
                // Unreadable inch text makes the whole parse fail. The caller then strips the
                // marks and tries the other forms, which for text such as 1'x ends at
                // double.MaxValue.
                return false;
            }

            result = feet * 12.0 + inches;
            return true;
        }

        /// <summary>
        /// Reads a whole number and a fraction separated by spaces, for example 1 1/2 gives 1.5.
        /// Any count of space-separated parts other than two fails.
        /// </summary>
        private static bool TryParseMixedFraction(string input, out double result)
        {
            result = 0.0;
            string[] parts = input.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            
            if (parts.Length != 2)
                return false;

            // Try to parse the whole number part
            if (!double.TryParse(parts[0], out double wholeNumber))
                return false;

            // Try to parse the fraction part
            if (!TryParseSimpleFraction(parts[1], out double fraction))
                return false;

            result = wholeNumber + fraction;
            return true;
        }

        /// <summary>
        /// Reads n/d with exactly one slash, for example 3/8 gives 0.375. A zero denominator fails
        /// instead of producing infinity.
        /// </summary>
        private static bool TryParseSimpleFraction(string input, out double result)
        {
            result = 0.0;
            string[] parts = input.Split('/');
            
            if (parts.Length != 2)
                return false;

            if (!double.TryParse(parts[0], out double numerator) || 
                !double.TryParse(parts[1], out double denominator))
                return false;

            if (denominator == 0)
                return false;

            result = numerator / denominator;
            return true;
        }
    }
}
