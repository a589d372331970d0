/*
 * Moves the database schema forward by adding a required two-decimal amount column, ImporteReal,
 * to the PresupuestosLinea table and overwriting FechaCreacion on the CategoriasContable rows with
 * Id 1 to 28. It moves the schema back by dropping that column and writing a second set of fixed
 * timestamps into the same 28 rows. EF Core runs Up when the migration is applied and Down when it
 * is reverted, ordering migrations by the id in the Migration attribute. The DbContext attribute
 * ties this migration to ClubDbContext. Both methods only queue operations on the
 * MigrationBuilder, and the migration runner turns them into SQL and executes them afterwards. Up
 * and Down share no state, so every timestamp is a literal in the code rather than a value read
 * from the rows.
 */
using System;
using ClubManager.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ClubManager.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ClubDbContext))]
    [Migration("20260324203418_AddPresupuesto")]
    public partial class AddPresupuesto : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Adds the column as NOT NULL with a default of 0, so rows already in
            // PresupuestosLinea receive 0.00 instead of the ALTER failing on a populated table.
            // numeric(12,2) keeps two digits after the point and at most ten before it, so the
            // largest storable value is 9999999999.99, and the database rejects an amount with
            // eleven integer digits. The column add and the row updates below touch different
            // tables, so their order within Up does not change the result.
            migrationBuilder.AddColumn<decimal>(
                name: "ImporteReal",
                table: "PresupuestosLinea",
                type: "numeric(12,2)",
                nullable: false,
                defaultValue: 0m);

            // Each UpdateData call matches one CategoriasContable row by its Id key and overwrites
            // only FechaCreacion, whatever that column held before. The DateTime constructor takes
            // whole milliseconds as its last argument, and AddTicks adds the sub-millisecond part
            // in 100-nanosecond ticks: 93 ms plus 4577 ticks gives 93.4577 ms past the second.
            // DateTimeKind.Utc marks the value as UTC rather than Unspecified.
            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 1,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(4577));

            // Row 2 lands 384 ticks (4961 - 4577), or 38.4 microseconds, after row 1, the largest
            // gap in Up; from here on, consecutive rows are mostly one or two ticks apart.
            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 2,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(4961));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 3,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(4964));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 4,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(4965));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 5,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(4966));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 6,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(4967));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 7,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(4968));

            // Row 8 gets exactly the same value as row 7 (4968 ticks), so sorting categories by
            // FechaCreacion alone leaves these two tied. The only other ties in Up are rows 10 and
            // 11 (4971) and rows 26 and 27 (5016).
            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 8,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(4968));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 9,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(4969));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 10,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(4971));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 11,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(4971));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 12,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(4972));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 13,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(4973));

            // The step from 4973 to 4984 ticks between rows 13 and 14 keeps the order intact: in
            // Up, FechaCreacion never decreases as Id rises from 1 to 28.
            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 14,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(4984));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 15,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(4985));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 16,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(4986));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 17,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(4987));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 18,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(4988));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 19,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(4989));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 20,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(4990));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 21,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(4991));

            // Row 22 sits 20 ticks (5011 - 4991), or 2 microseconds, after row 21, which is the
            // second largest gap in Up after the one between rows 1 and 2.
            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 22,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(5011));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 23,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(5012));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 24,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(5013));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 25,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(5014));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 26,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(5016));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 27,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(5016));

            // Row 28 ends at 5017 ticks, still under the 10,000 ticks of one millisecond. All 28
            // values written by Up therefore share the same whole-millisecond part and differ only
            // below it.
            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 28,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 20, 34, 18, 93, DateTimeKind.Utc).AddTicks(5017));
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down undoes Up in reverse. Dropping ImporteReal discards every amount stored in it,
            // so applying Up again brings the column back with 0 in every row, not the earlier
            // amounts.
            migrationBuilder.DropColumn(
                name: "ImporteReal",
                table: "PresupuestosLinea");

            // Down writes fixed literals rather than reading back what the rows held before Up
            // ran. Any change made to FechaCreacion on rows 1 to 28 after this migration is
            // therefore overwritten on revert. The arithmetic matches Up: 962 whole milliseconds
            // plus 2256 ticks gives 962.2256 ms past the second.
            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 1,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2256));

            // As in Up, row 2 is set apart from row 1 by a wide gap, here 363 ticks (2619 - 2256),
            // and rows 3 to 13 then rise by one tick each.
            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 2,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2619));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 3,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2621));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 4,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2622));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 5,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2623));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 6,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2624));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 7,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2625));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 8,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2626));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 9,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2627));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 10,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2628));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 11,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2629));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 12,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2630));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 13,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2631));

            // Rows 13 and 14 are 8 ticks apart here (2631 to 2639), matching the 11-tick step at
            // the same place in Up.
            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 14,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2639));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 15,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2640));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 16,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2641));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 17,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2642));

            // Unlike Up, Down gives every row a distinct value. After the gap between rows 1 and
            // 2, the widest step is between rows 17 and 18, from 2642 to 2660 ticks, or 1.8
            // microseconds.
            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 18,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2660));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 19,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2663));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 20,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2664));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 21,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2665));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 22,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2666));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 23,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2667));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 24,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2668));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 25,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2669));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 26,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2670));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 27,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2671));

            // Row 28 ends at 2672 ticks, under the 10,000 ticks of one millisecond. All 28 values
            // written by Down therefore share one whole-millisecond part and strictly rise with
            // Id.
            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 28,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2672));
        }
    }
}
