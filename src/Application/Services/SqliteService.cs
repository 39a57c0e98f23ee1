/*
 * Gives derived services two helpers over the configured SQLite database. Query runs a SELECT and
 * passes each row to a caller-supplied map function. Execute runs a statement that returns no
 * rows. Both build their command with CreateCommand.
 */
using Microsoft.Data.Sqlite;

namespace GarreMex.Application.Services;

/// <summary>
/// Base of the services that read and write the SQLite database of ConnectionStrings:Default.
/// Each call opens its own connection; values always go in as parameters.
/// </summary>
public abstract class SqliteService
{
    private readonly string _connectionString;

    protected SqliteService(IConfiguration configuration)
    {
        _connectionString = configuration.GetConnectionString("Default")!;
    }

    protected async Task<List<T>> Query<T>(string sql, Func<SqliteDataReader, T> map, params (string Name, object Value)[] parameters)
    {
        await using SqliteConnection connection = new(_connectionString);
        await connection.OpenAsync();
        // The reader is declared after the connection, so it is disposed before the connection
        // closes.
        await using SqliteDataReader reader = await CreateCommand(connection, sql, parameters).ExecuteReaderAsync();
        // Every row is copied into the list before returning, so callers never hold an open
        // reader. No rows gives an empty list, not null.
        List<T> items = new();
        while (await reader.ReadAsync())
        {
            items.Add(map(reader));
        }
        return items;
    }

    protected async Task Execute(string sql, params (string Name, object Value)[] parameters)
    {
        await using SqliteConnection connection = new(_connectionString);
        await connection.OpenAsync();
        await CreateCommand(connection, sql, parameters).ExecuteNonQueryAsync();
    }

    private static SqliteCommand CreateCommand(SqliteConnection connection, string sql, (string Name, object Value)[] parameters)
    {
        SqliteCommand command = connection.CreateCommand();
        command.CommandText = sql;
        foreach ((string name, object value) in parameters)
        {
            // Each name must match a placeholder in sql, including its $ prefix.
            command.Parameters.AddWithValue(name, value);
        }
        return command;
    }
}
