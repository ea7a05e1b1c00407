/*
 * Hosts the program in memory for tests, on a SQLite file unique to each instance, and puts every
 * formatted log line into one shared queue. In-memory configuration sets the connection string and
 * the input-logging switch, and raises EF Core's command logging to Information so the executed
 * SQL reaches Logs. Tests seed or inspect the file with Sql, call routes with SendAsync and read
 * JSON answers with Column. Disposal stops the host, clears the SQLite pools and then deletes the
 * file and its WAL and SHM files.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace MDTWebAPI.Tests;

/// <summary>
/// Starts the program as it starts itself, on a temporary SQLite file, and keeps what it logs.
/// </summary>
public sealed class ApiFactory(bool logInputParameters = false) : WebApplicationFactory<Program>
{
    /// <summary>
    /// The Guid gives each factory its own file, so no two tests share data.
    /// </summary>
    private readonly string _database = Path.Combine(Path.GetTempPath(), $"mdt-test-{Guid.NewGuid():N}.db");

    public ConcurrentQueue<string> Logs { get; } = new();

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        // LogInputParameters receives the bool as "True" or "False".
        builder.ConfigureAppConfiguration((_, config) => config.AddInMemoryCollection(new Dictionary<string, string>
        {
            ["ConnectionStrings:MDTDatabase"] = $"Data Source={_database}",
            ["LogInputParameters"] = logInputParameters.ToString(),
            ["Logging:LogLevel:Microsoft.EntityFrameworkCore.Database.Command"] = "Information",
        }));
        // A single provider serves every log category, so lines from the app and from EF Core land
        // in the same queue.
        builder.ConfigureLogging(logging => logging.AddProvider(new QueueLoggerProvider(Logs)));
    }

    /// <summary>Runs plain SQL on the database file, once the program has created its tables.</summary>
    public object Sql(string sql)
    {
        // Reading Server builds and starts the host the first time, so the tables exist before raw
        // SQL runs. A test can therefore seed data before it makes any request.
        _ = Server;
        using var connection = new SqliteConnection($"Data Source={_database}");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        // ExecuteScalar returns the first column of the first row. That is null for INSERT or
        // DROP, and a boxed long for COUNT(*).
        return command.ExecuteScalar();
    }

    /// <summary>Sends a GET with the url's query, or a POST with the url's query as its form.</summary>
    public async Task<(HttpStatusCode Status, string Body)> SendAsync(string method, string url, string accept = "application/json")
    {
        using var request = new HttpRequestMessage(new HttpMethod(method), url);
        request.Headers.Add("Accept", accept);
        if (method == "POST")
        {
            // The split limit of 2 keeps any later '?' in the body.
            // "api/v1/CSettings?SerialNumber=SN1" gives the path "api/v1/CSettings" and the body
            // "SerialNumber=SN1". A URL with no '?' gives an empty form.
            string[] parts = url.Split('?', 2);
            request.RequestUri = new Uri(parts[0], UriKind.Relative);
            request.Content = new StringContent(parts.Length > 1 ? parts[1] : "", Encoding.UTF8, "application/x-www-form-urlencoded");
        }
        // CreateClient also starts the server if it is not running yet.
        using var response = await CreateClient().SendAsync(request);
        // The body is read whatever the status, so error tests can check the 500 message.
        return (response.StatusCode, await response.Content.ReadAsStringAsync());
    }

    /// <summary>The values of one property across the rows of a JSON answer.</summary>
    public static List<string> Column(string json, string name)
    {
        // GetProperty matches names case-sensitively, so callers pass the camelCase names the API
        // writes. ToString turns numbers into text.
        return JsonDocument.Parse(json).RootElement.EnumerateArray().Select(row => row.GetProperty(name).ToString()).ToList();
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // Pooled connections keep the file open. Clearing them before the delete lets File.Delete
        // succeed, and File.Delete ignores any WAL or SHM file that does not exist.
        SqliteConnection.ClearAllPools();
        foreach (string file in new[] { _database, _database + "-wal", _database + "-shm" })
            File.Delete(file);
    }

    /// <summary>
    /// One object acts as both the provider and the logger for every category. It keeps only the
    /// formatted message, so level, category and exception are dropped.
    /// </summary>
    private sealed class QueueLoggerProvider(ConcurrentQueue<string> logs) : ILoggerProvider, ILogger
    {
        public ILogger CreateLogger(string categoryName) => this;
        public IDisposable BeginScope<TState>(TState state) => null;
        public bool IsEnabled(LogLevel logLevel) => true;
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) => logs.Enqueue(formatter(state, exception));
        public void Dispose() { }
    }
}
