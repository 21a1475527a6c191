using System;
using System.IO;
using LiteDB;
using Renvato.Model;

/// <summary>
///     The user's saved results (LiteDB), with an observable copy for the screens.
/// </summary>
public sealed class ResultRepository : IDisposable
{
    private readonly LiteDatabase _database;

    private readonly ILiteCollection<Result> _collection;

    public ResultRepository() : this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Renvato", "results.db"))
    {
    }

    public ResultRepository(string fileName)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
        _database = new LiteDatabase(fileName);
        _collection = _database.GetCollection<Result>("results");
        Results = new RangeObservableCollection<Result>(_collection.FindAll());
    }

    public RangeObservableCollection<Result> Results { get; }

    /// <summary>
    ///     Stores a new result (Id 0 gets the next id) or replaces the stored one with the same Id.
    /// </summary>
    public void InsertOrUpdateResult(Result result)
    {
        _collection.Upsert(result);
        Keep(result);
    }

    public void UpdateResult(int id, Result result)
    {
        result.Id = id;
        if (_collection.Update(result))
        {
            Keep(result);
        }
    }

    private void Keep(Result result)
    {
        for (var i = 0; i < Results.Count; i++)
        {
            if (Results[i].Id == result.Id)
            {
                Results[i] = result;
                return;
            }
        }

        Results.Add(result);
    }

    public void Dispose()
    {
        _database.Dispose();
    }
}
