using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace OblaRo.Infrastructure.BazaDanych.Migracje
{
    /// <inheritdoc />
    public partial class PozycjaPlaylistyWydarzenia : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<Guid>(
                name: "PozycjaPlaylistyId",
                table: "Wydarzenia",
                type: "uuid",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "PozycjaPlaylistyId",
                table: "Wydarzenia");
        }
    }
}
