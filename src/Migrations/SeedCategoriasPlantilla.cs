/*
 * Data-only migration for ClubDbContext, tied to it by the DbContext attribute and placed in
 * sequence by the id in the Migration attribute. Up sets the FechaCreacion column of
 * CategoriasContable rows with Id 1 through 28 to fixed UTC values, then inserts three rows with
 * Ids 1 to 3 into CategoriasPlantilla. Down deletes those three rows and writes a second fixed set
 * of FechaCreacion values into the same 28 CategoriasContable rows. Each migrationBuilder call
 * only adds an operation to a list, and EF Core runs the operations in the order they were added
 * when the migration is applied or reverted.
 */
using System;
using ClubManager.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace ClubManager.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ClubDbContext))]
    [Migration("20260324165805_SeedCategoriasPlantilla")]
    public partial class SeedCategoriasPlantilla : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each UpdateData call becomes one keyed UPDATE of a single column. If no row has the
            // given Id, the statement changes nothing and raises no error. The value is built from
            // whole milliseconds and then refined with AddTicks, where one tick is 100
            // nanoseconds. Here the 2256 ticks add 225.6 microseconds on top of the 962
            // milliseconds.
            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 1,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2256));

            // The value for row 2 is 2619 − 2256 = 363 ticks later than row 1, which is 36.3
            // microseconds. The values therefore differ below the millisecond, and a column or
            // comparison that keeps only whole milliseconds would treat them as equal.
            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 2,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2619));

            // From row 3 onward, consecutive rows mostly differ by a single tick: 2621 here, then
            // 2622 for row 4. The values rise with the Id, so ordering by FechaCreacion gives the
            // same order as ordering by Id for these rows.
            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 3,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2621));

            // The table name, key column and column name are passed as plain strings. Renaming the
            // table or its columns in the model does not update these calls, and they would then
            // target names that no longer exist.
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

            // Each row gets its own call, so every Id is a separate statement. Adding or removing
            // a row in this sequence means adding or deleting a whole block, and the matching
            // block in Down must change to match.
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

            // Row 10 keeps the one-tick step (2628 after 2627). All 28 values share the same
            // seconds and milliseconds and differ only in the tick offset.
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

            // Row 13 ends the first unbroken run of one-tick steps, at offset 2631.
            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 13,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2631));

            // Row 14 jumps from 2631 to 2639, a gap of 8 ticks (0.8 microseconds), and the
            // one-tick steps resume after it. Ordering by time still matches ordering by Id.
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

            // Row 18 jumps again, from 2642 to 2660, a gap of 18 ticks (1.8 microseconds). The
            // next row follows 3 ticks later, at 2663.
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

            // Rows 20 to 28 return to one-tick steps, from 2664 up to 2672.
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

            // This is the last of the 28 updates. The Ids run without gaps from 1 to 28, and Down
            // changes exactly the same set of Ids.
            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 28,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 16, 58, 4, 962, DateTimeKind.Utc).AddTicks(2672));

            // Inserts three seed rows. The values array is a two-dimensional object[,], which is
            // why CA1814 is suppressed at the top of the file. Each inner row must list its values
            // in the same order as the columns array: Id, Activa, Descripcion, FechaCreacion,
            // Nombre. The Ids are given explicitly, so if Id is unique and a row with Id 1, 2 or 3
            // already exists, the insert fails and the migration is not applied. All three rows
            // share the same midnight UTC FechaCreacion and have Activa set to true.
            migrationBuilder.InsertData(
                table: "CategoriasPlantilla",
                columns: new[] { "Id", "Activa", "Descripcion", "FechaCreacion", "Nombre" },
                values: new object[,]
                {
                    { 1, true, "Plantillas para tarjetas PVC de abonados", new DateTime(2025, 8, 11, 0, 0, 0, 0, DateTimeKind.Utc), "Tarjetas de Socio" },
                    { 2, true, "Plantillas para entradas de partidos", new DateTime(2025, 8, 11, 0, 0, 0, 0, DateTimeKind.Utc), "Entradas de Partido" },
                    { 3, true, "Plantillas de uso general", new DateTime(2025, 8, 11, 0, 0, 0, 0, DateTimeKind.Utc), "General" }
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down removes the seed rows in Id order, one DeleteData per row. Each becomes a keyed
            // DELETE, so a row that was already removed is skipped without error. Rows in other
            // tables that refer to these Ids could block the delete, depending on how the foreign
            // keys are configured.
            migrationBuilder.DeleteData(
                table: "CategoriasPlantilla",
                keyColumn: "Id",
                keyValue: 1);

            // This removes seed row 2, which the insert in Up named "Entradas de Partido".
            migrationBuilder.DeleteData(
                table: "CategoriasPlantilla",
                keyColumn: "Id",
                keyValue: 2);

            // This removes the last seed row, Id 3. Only these three Ids are deleted, so any rows
            // added to CategoriasPlantilla by the application remain.
            migrationBuilder.DeleteData(
                table: "CategoriasPlantilla",
                keyColumn: "Id",
                keyValue: 3);

            // Down sets FechaCreacion for rows 1 to 28 to a second set of values. These values are
            // fixed in the code, not read back from the database, so reverting does not restore
            // any value the application wrote after Up ran. For row 1 the offset is 5393 ticks, or
            // 539.3 microseconds past the 654 milliseconds.
            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 1,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5393));

            // The value for row 2 is 5779 − 5393 = 386 ticks later than row 1, which is 38.6
            // microseconds. After that the steps shrink to mostly one tick, as in Up.
            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 2,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5779));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 3,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5781));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 4,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5782));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 5,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5783));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 6,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5784));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 7,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5785));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 8,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5786));

            // Row 9 continues the one-tick steps at 5787. The seconds and milliseconds stay the
            // same for all 28 Down values.
            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 9,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5787));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 10,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5788));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 11,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5789));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 12,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5790));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 13,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5791));

            // Row 14 jumps from 5791 to 5802, a gap of 11 ticks. The values still rise with the
            // Id.
            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 14,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5802));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 15,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5803));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 16,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5804));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 17,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5805));

            // Unlike in Up, row 18 has no jump here and follows row 17 by one tick (5806 after
            // 5805).
            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 18,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5806));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 19,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5807));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 20,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5808));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 21,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5809));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 22,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5810));

            // Row 23 is 2 ticks after row 22 (5812 after 5810) instead of one. It is the only such
            // step in the Down sequence between rows 14 and 28.
            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 23,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5812));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 24,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5813));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 25,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5814));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 26,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5815));

            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 27,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5816));

            // This is the last update in Down and mirrors the final update in Up for row 28. Every
            // Id changed in Up gets a matching fixed value here, so the two methods touch the same
            // 28 rows.
            migrationBuilder.UpdateData(
                table: "CategoriasContable",
                keyColumn: "Id",
                keyValue: 28,
                column: "FechaCreacion",
                value: new DateTime(2026, 3, 24, 14, 2, 27, 654, DateTimeKind.Utc).AddTicks(5817));
        }
    }
}
