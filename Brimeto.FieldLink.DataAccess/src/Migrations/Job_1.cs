/*
 * Builds the first schema of a job database and can take it down again. Up creates the tables in
 * layers: first Layer, Metadata and Setting, which depend on nothing; then Boundary, DesignPoint
 * and Station, which hang off a layer; then the tables that hang off those. It then adds every
 * index and seeds one layer row and six metadata rows. Each foreign key names only a table created
 * earlier in Up, so the CreateTable calls must keep this order. Down drops the same tables in the
 * reverse dependency order.
 */
using System;
using System.Globalization;
using Microsoft.EntityFrameworkCore.Migrations;
using Brimeto.Library.Data.Core;
using Brimeto.Library.DataService;

#nullable disable

namespace Brimeto.FieldLink.DataAccess.Migrations
{
    /// <inheritdoc />
    public partial class Job_1 : Migration
    {
        /// <summary>
        /// Creates the tables that Down drops, parents first, as the entity configurations map
        /// them, then the rows every job holds: the default layer, which the job looks up by its
        /// fixed id, and the metadata that reading a job parses.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Layer is the root of the schema, because Boundary, DesignPoint and Station each
            // carry a required LayerId that points here. IsVisible is a bool kept in an INTEGER
            // column. IX_Layer_Name makes Name unique, so once the default layer is seeded no
            // other layer can take its name.
            migrationBuilder.CreateTable(
                name: "Layer",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    IsVisible = table.Column<bool>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Layer", x => x.Id);
                });

