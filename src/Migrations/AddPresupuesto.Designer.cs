using ClubManager.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace ClubManager.Migrations
{
    [DbContext(typeof(ClubDbContext))]
    [Migration("20260324203418_AddPresupuesto")]
    public partial class AddPresupuesto : Migration
    {
    }
}
