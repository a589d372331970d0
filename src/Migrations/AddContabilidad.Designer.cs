#pragma warning disable CS8629
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace ClubManager.Migrations
{
    [DbContext(typeof(ClubManager.Data.ClubDbContext))]
    [Migration("20260324140228_AddContabilidad")]
    partial class AddContabilidad
    {
    }
}