            // Metadata holds name/value pairs and has no foreign keys. Value is nullable, so a
            // name can exist without a value. Every value is kept as text, including dates and
            // counts, as the seed rows at the end of Up show.
            migrationBuilder.CreateTable(
                name: "Metadata",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Metadata", x => x.Id);
                });

            // Setting has the same shape as Metadata and gets the same unique name index below. Up
            // seeds no rows into it, so a new job database starts with an empty Setting table.
            migrationBuilder.CreateTable(
                name: "Setting",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Setting", x => x.Id);
                });

            // Boundary names are made unique by IX_Boundary_Name across the whole table, not per
            // layer. Two layers therefore cannot each hold a boundary with the same name.
            migrationBuilder.CreateTable(
                name: "Boundary",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    LayerId = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Boundary", x => x.Id);
                    // Deleting a layer cascades to its boundaries, and from there on to their
                    // BoundaryPoint and Surface rows and to each surface's SurfacePoint rows. One
                    // layer delete can clear that whole tree.
                    table.ForeignKey(
                        name: "FK_Boundary_Layer_LayerId",
                        column: x => x.LayerId,
                        principalTable: "Layer",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // DesignPoint keeps CreatedDate as a DateTime in a TEXT column and its two type codes
            // as INTEGER. X, Y and Z are required. IX_DesignPoint_Name makes Name unique across
            // all layers, so inserting a second point with an existing name fails.
            migrationBuilder.CreateTable(
                name: "DesignPoint",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    LayerId = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    PointSourceType = table.Column<int>(type: "INTEGER", nullable: false),
                    PointType = table.Column<int>(type: "INTEGER", nullable: false),
                    X = table.Column<double>(type: "REAL", nullable: false),
                    Y = table.Column<double>(type: "REAL", nullable: false),
                    Z = table.Column<double>(type: "REAL", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DesignPoint", x => x.Id);
                    // This foreign key uses Restrict where Boundary uses Cascade: a layer cannot
                    // be deleted while any design point still refers to it. For example, take a
                    // layer with one boundary and one design point. Deleting the layer is refused
                    // because of the point. Once the point is removed or given another LayerId,
                    // the delete goes through and takes the boundary with it.
                    table.ForeignKey(
                        name: "FK_DesignPoint_Layer_LayerId",
                        column: x => x.LayerId,
                        principalTable: "Layer",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Unlike DesignPoint, a station's Name, X, Y and Z are nullable, so a station can be
            // stored with no name or position. HI, Flags and SetUpType are required. No index is
            // placed on Station.Name, so repeated or null names are accepted.
            migrationBuilder.CreateTable(
                name: "Station",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    Flags = table.Column<int>(type: "INTEGER", nullable: false),
                    HI = table.Column<double>(type: "REAL", nullable: false),
                    LayerId = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    SetUpType = table.Column<int>(type: "INTEGER", nullable: false),
                    X = table.Column<double>(type: "REAL", nullable: true),
                    Y = table.Column<double>(type: "REAL", nullable: true),
                    Z = table.Column<double>(type: "REAL", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Station", x => x.Id);
                    // Restrict again: stations block deletion of their layer just as design points
                    // do. Because of this, a layer delete never reaches MeasuredPoint rows through
                    // a station.
                    table.ForeignKey(
                        name: "FK_Station_Layer_LayerId",
                        column: x => x.LayerId,
                        principalTable: "Layer",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Order is a plain required int with no unique index. The schema therefore does not
            // stop two points of the same boundary from sharing an Order value.
            migrationBuilder.CreateTable(
                name: "BoundaryPoint",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    BoundaryId = table.Column<string>(type: "TEXT", nullable: false),
                    Order = table.Column<int>(type: "INTEGER", nullable: false),
                    X = table.Column<double>(type: "REAL", nullable: false),
                    Y = table.Column<double>(type: "REAL", nullable: false),
                    Z = table.Column<double>(type: "REAL", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_BoundaryPoint", x => x.Id);
                    // Deleting a boundary deletes all of its BoundaryPoint rows.
                    table.ForeignKey(
                        name: "FK_BoundaryPoint_Boundary_BoundaryId",
                        column: x => x.BoundaryId,
                        principalTable: "Boundary",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Surface needs a boundary. Its grid intervals, tolerance width and reference
            // elevation are nullable doubles. Origin and the three vector columns are TEXT, so
            // those values are stored as strings whose format is not fixed here.
            migrationBuilder.CreateTable(
                name: "Surface",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    BoundaryId = table.Column<string>(type: "TEXT", nullable: false),
                    CollectedDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    CollectionType = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    DefinitionType = table.Column<int>(type: "INTEGER", nullable: false),
                    GridIntervalH = table.Column<double>(type: "REAL", nullable: true),
                    GridIntervalV = table.Column<double>(type: "REAL", nullable: true),
                    InToleranceWidth = table.Column<double>(type: "REAL", nullable: true),
                    IsVertical = table.Column<bool>(type: "INTEGER", nullable: false),
                    NumberOfPoints = table.Column<int>(type: "INTEGER", nullable: false),
                    Origin = table.Column<string>(type: "TEXT", nullable: true),
                    PathType = table.Column<int>(type: "INTEGER", nullable: false),
                    ReferenceElevation = table.Column<double>(type: "REAL", nullable: true),
                    ToleranceUnitType = table.Column<int>(type: "INTEGER", nullable: false),
                    XVector = table.Column<string>(type: "TEXT", nullable: true),
                    YVector = table.Column<string>(type: "TEXT", nullable: true),
                    ZVector = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Surface", x => x.Id);
                    // Deleting a boundary also deletes its surface. Through SurfacePoint's cascade
                    // further down, it deletes that surface's points as well.
                    table.ForeignKey(
                        name: "FK_Surface_Boundary_BoundaryId",
                        column: x => x.BoundaryId,
                        principalTable: "Boundary",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // An arc refers to three design points: start, end, and the arc point. Each of the
            // three foreign keys cascades, so deleting any one of those points deletes the arc.
            // Nothing in the schema stops two of the three ids from naming the same point.
            migrationBuilder.CreateTable(
                name: "Arc",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    ArcPointId = table.Column<string>(type: "TEXT", nullable: false),
                    EndPointId = table.Column<string>(type: "TEXT", nullable: false),
                    IsCircle = table.Column<bool>(type: "INTEGER", nullable: false),
                    StartPointId = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Arc", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Arc_DesignPoint_ArcPointId",
                        column: x => x.ArcPointId,
                        principalTable: "DesignPoint",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Arc_DesignPoint_EndPointId",
                        column: x => x.EndPointId,
                        principalTable: "DesignPoint",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Arc_DesignPoint_StartPointId",
                        column: x => x.StartPointId,
                        principalTable: "DesignPoint",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Attribute rows are name/value pairs that belong to one design point, with a Sequence
            // number. Neither Name nor Sequence has a unique index, so one point can hold the same
            // attribute name or sequence value more than once.
            migrationBuilder.CreateTable(
                name: "Attribute",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    DesignPointId = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Sequence = table.Column<int>(type: "INTEGER", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Attribute", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Attribute_DesignPoint_DesignPointId",
                        column: x => x.DesignPointId,
                        principalTable: "DesignPoint",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The two foreign keys here are the same two relationships LineConfig configures. Both
            // are required and both cascade, so a line cannot outlive either of its design points.
            migrationBuilder.CreateTable(
                name: "Line",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    EndPointId = table.Column<string>(type: "TEXT", nullable: false),
                    StartPointId = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Line", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Line_DesignPoint_EndPointId",
                        column: x => x.EndPointId,
                        principalTable: "DesignPoint",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Line_DesignPoint_StartPointId",
                        column: x => x.StartPointId,
                        principalTable: "DesignPoint",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // MeasuredPoint ties one design point to the station it was measured from. HA, VA, SD,
            // PPM and the coordinates are required, while HR and BenchmarkOffset are nullable.
            // Name is required but not indexed, so repeated names are accepted.
            migrationBuilder.CreateTable(
                name: "MeasuredPoint",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    BenchmarkOffset = table.Column<double>(type: "REAL", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    DesignPointId = table.Column<string>(type: "TEXT", nullable: false),
                    GenerationType = table.Column<int>(type: "INTEGER", nullable: false),
                    HA = table.Column<double>(type: "REAL", nullable: false),
                    HR = table.Column<double>(type: "REAL", nullable: true),
                    MeasuredPointType = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    PPM = table.Column<double>(type: "REAL", nullable: false),
                    SD = table.Column<double>(type: "REAL", nullable: false),
                    StationId = table.Column<string>(type: "TEXT", nullable: false),
                    VA = table.Column<double>(type: "REAL", nullable: false),
                    X = table.Column<double>(type: "REAL", nullable: false),
                    Y = table.Column<double>(type: "REAL", nullable: false),
                    Z = table.Column<double>(type: "REAL", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MeasuredPoint", x => x.Id);
                    table.ForeignKey(
                        name: "FK_MeasuredPoint_DesignPoint_DesignPointId",
                        column: x => x.DesignPointId,
                        principalTable: "DesignPoint",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // A measured point has two cascading parents: deleting either its design point
                    // or its station deletes it. Layer deletes never reach it, because both of
                    // those parents block their layer's deletion.
                    table.ForeignKey(
                        name: "FK_MeasuredPoint_Station_StationId",
                        column: x => x.StationId,
                        principalTable: "Station",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // SurfacePoint keeps the planned X, Y and Z as required values. The collected
            // coordinates are nullable, so a point that has not been collected yet can hold nulls
            // there next to Collected. Order has no unique index.
            migrationBuilder.CreateTable(
                name: "SurfacePoint",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Collected = table.Column<bool>(type: "INTEGER", nullable: false),
                    CollectedX = table.Column<double>(type: "REAL", nullable: true),
                    CollectedY = table.Column<double>(type: "REAL", nullable: true),
                    CollectedZ = table.Column<double>(type: "REAL", nullable: true),
                    Order = table.Column<int>(type: "INTEGER", nullable: false),
                    SurfaceId = table.Column<string>(type: "TEXT", nullable: false),
                    ToleranceStatus = table.Column<int>(type: "INTEGER", nullable: false),
                    X = table.Column<double>(type: "REAL", nullable: false),
                    Y = table.Column<double>(type: "REAL", nullable: false),
                    Z = table.Column<double>(type: "REAL", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SurfacePoint", x => x.Id);
                    table.ForeignKey(
                        name: "FK_SurfacePoint_Surface_SurfaceId",
                        column: x => x.SurfaceId,
                        principalTable: "Surface",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Indexes are created only after every table exists. The unique ones make names single
            // keys in Layer, Metadata, Setting, Boundary and DesignPoint. Any insert that repeats
            // one of those names fails.
            migrationBuilder.CreateIndex(name: "IX_Layer_Name", table: "Layer", column: "Name", unique: true);
            migrationBuilder.CreateIndex(name: "IX_Metadata_Name", table: "Metadata", column: "Name", unique: true);
            migrationBuilder.CreateIndex(name: "IX_Setting_Name", table: "Setting", column: "Name", unique: true);
            // Each foreign key column gets a plain index, so looking up children by parent, or
            // cascading a parent delete, does not need a full scan of the child table.
            migrationBuilder.CreateIndex(name: "IX_Boundary_LayerId", table: "Boundary", column: "LayerId");
            migrationBuilder.CreateIndex(name: "IX_Boundary_Name", table: "Boundary", column: "Name", unique: true);
            migrationBuilder.CreateIndex(name: "IX_DesignPoint_LayerId", table: "DesignPoint", column: "LayerId");
            migrationBuilder.CreateIndex(name: "IX_DesignPoint_Name", table: "DesignPoint", column: "Name", unique: true);
            migrationBuilder.CreateIndex(name: "IX_Station_LayerId", table: "Station", column: "LayerId");
            migrationBuilder.CreateIndex(name: "IX_BoundaryPoint_BoundaryId", table: "BoundaryPoint", column: "BoundaryId");
            // Because this index is unique, a boundary has at most one surface. A second Surface
            // row for the same BoundaryId fails on insert.
            migrationBuilder.CreateIndex(name: "IX_Surface_BoundaryId", table: "Surface", column: "BoundaryId", unique: true);
            migrationBuilder.CreateIndex(name: "IX_Arc_ArcPointId", table: "Arc", column: "ArcPointId");
            migrationBuilder.CreateIndex(name: "IX_Arc_EndPointId", table: "Arc", column: "EndPointId");
            migrationBuilder.CreateIndex(name: "IX_Arc_StartPointId", table: "Arc", column: "StartPointId");
            migrationBuilder.CreateIndex(name: "IX_Attribute_DesignPointId", table: "Attribute", column: "DesignPointId");
            migrationBuilder.CreateIndex(name: "IX_Line_EndPointId", table: "Line", column: "EndPointId");
            migrationBuilder.CreateIndex(name: "IX_Line_StartPointId", table: "Line", column: "StartPointId");
            migrationBuilder.CreateIndex(name: "IX_MeasuredPoint_DesignPointId", table: "MeasuredPoint", column: "DesignPointId");
            migrationBuilder.CreateIndex(name: "IX_MeasuredPoint_StationId", table: "MeasuredPoint", column: "StationId");
            migrationBuilder.CreateIndex(name: "IX_SurfacePoint_SurfaceId", table: "SurfacePoint", column: "SurfaceId");

            // Seeding runs after the indexes, so the unique name indexes check these rows too. The
            // layer's id and name come from library constants, so every job database starts with
            // the same layer id. That layer must exist before any boundary, design point or
            // station can be saved against it. The Metadata insert that follows draws a new Guid
            // for each row and reads the UTC clock and Helper.LoggedInUser when Up runs, so each
            // database gets its own values. Its six names are distinct, and the four counts start
            // as the text 0.
            migrationBuilder.InsertData(
                table: "Layer",
                columns: new[] { "Id", "IsVisible", "Name" },
                columnTypes: new[] { "TEXT", "INTEGER", "TEXT" },
                values: new object[] { DefaultProperties.DefaultLayerID, true, DefaultProperties.DefaultLayerName });

            // The values are taken when the file is created; ids are written as the key converter
            // writes them.
            migrationBuilder.InsertData(
                table: "Metadata",
                columns: new[] { "Id", "Name", "Value" },
                columnTypes: new[] { "TEXT", "TEXT", "TEXT" },
                values: new object[,]
                {
                    { Guid.NewGuid().ToString(), "CreatedDate", DateTime.UtcNow.ToString(Format.DATETIME_ISO_8601, CultureInfo.InvariantCulture) },
                    { Guid.NewGuid().ToString(), "CreatedBy", Helper.LoggedInUser },
                    { Guid.NewGuid().ToString(), "PointsCount", "0" },
                    { Guid.NewGuid().ToString(), "LinesCount", "0" },
                    { Guid.NewGuid().ToString(), "ArcsCount", "0" },
                    { Guid.NewGuid().ToString(), "StakedPointsCount", "0" },
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Tables are dropped child-first, and the order matters: a table that holds foreign
            // keys to another must go before that table, or the provider rejects the drop.
            migrationBuilder.DropTable(
                name: "Arc");

            // Attribute, like Arc before it, holds a foreign key to DesignPoint and must be gone
            // before DesignPoint is dropped.
            migrationBuilder.DropTable(
                name: "Attribute");

            migrationBuilder.DropTable(
                name: "BoundaryPoint");

            migrationBuilder.DropTable(
                name: "Line");

            // MeasuredPoint must come before both DesignPoint and Station, since it points at
            // both.
            migrationBuilder.DropTable(
                name: "MeasuredPoint");

            // Metadata and Setting reference no table and no table references them, so their place
            // in this sequence could change without effect.
            migrationBuilder.DropTable(
                name: "Metadata");

            migrationBuilder.DropTable(
                name: "Setting");

            // SurfacePoint must be dropped before Surface, its parent.
            migrationBuilder.DropTable(
                name: "SurfacePoint");

            // DesignPoint is dropped only after Arc, Attribute, Line and MeasuredPoint, all of
            // which point at it. AprilTagMeasurement from Job_2 also points at it, but migrations
            // are reverted newest first, so Job_2's Down has already dropped that table by the
            // time this runs.
            migrationBuilder.DropTable(
                name: "DesignPoint");

            // Station follows MeasuredPoint, its only child table.
            migrationBuilder.DropTable(
                name: "Station");

            // Surface comes after SurfacePoint, and Boundary after BoundaryPoint, so rows that
            // point at them are already gone.
            migrationBuilder.DropTable(
                name: "Surface");

            migrationBuilder.DropTable(
                name: "Boundary");

            // Layer is dropped last; keep it after every table above.
            migrationBuilder.DropTable(
                name: "Layer");
        }
    }
}
