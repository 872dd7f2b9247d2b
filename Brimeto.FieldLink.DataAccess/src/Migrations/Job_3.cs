/*
 * Creates the DesignPointProperty table and records the full entity model for JobContext as it
 * stands once this step is applied. Up adds the table with a cascading foreign key to DesignPoint
 * and a unique index on that key, so each design point can have at most one property row. Down
 * drops the table again. BuildTargetModel first declares every entity's columns, keys and indexes,
 * then adds the relationships between them in a second pass. In that pass, the delete behaviours
 * decide which rows disappear along with a deleted layer, boundary, surface, station or design
 * point.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore;

namespace Brimeto.FieldLink.DataAccess.Migrations
{
    /// <summary>
    /// The DbContext attribute binds this migration to JobContext. The Migration id is what the
    /// migrations history table records once the step is applied, and migrations are ordered by it,
    /// so renaming it makes the step look unapplied.
    /// </summary>
    [DbContext(typeof(JobContext))]
    [Migration("20230329061329_Job_3")]
    public class Job_3 : Migration
    {
        /// <summary>
        /// Only adds the new table; every other table must already exist, because the foreign key
        /// below points at DesignPoint.Id.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Data is declared without a column type, so the provider picks its default mapping
            // for a string; it is not nullable, so every row must carry a value.
            migrationBuilder.CreateTable(
                name: "DesignPointProperty",
                columns: table => new
{
Id = table.Column<string>(type: "TEXT", nullable: false),
Data = table.Column<string>(nullable: false),
DesignPointId = table.Column<string>(type: "TEXT", nullable: false)
},
                constraints: table =>
{
// Id is the sole key; it is TEXT like the other Id columns in this model, so keys are supplied as
// strings rather than generated as integers.
table.PrimaryKey("PK_DesignPointProperty", x => x.Id);
// Cascade means deleting a DesignPoint row also deletes its property row, so no property is left
// pointing at a missing point.
table.ForeignKey(
                        name: "FK_DesignPointProperty_DesignPoint_DesignPointId",
                        column: x => x.DesignPointId,
                        principalTable: "DesignPoint",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
});

            // Being unique, this index enforces the one-to-one link declared in BuildTargetModel:
            // inserting a second property for the same DesignPointId fails.
            migrationBuilder.CreateIndex(
                name: "IX_DesignPointProperty_DesignPointId",
                table: "DesignPointProperty",
                column: "DesignPointId",
                unique: true);
        }

        /// <summary>
        /// Reverses Up by removing the single table it created; no other table depends on
        /// DesignPointProperty, so nothing else has to be dropped first.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its index and its foreign key, so they need no
            // separate drop steps here.
            migrationBuilder.DropTable(
                name: "DesignPointProperty");

        }

        /// <summary>
        /// Describes the complete model after Up, not just the change it makes. It has to agree
        /// with the entity classes and with Up; otherwise later migrations will be computed against
        /// a wrong picture of the schema.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // The warning numbers disabled around this block are the obsolete-member warnings,
            // which model-building calls in migrations can trigger.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079");


            // TagId is required and uniquely indexed, so two AprilTag rows can never share the
            // same tag value.
            modelBuilder.Entity("Brimeto.FieldLink.Data.AprilTag", b =>
{
b.Property<string>("Id")
.ValueGeneratedOnAdd()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<string>("TagId")
.IsRequired()
.HasColumnType("TEXT");

b.HasKey("Id");

b.HasIndex("TagId")
.IsUnique();

b.ToTable("AprilTag");
});

            // Measurements point to both a tag and a design point; the three unique indexes below
            // combine to limit how these can repeat.
            modelBuilder.Entity("Brimeto.FieldLink.Data.AprilTagMeasurement", b =>
{
b.Property<string>("Id")
.ValueGeneratedOnAdd()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<string>("AprilTagId")
.IsRequired()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<string>("DesignPointId")
.IsRequired()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<int>("LocationType");

b.HasKey("Id");

// Unique on DesignPointId alone means a design point has at most one measurement, matching the
// WithOne relationship configured further down.
b.HasIndex("DesignPointId")
.IsUnique();

// Given the unique index on DesignPointId, this pair can never repeat anyway; it still gives an
// index that starts with AprilTagId for lookups by tag.
b.HasIndex("AprilTagId", "DesignPointId")
.IsUnique();

// Each tag may have only one measurement per LocationType: a second row with the same AprilTagId
// and LocationType values is rejected.
b.HasIndex("AprilTagId", "LocationType")
.IsUnique();

b.ToTable("AprilTagMeasurement");
});

            // An arc references three design points by separate required keys; the indexes are not
            // unique, so one design point can serve as the arc point, start point or end point of
            // many arcs.
            modelBuilder.Entity("Brimeto.FieldLink.Data.Arc", b =>
{
b.Property<string>("Id")
.ValueGeneratedOnAdd()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<string>("ArcPointId")
.IsRequired()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<string>("EndPointId")
.IsRequired()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<bool>("IsCircle");

b.Property<string>("StartPointId")
.IsRequired()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.HasKey("Id");

b.HasIndex("ArcPointId");

b.HasIndex("EndPointId");

b.HasIndex("StartPointId");

b.ToTable("Arc");
});

            // Name is required and Value may be null; Sequence is a plain int column with no index
            // or uniqueness, so ordering among a point's attributes is left to the code that reads
            // them.
            modelBuilder.Entity("Brimeto.FieldLink.Data.Attribute", b =>
{
b.Property<string>("Id")
.ValueGeneratedOnAdd()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<string>("DesignPointId")
.IsRequired()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<string>("Name")
.IsRequired();

b.Property<int>("Sequence");

b.Property<string>("Value");

b.HasKey("Id");

b.HasIndex("DesignPointId");

b.ToTable("Attribute");
});

            // Boundary names are unique across the whole table, not per layer, because the unique
            // index covers Name alone.
            modelBuilder.Entity("Brimeto.FieldLink.Data.Boundary", b =>
{
b.Property<string>("Id")
.ValueGeneratedOnAdd()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<string>("LayerId")
.IsRequired()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<string>("Name")
.IsRequired();

b.HasKey("Id");

b.HasIndex("LayerId");

b.HasIndex("Name")
.IsUnique();

b.ToTable("Boundary");
});

            // Points belong to one boundary through BoundaryId; Order is an ordinary int with no
            // unique index, so duplicate Order values within a boundary are not blocked.
            modelBuilder.Entity("Brimeto.FieldLink.Data.BoundaryPoint", b =>
{
b.Property<string>("Id")
.ValueGeneratedOnAdd()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<string>("BoundaryId")
.IsRequired()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<int>("Order");

b.Property<double>("X");

b.Property<double>("Y");

b.Property<double>("Z");

b.HasKey("Id");

b.HasIndex("BoundaryId");

b.ToTable("BoundaryPoint");
});

            // Design point names are unique across all layers, since the unique index is on Name
            // alone and not on LayerId with Name.
            modelBuilder.Entity("Brimeto.FieldLink.Data.DesignPoint", b =>
{
b.Property<string>("Id")
.ValueGeneratedOnAdd()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

// CreatedDate is mapped here as DateTime, whereas MeasuredPoint, Station and Surface map their
// date columns as required strings.
b.Property<DateTime>("CreatedDate");

b.Property<string>("Description");

b.Property<string>("LayerId")
.IsRequired()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<string>("Name")
.IsRequired();

b.Property<int>("PointSourceType");

b.Property<int>("PointType");

b.Property<double>("X");

b.Property<double>("Y");

b.Property<double>("Z");

b.HasKey("Id");

b.HasIndex("LayerId");

b.HasIndex("Name")
.IsUnique();

b.ToTable("DesignPoint");
});

            // Mirrors the table created in Up; the unique index on DesignPointId is what makes the
            // relationship to DesignPoint one-to-one.
            modelBuilder.Entity("Brimeto.FieldLink.Data.DesignPointProperty", b =>
{
b.Property<string>("Id")
.ValueGeneratedOnAdd()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<string>("Data")
.IsRequired();

b.Property<string>("DesignPointId")
.IsRequired()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.HasKey("Id");

b.HasIndex("DesignPointId")
.IsUnique();

b.ToTable("DesignPointProperty");
});

            // Layer names are unique; IsVisible is a plain bool column.
            modelBuilder.Entity("Brimeto.FieldLink.Data.Layer", b =>
{
b.Property<string>("Id")
.ValueGeneratedOnAdd()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<bool>("IsVisible");

b.Property<string>("Name")
.IsRequired();

b.HasKey("Id");

b.HasIndex("Name")
.IsUnique();

b.ToTable("Layer");
});

            // A line is two required design point references with non-unique indexes, so many
            // lines can share an endpoint.
            modelBuilder.Entity("Brimeto.FieldLink.Data.Line", b =>
{
b.Property<string>("Id")
.ValueGeneratedOnAdd()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<string>("EndPointId")
.IsRequired()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<string>("StartPointId")
.IsRequired()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.HasKey("Id");

b.HasIndex("EndPointId");

b.HasIndex("StartPointId");

b.ToTable("Line");
});

            // A measured point must reference both a design point and a station. BenchmarkOffset
            // and HR are nullable, while HA, VA, SD and PPM are required doubles.
            modelBuilder.Entity("Brimeto.FieldLink.Data.MeasuredPoint", b =>
{
b.Property<string>("Id")
.ValueGeneratedOnAdd()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<double?>("BenchmarkOffset");

// Unlike DesignPoint, CreatedDate here is a required string, so parsing and formatting dates is up
// to the code that writes and reads it.
b.Property<string>("CreatedDate")
.IsRequired();

b.Property<string>("Description");

b.Property<string>("DesignPointId")
.IsRequired()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<int>("GenerationType");

b.Property<double>("HA");

b.Property<double?>("HR");

b.Property<int>("MeasuredPointType");

b.Property<string>("Name")
.IsRequired();

b.Property<double>("PPM");

b.Property<double>("SD");

b.Property<string>("StationId")
.IsRequired()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<double>("VA");

b.Property<double>("X");

b.Property<double>("Y");

b.Property<double>("Z");

b.HasKey("Id");

b.HasIndex("DesignPointId");

b.HasIndex("StationId");

b.ToTable("MeasuredPoint");
});

            // Metadata and Setting share one shape, a unique required Name with an optional Value,
            // which makes each table a name-to-value lookup.
            modelBuilder.Entity("Brimeto.FieldLink.Data.Metadata", b =>
{
b.Property<string>("Id")
.ValueGeneratedOnAdd()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<string>("Name")
.IsRequired();

b.Property<string>("Value");

b.HasKey("Id");

b.HasIndex("Name")
.IsUnique();

b.ToTable("Metadata");
});

            modelBuilder.Entity("Brimeto.FieldLink.Data.Setting", b =>
{
b.Property<string>("Id")
.ValueGeneratedOnAdd()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<string>("Name")
.IsRequired();

b.Property<string>("Value");

b.HasKey("Id");

b.HasIndex("Name")
.IsUnique();

b.ToTable("Setting");
});

            // Station coordinates are nullable, so a station can be stored before it has a
            // position; Name is optional here, unlike most other entities in this model.
            modelBuilder.Entity("Brimeto.FieldLink.Data.Station", b =>
{
b.Property<string>("Id")
.ValueGeneratedOnAdd()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<string>("CreatedDate")
.IsRequired();

b.Property<string>("Description");

b.Property<int>("Flags");

b.Property<double>("HI");

b.Property<string>("LayerId")
.IsRequired()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<string>("Name");

b.Property<int>("SetUpType");

b.Property<double?>("X");

b.Property<double?>("Y");

b.Property<double?>("Z");

b.HasKey("Id");

b.HasIndex("LayerId");

b.ToTable("Station");
});

            // Surface keeps its axes and origin as plain strings (Origin, XVector, YVector,
            // ZVector), so any vector format is handled outside the database.
            modelBuilder.Entity("Brimeto.FieldLink.Data.Surface", b =>
{
b.Property<string>("Id")
.ValueGeneratedOnAdd()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<string>("BoundaryId")
.IsRequired()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<string>("CollectedDate")
.IsRequired();

b.Property<int>("CollectionType");

b.Property<string>("CreatedDate")
.IsRequired();

b.Property<int>("DefinitionType");

b.Property<double?>("GridIntervalH");

b.Property<double?>("GridIntervalV");

b.Property<double?>("InToleranceWidth");

b.Property<bool>("IsVertical");

b.Property<int>("NumberOfPoints");

b.Property<string>("Origin");

b.Property<int>("PathType");

b.Property<double?>("ReferenceElevation");

b.Property<int>("ToleranceUnitType");

b.Property<string>("XVector");

b.Property<string>("YVector");

b.Property<string>("ZVector");

b.HasKey("Id");

// Unique BoundaryId limits each boundary to one surface, matching the WithOne relationship
// configured below.
b.HasIndex("BoundaryId")
.IsUnique();

b.ToTable("Surface");
});

            // The Collected flag and the nullable CollectedX/Y/Z columns sit beside the required
            // planned X/Y/Z, so a point can exist before any collected values are recorded.
            modelBuilder.Entity("Brimeto.FieldLink.Data.SurfacePoint", b =>
{
b.Property<string>("Id")
.ValueGeneratedOnAdd()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<bool>("Collected");

b.Property<double?>("CollectedX");

b.Property<double?>("CollectedY");

b.Property<double?>("CollectedZ");

b.Property<int>("Order");

b.Property<string>("SurfaceId")
.IsRequired()
.HasColumnType("TEXT")
.HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<string, string>(v => default(string), v => default(string), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ConverterMappingHints(size: 36)));

b.Property<int>("ToleranceStatus");

b.Property<double>("X");

b.Property<double>("Y");

b.Property<double>("Z");

b.HasKey("Id");

b.HasIndex("SurfaceId");

b.ToTable("SurfacePoint");
});

            // Relationships are declared in a second pass, after every entity has its properties,
            // so each HasOne can refer to an entity type that is already defined.
            modelBuilder.Entity("Brimeto.FieldLink.Data.AprilTagMeasurement", b =>
{
b.HasOne("Brimeto.FieldLink.Data.AprilTag", "AprilTag")
.WithMany("AprilTagMeasurements")
.HasForeignKey("AprilTagId")
.OnDelete(DeleteBehavior.Cascade);

// WithOne together with the unique DesignPointId index makes this one-to-one; deleting the design
// point deletes its measurement, and deleting the tag deletes all of its measurements.
b.HasOne("Brimeto.FieldLink.Data.DesignPoint", "DesignPoint")
.WithOne("AprilTagMeasurement")
.HasForeignKey("Brimeto.FieldLink.Data.AprilTagMeasurement", "DesignPointId")
.OnDelete(DeleteBehavior.Cascade);
});

            // All three references use WithMany() with no collection on DesignPoint, so arcs can
            // be reached only from the Arc side. Deleting any one of the referenced points deletes
            // the arc.
            modelBuilder.Entity("Brimeto.FieldLink.Data.Arc", b =>
{
b.HasOne("Brimeto.FieldLink.Data.DesignPoint", "ArcPoint")
.WithMany()
.HasForeignKey("ArcPointId")
.OnDelete(DeleteBehavior.Cascade);

b.HasOne("Brimeto.FieldLink.Data.DesignPoint", "EndPoint")
.WithMany()
.HasForeignKey("EndPointId")
.OnDelete(DeleteBehavior.Cascade);

b.HasOne("Brimeto.FieldLink.Data.DesignPoint", "StartPoint")
.WithMany()
.HasForeignKey("StartPointId")
.OnDelete(DeleteBehavior.Cascade);
});

            // No navigation is named on Attribute, only the Attributes collection on DesignPoint,
            // so the link is reached through the design point.
            modelBuilder.Entity("Brimeto.FieldLink.Data.Attribute", b =>
{
b.HasOne("Brimeto.FieldLink.Data.DesignPoint")
.WithMany("Attributes")
.HasForeignKey("DesignPointId")
.OnDelete(DeleteBehavior.Cascade);
});

            // Deleting a layer cascades to its boundaries, and from there on to boundary points,
            // surfaces and surface points through the cascades below.
            modelBuilder.Entity("Brimeto.FieldLink.Data.Boundary", b =>
{
b.HasOne("Brimeto.FieldLink.Data.Layer", "Layer")
.WithMany()
.HasForeignKey("LayerId")
.OnDelete(DeleteBehavior.Cascade);
});

            modelBuilder.Entity("Brimeto.FieldLink.Data.BoundaryPoint", b =>
{
b.HasOne("Brimeto.FieldLink.Data.Boundary")
.WithMany("BoundaryPoints")
.HasForeignKey("BoundaryId")
.OnDelete(DeleteBehavior.Cascade);
});

            // Restrict means a layer that still has design points cannot be deleted; those points
            // must be removed or moved to another layer first.
            modelBuilder.Entity("Brimeto.FieldLink.Data.DesignPoint", b =>
{
b.HasOne("Brimeto.FieldLink.Data.Layer", "Layer")
.WithMany()
.HasForeignKey("LayerId")
.OnDelete(DeleteBehavior.Restrict);
});

            modelBuilder.Entity("Brimeto.FieldLink.Data.DesignPointProperty", b =>
{
// The inverse navigation name is used exactly as written here; it must match the DesignPoint
// property name, or the model will not line up with the entity class.
b.HasOne("Brimeto.FieldLink.Data.DesignPoint", "DesignPoint")
.WithOne("DeisgnPointProperty")
.HasForeignKey("Brimeto.FieldLink.Data.DesignPointProperty", "DesignPointId")
.OnDelete(DeleteBehavior.Cascade);
});

            modelBuilder.Entity("Brimeto.FieldLink.Data.Line", b =>
{
b.HasOne("Brimeto.FieldLink.Data.DesignPoint", "EndPoint")
.WithMany()
.HasForeignKey("EndPointId")
.OnDelete(DeleteBehavior.Cascade);

b.HasOne("Brimeto.FieldLink.Data.DesignPoint", "StartPoint")
.WithMany()
.HasForeignKey("StartPointId")
.OnDelete(DeleteBehavior.Cascade);
});

            // Deleting a design point removes its measured points, and so does deleting their
            // station; either parent alone is enough to remove them.
            modelBuilder.Entity("Brimeto.FieldLink.Data.MeasuredPoint", b =>
{
b.HasOne("Brimeto.FieldLink.Data.DesignPoint", "DesignPoint")
.WithMany()
.HasForeignKey("DesignPointId")
.OnDelete(DeleteBehavior.Cascade);

b.HasOne("Brimeto.FieldLink.Data.Station")
.WithMany("MeasuredPoints")
.HasForeignKey("StationId")
.OnDelete(DeleteBehavior.Cascade);
});

            // Like DesignPoint, Station restricts layer deletion, so a layer with stations stays
            // until they are gone, even though its boundaries would cascade.
            modelBuilder.Entity("Brimeto.FieldLink.Data.Station", b =>
{
b.HasOne("Brimeto.FieldLink.Data.Layer", "Layer")
.WithMany()
.HasForeignKey("LayerId")
.OnDelete(DeleteBehavior.Restrict);
});

            // One-to-one from Boundary to Surface; deleting a boundary removes its surface, which
            // in turn cascades to that surface's points.
            modelBuilder.Entity("Brimeto.FieldLink.Data.Surface", b =>
{
b.HasOne("Brimeto.FieldLink.Data.Boundary")
.WithOne("Surface")
.HasForeignKey("Brimeto.FieldLink.Data.Surface", "BoundaryId")
.OnDelete(DeleteBehavior.Cascade);
});

            // Surface points have no navigation back to their surface, only the SurfacePoints
            // collection on Surface, and they are deleted with it.
            modelBuilder.Entity("Brimeto.FieldLink.Data.SurfacePoint", b =>
{
b.HasOne("Brimeto.FieldLink.Data.Surface")
.WithMany("SurfacePoints")
.HasForeignKey("SurfaceId")
.OnDelete(DeleteBehavior.Cascade);
});
#pragma warning restore 612, 618
        }
    }
}
