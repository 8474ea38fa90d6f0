/*
 * Builds the Serilog setup used for application logging, writing each event to the console and to
 * a rolling file in the given directory. The default level is Information, and ASP.NET Core and
 * Entity Framework Core sources are raised to Warning.
 */
using Microsoft.Extensions.Configuration;
using Serilog;
using Serilog.Events;

namespace OblaRo.Infrastructure.Logowanie;

public static class KonfiguracjaSerilog
{
    /// <summary>
    /// The file sink starts a new file each day and keeps 30 files, each capped at 1,073,741,824
    /// bytes (1 GiB). The date goes between "oblaro-" and ".log". ReadFrom.Configuration is applied
    /// last, after the settings made in code.
    /// </summary>
    public static LoggerConfiguration Zbuduj(IConfiguration konfiguracja, string sciezkaKatalogowaLogow)
        => new LoggerConfiguration()
            .MinimumLevel.Information()
            .MinimumLevel.Override("Microsoft.AspNetCore", LogEventLevel.Warning)
            .MinimumLevel.Override("Microsoft.EntityFrameworkCore", LogEventLevel.Warning)
            .Enrich.FromLogContext()
            .WriteTo.Console(outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {SourceContext}: {Message:lj}{NewLine}{Exception}")
            .WriteTo.File(
                path: Path.Combine(sciezkaKatalogowaLogow, "oblaro-.log"),
                rollingInterval: RollingInterval.Day,
                retainedFileCountLimit: 30,
                fileSizeLimitBytes: 1_073_741_824,
                outputTemplate: "[{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} {Level:u3}] {SourceContext}: {Message:lj}{NewLine}{Exception}")
            .ReadFrom.Configuration(konfiguracja);
}
