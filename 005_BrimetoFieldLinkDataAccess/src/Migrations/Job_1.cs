using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Brimeto.FieldLink.DataAccess.Migrations
{
    /// <inheritdoc />
    public partial class Job_1 : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Tables are dropped child-first, and the order matters: a table that holds foreign
            // keys to another must go before that table, or the provider rejects the drop.
            migrationBuilder.DropTable(
                name: "Arc");

            migrationBuilder.DropTable(
                name: "Attribute");

            migrationBuilder.DropTable(
                name: "BoundaryPoint");

            migrationBuilder.DropTable(
                name: "Line");

            migrationBuilder.DropTable(
                name: "MeasuredPoint");

            migrationBuilder.DropTable(
                name: "Metadata");

            migrationBuilder.DropTable(
                name: "Setting");

            migrationBuilder.DropTable(
                name: "SurfacePoint");

            migrationBuilder.DropTable(
                name: "DesignPoint");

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
