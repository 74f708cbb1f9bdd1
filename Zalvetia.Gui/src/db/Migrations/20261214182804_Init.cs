/*
 * Creates the first SQLite schema: Languages, Matrixs and Devices, each keyed by an autoincrement
 * integer, with Devices tied to Matrixs by MatrixId. Down drops the three tables again, child
 * table first.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Zalvetia.Gui.db.Migrations
{
    /// <inheritdoc />
    public partial class Init : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Languages stands alone; no other table refers to it.
            migrationBuilder.CreateTable(
                name: "Languages",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CurrentLanguage = table.Column<string>(type: "TEXT", nullable: true),
                    Comment = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Languages", x => x.Id);
                });

            // Its integer columns are non-null, so every row stores Gw, Gh, SyncId, Wired and
            // Mode. The name, Master and DeviceType may be null. Master is text here but an
            // integer in Devices.
            migrationBuilder.CreateTable(
                name: "Matrixs",
                columns: table => new
                {
                    MatrixId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    MatrixName = table.Column<string>(type: "TEXT", nullable: true),
                    Master = table.Column<string>(type: "TEXT", nullable: true),
                    DeviceType = table.Column<string>(type: "TEXT", nullable: true),
                    Gw = table.Column<int>(type: "INTEGER", nullable: false),
                    Gh = table.Column<int>(type: "INTEGER", nullable: false),
                    SyncId = table.Column<int>(type: "INTEGER", nullable: false),
                    Wired = table.Column<int>(type: "INTEGER", nullable: false),
                    Mode = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Matrixs", x => x.MatrixId);
                });

            // DeviceModelId is the row key. Id is an ordinary non-null column, with no uniqueness
            // declared on it.
            migrationBuilder.CreateTable(
                name: "Devices",
                columns: table => new
                {
                    DeviceModelId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    MatrixId = table.Column<int>(type: "INTEGER", nullable: false),
                    DeviceNo = table.Column<string>(type: "TEXT", nullable: true),
                    DeviceType = table.Column<string>(type: "TEXT", nullable: true),
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Master = table.Column<int>(type: "INTEGER", nullable: false),
                    Wired = table.Column<int>(type: "INTEGER", nullable: false),
                    SyncId = table.Column<int>(type: "INTEGER", nullable: false),
                    Mode = table.Column<int>(type: "INTEGER", nullable: false),
                    Gw = table.Column<int>(type: "INTEGER", nullable: false),
                    Gh = table.Column<int>(type: "INTEGER", nullable: false),
                    PositionW = table.Column<int>(type: "INTEGER", nullable: false),
                    PositionH = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Devices", x => x.DeviceModelId);
                    // Declared with cascade delete, so removing a matrix row removes its device
                    // rows. MatrixId is non-null, so every device row must name a matrix.
                    table.ForeignKey(
                        name: "FK_Devices_Matrixs_MatrixId",
                        column: x => x.MatrixId,
                        principalTable: "Matrixs",
                        principalColumn: "MatrixId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Speeds finding a matrix's devices. It is not unique, since one matrix holds many
            // devices.
            migrationBuilder.CreateIndex(
                name: "IX_Devices_MatrixId",
                table: "Devices",
                column: "MatrixId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Devices goes first because its foreign key refers to Matrixs.
            migrationBuilder.DropTable(
                name: "Devices");

            migrationBuilder.DropTable(
                name: "Languages");

            migrationBuilder.DropTable(
                name: "Matrixs");
        }
    }
}
