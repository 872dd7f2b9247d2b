/*
 * Adds two tables to a job database: AprilTag, with one row per distinct TagId, and
 * AprilTagMeasurement, which ties a tag to a design point under a location type. Up depends on
 * Job_1's DesignPoint table, because the measurement's foreign key names it. Down drops the child
 * table before its parent.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Brimeto.FieldLink.DataAccess.Migrations
{
    /// <summary>
    /// Adds the AprilTag and AprilTagMeasurement tables that Job_3's model holds and neither Job_1
    /// nor Job_3 creates. Its id sorts between the two, so it runs before Job_3.
    /// </summary>
    [DbContext(typeof(JobContext))]
    [Migration("20220201074403_Job_2")]
    public class Job_2 : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "AprilTag",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    TagId = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AprilTag", x => x.Id);
                });

            // Both foreign keys cascade, so a measurement is removed when either its tag or its
            // design point is deleted. Deleting a design point therefore also clears any tag
            // measurement placed on it.
            migrationBuilder.CreateTable(
                name: "AprilTagMeasurement",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    AprilTagId = table.Column<string>(type: "TEXT", nullable: false),
                    DesignPointId = table.Column<string>(type: "TEXT", nullable: false),
                    LocationType = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AprilTagMeasurement", x => x.Id);
                    table.ForeignKey(
                        name: "FK_AprilTagMeasurement_AprilTag_AprilTagId",
                        column: x => x.AprilTagId,
                        principalTable: "AprilTag",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_AprilTagMeasurement_DesignPoint_DesignPointId",
                        column: x => x.DesignPointId,
                        principalTable: "DesignPoint",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(name: "IX_AprilTag_TagId", table: "AprilTag", column: "TagId", unique: true);
            // Because DesignPointId is unique on its own, a design point can carry at most one
            // measurement across all tags.
            migrationBuilder.CreateIndex(name: "IX_AprilTagMeasurement_DesignPointId", table: "AprilTagMeasurement", column: "DesignPointId", unique: true);
            migrationBuilder.CreateIndex(name: "IX_AprilTagMeasurement_AprilTagId_DesignPointId", table: "AprilTagMeasurement", columns: new[] { "AprilTagId", "DesignPointId" }, unique: true);
            // A tag can hold at most one measurement per location type. For example, tag A at
            // point P1 with type 0 is stored. A second row for tag A with type 0 at P2 fails here.
            // Tag B at P1 fails on the DesignPointId index. Tag A with type 1 at P2 succeeds.
            migrationBuilder.CreateIndex(name: "IX_AprilTagMeasurement_AprilTagId_LocationType", table: "AprilTagMeasurement", columns: new[] { "AprilTagId", "LocationType" }, unique: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // AprilTagMeasurement is dropped first because it holds the foreign key to AprilTag.
            migrationBuilder.DropTable(
                name: "AprilTagMeasurement");

            migrationBuilder.DropTable(
                name: "AprilTag");
        }
    }
}
