/*
 * Records the full database model that EF Core migrations compare against. For each of the ten
 * entity types it lists columns with their PostgreSQL types, lengths and nullability, then keys,
 * indexes and table names. It must stay in step with what the configuration classes and the
 * context produce, because the next added migration is computed as the difference between the
 * current model and this one. Every table has a uuid Id. Rows refer to events, participants,
 * tracks and playlist entries through plain uuid columns such as WydarzenieId, with no
 * relationships or foreign key constraints declared anywhere in the model.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using OblaRo.Infrastructure.BazaDanych;

#nullable disable

namespace OblaRo.Infrastructure.BazaDanych.Migracje
{
    [DbContext(typeof(KontekstBazyDanych))]
    partial class KontekstBazyDanychModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// Rebuilds the model from string entity names and explicit column types only, so it does
        /// not depend on the current shape of the domain classes.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "8.0.10")
                .HasAnnotation("Relational:MaxIdentifierLength", 63);

            // Identity-by-default is the strategy for integer keys, but every key in this model is
            // a uuid, so it affects no column here.
            NpgsqlModelBuilderExtensions.UseIdentityByDefaultColumns(modelBuilder);

            // Properties appear in alphabetical order after Id, not in class order.
            modelBuilder.Entity("OblaRo.Domain.Encje.HistoriaMikrofonu", b =>
                {
                    // ValueGeneratedOnAdd marks the uuid key as produced when a row is added, so
                    // callers need not assign it before saving.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    b.Property<int>("CzasSekundy")
                        .HasColumnType("integer");

                    // DateTime? maps to a nullable timestamp with time zone column. Npgsql writes
                    // DateTime values to such columns only when their Kind is Utc.
                    b.Property<DateTime?>("KoniecFaktycznyUtc")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime>("KoniecPlanowanyUtc")
                        .HasColumnType("timestamp with time zone");

                    // IsRequired plus a length of 64 gives a NOT NULL character varying(64)
                    // column. A 65-character nick is rejected by PostgreSQL at save time, not by
                    // EF Core.
                    b.Property<string>("PrzyznalHostNick")
                        .IsRequired()
                        .HasMaxLength(64)
                        .HasColumnType("character varying(64)");

                    b.Property<DateTime>("StartUtc")
                        .HasColumnType("timestamp with time zone");

                    b.Property<Guid>("UczestnikOczekujacyId")
                        .HasColumnType("uuid");

                    b.Property<Guid>("WydarzenieId")
                        .HasColumnType("uuid");

                    b.HasKey("Id");

                    b.HasIndex("WydarzenieId", "UczestnikOczekujacyId");

                    b.ToTable("HistoriaMikrofonu");
                });

            modelBuilder.Entity("OblaRo.Domain.Encje.PozycjaPlaylisty", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    b.Property<int>("Kolejnosc")
                        .HasColumnType("integer");

                    b.Property<Guid>("UtworId")
                        .HasColumnType("uuid");

                    b.Property<Guid>("WydarzenieId")
                        .HasColumnType("uuid");

                    b.HasKey("Id");

                    // Each write must keep the event and order pair unique. Swapping Kolejnosc 1
                    // and 2 as two separate row updates collides on the first update, unless one
                    // row first passes through an unused value.
                    b.HasIndex("WydarzenieId", "Kolejnosc")
                        .IsUnique();

                    b.ToTable("PozycjePlaylisty");
                });

            modelBuilder.Entity("OblaRo.Domain.Encje.SesjaWydarzenia", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    b.Property<Guid>("HostId")
                        .HasColumnType("uuid");

                    b.Property<DateTime>("RozpoczetoUtc")
                        .HasColumnType("timestamp with time zone");

                    b.Property<Guid>("WydarzenieId")
                        .HasColumnType("uuid");

                    // This is the only nullable column of SesjeWydarzen, so a session row with
                    // NULL here has no recorded end.
                    b.Property<DateTime?>("ZakonczonoUtc")
                        .HasColumnType("timestamp with time zone");

                    b.HasKey("Id");

                    b.HasIndex("WydarzenieId");

                    b.ToTable("SesjeWydarzen");
                });

            modelBuilder.Entity("OblaRo.Domain.Encje.SlotSceny", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    b.Property<int>("NumerSlotu")
                        .HasColumnType("integer");

                    // Guid? makes this column nullable, so a slot row may exist with no waiting
                    // participant assigned.
                    b.Property<Guid?>("UczestnikOczekujacyId")
                        .HasColumnType("uuid");

                    b.Property<Guid>("WydarzenieId")
                        .HasColumnType("uuid");

                    b.HasKey("Id");

                    b.HasIndex("WydarzenieId", "NumerSlotu")
                        .IsUnique();

                    b.ToTable("SlotySceny");
                });

            modelBuilder.Entity("OblaRo.Domain.Encje.UczestnikCzatu", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    b.Property<DateTime>("DolaczylUtc")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("Nick")
                        .IsRequired()
                        .HasMaxLength(40)
                        .HasColumnType("character varying(40)");

                    // These non-nullable booleans have no database default. Each insert carries
                    // the property value, and false is written when it is left unset.
                    b.Property<bool>("Wyciszony")
                        .HasColumnType("boolean");

                    b.Property<Guid>("WydarzenieId")
                        .HasColumnType("uuid");

                    b.Property<bool>("Zbanowany")
                        .HasColumnType("boolean");

                    b.HasKey("Id");

                    b.HasIndex("WydarzenieId");

                    b.ToTable("UczestnicyCzatu");
                });

            modelBuilder.Entity("OblaRo.Domain.Encje.UczestnikOczekujacy", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    b.Property<DateTime>("DolaczylUtc")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("LiveKitIdentity")
                        .IsRequired()
                        .HasMaxLength(128)
                        .HasColumnType("character varying(128)");

                    b.Property<string>("Nick")
                        .IsRequired()
                        .HasMaxLength(40)
                        .HasColumnType("character varying(40)");

                    // With nullable reference types disabled and no IsRequired, this string column
                    // stays optional. SekretSesjiHash may therefore be NULL, while the other
                    // strings of this table may not.
                    b.Property<string>("SekretSesjiHash")
                        .HasMaxLength(1024)
                        .HasColumnType("character varying(1024)");

                    // Status is stored as text of at most 16 characters rather than as a number. A
                    // longer value fails on save.
                    b.Property<string>("Status")
                        .IsRequired()
                        .HasMaxLength(16)
                        .HasColumnType("character varying(16)");

                    b.Property<Guid>("WydarzenieId")
                        .HasColumnType("uuid");

                    b.HasKey("Id");

                    // Only WydarzenieId is indexed, so lookups by LiveKitIdentity or Nick scan the
                    // whole table.
                    b.HasIndex("WydarzenieId");

                    b.ToTable("UczestnicyOczekujacy");
                });

            // Utwor has no WydarzenieId and no index besides its key. PozycjePlaylisty and
            // Wydarzenie refer to it through their UtworId columns.
            modelBuilder.Entity("OblaRo.Domain.Encje.Utwor", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    b.Property<int>("CzasTrwaniaMs")
                        .HasColumnType("integer");

                    b.Property<string>("Tytul")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("character varying(200)");

                    b.Property<string>("Url")
                        .IsRequired()
                        .HasMaxLength(2048)
                        .HasColumnType("character varying(2048)");

                    // Wykonawca lacks IsRequired and is nullable, while Tytul and Url must be
                    // present.
                    b.Property<string>("Wykonawca")
                        .HasMaxLength(200)
                        .HasColumnType("character varying(200)");

                    b.HasKey("Id");

                    b.ToTable("Utwory");
                });

            modelBuilder.Entity("OblaRo.Domain.Encje.Uzytkownik", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    // Like every string here without IsRequired, HasloHash is nullable, so a user
                    // row can be stored with no value in it.
                    b.Property<string>("HasloHash")
                        .HasMaxLength(1024)
                        .HasColumnType("character varying(1024)");

                    b.Property<string>("Nick")
                        .IsRequired()
                        .HasMaxLength(64)
                        .HasColumnType("character varying(64)");

                    // This is an int with no database default, so it is written as 0 when left
                    // unset. ZablokowanyDoUtc beside it may be NULL.
                    b.Property<int>("NieudaneProbyLogowania")
                        .HasColumnType("integer");

                    b.Property<string>("Rola")
                        .IsRequired()
                        .HasMaxLength(32)
                        .HasColumnType("character varying(32)");

                    b.Property<DateTime>("UtworzonyUtc")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime?>("ZablokowanyDoUtc")
                        .HasColumnType("timestamp with time zone");

                    b.Property<bool>("Zbanowany")
                        .HasColumnType("boolean");

                    b.HasKey("Id");

                    // Nick must be unique across all users. PostgreSQL compares character varying
                    // under its case-sensitive default collation, so ABC and abc can both be
                    // stored.
                    b.HasIndex("Nick")
                        .IsUnique();

                    b.ToTable("Uzytkownicy");
                });

            modelBuilder.Entity("OblaRo.Domain.Encje.WiadomoscCzatu", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    b.Property<Guid>("NadawcaTozsamoscId")
                        .HasColumnType("uuid");

                    b.Property<string>("Nick")
                        .IsRequired()
                        .HasMaxLength(40)
                        .HasColumnType("character varying(40)");

                    b.Property<string>("Tresc")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<bool>("Usunieta")
                        .HasColumnType("boolean");

                    b.Property<Guid>("WydarzenieId")
                        .HasColumnType("uuid");

                    b.Property<DateTime>("WyslanoUtc")
                        .HasColumnType("timestamp with time zone");

                    b.HasKey("Id");

                    // Both composite indexes put WyslanoUtc second. Queries that filter by sender,
                    // or by event, can range over and sort by send time straight from the index.
                    // Neither index is unique, so equal timestamps are allowed.
                    b.HasIndex("NadawcaTozsamoscId", "WyslanoUtc");

                    b.HasIndex("WydarzenieId", "WyslanoUtc");

                    b.ToTable("WiadomosciCzatu");
                });

            modelBuilder.Entity("OblaRo.Domain.Encje.Wydarzenie", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    b.Property<DateTime?>("AktywnyMikrofonKoniecUtc")
                        .HasColumnType("timestamp with time zone");

                    // This column and AktywnyMikrofonKoniecUtc are both nullable, and nothing in
                    // the model ties one to the other.
                    b.Property<Guid?>("AktywnyMikrofonUczestnikId")
                        .HasColumnType("uuid");

                    b.Property<DateTime?>("CzasStartuUtc")
                        .HasColumnType("timestamp with time zone");

                    // With a database default, EF Core leaves this column out of the INSERT when
                    // the property holds the CLR default. An event saved with GlosnoscMaster 0 is
                    // therefore stored as 0.9, not 0.
                    b.Property<float>("GlosnoscMaster")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValue(0.9f)
                        .HasColumnType("real");

                    b.Property<string>("Nazwa")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("character varying(200)");

                    b.Property<Guid?>("PozycjaPlaylistyId")
                        .HasColumnType("uuid");

                    // Here the database default equals the CLR default, so leaving
                    // PozycjaStartowaMs unset and setting it to 0 both store 0.
                    b.Property<int>("PozycjaStartowaMs")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValue(0)
                        .HasColumnType("integer");

                    // A null value is left out of the INSERT, and the database writes Zatrzymany
                    // instead. Any non-null value of up to 16 characters is written as given.
                    b.Property<string>("StanOdtwarzania")
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(16)
                        .HasDefaultValue("Zatrzymany")
                        .HasColumnType("character varying(16)");

                    // Unlike StanOdtwarzania, Status has no default, so every insert must supply a
                    // non-null value of at most 16 characters.
                    b.Property<string>("Status")
                        .IsRequired()
                        .HasMaxLength(16)
                        .HasColumnType("character varying(16)");

                    // This follows the same pattern: a null value becomes Grid4, and a value
                    // longer than 32 characters fails on save.
                    b.Property<string>("UkladSceny")
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(32)
                        .HasDefaultValue("Grid4")
                        .HasColumnType("character varying(32)");

                    // PozycjaPlaylistyId and UtworId are plain nullable uuid columns with no
                    // index, so the database does not check that they point at existing rows.
                    b.Property<Guid?>("UtworId")
                        .HasColumnType("uuid");

                    b.Property<DateTime>("UtworzoneUtc")
                        .HasColumnType("timestamp with time zone");

                    // Wydarzenie has no index besides its primary key, so queries on Status or
                    // UtworId scan the table.
                    b.HasKey("Id");

                    b.ToTable("Wydarzenia");
                });
#pragma warning restore 612, 618
        }
    }
}
