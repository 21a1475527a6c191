using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LiteDB;
using Renvato.Model.Pro;

/// <summary>
///     The history that the Pro service records (temperatures, scheduled tests, battery capacity) and the
///     settings row the pages save. The database is shared with the service and encrypted with the CPU id
///     that the service publishes in shared memory: it opens only once that id is known.
/// </summary>
public static class BenchmarkHistory
{
    internal static string DatabasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Renvato", "history.db");

    private static string _cpuId;

    public static bool IsInitialized()
    {
        return _cpuId != null;
    }

    public static bool HaveCpuId()
    {
        return IsInitialized();
    }

    public static void Initialize(string cpuId)
    {
        _cpuId = cpuId;
    }

    public static void SetCpuId(string cpuId)
    {
        Initialize(cpuId);
    }

    /// <summary>
    ///     The saved settings, or the defaults (all off, every day) when none are saved or the history is not open yet.
    /// </summary>
    public static Settings GetSettings()
    {
        Settings settings = null;
        if (IsInitialized())
        {
            using (var db = Open())
            {
                settings = db.GetCollection<Settings>("settings").FindById(1);
            }
        }

        return settings ?? new Settings { ScheduleInterval = 1 };
    }

    public static void SaveSettings(Settings settings)
    {
        using (var db = Open())
        {
            db.GetCollection<Settings>("settings").Upsert(1, settings);
        }
    }

    public static List<Temperature> GetTemperatures(DateTime from, Func<Temperature, bool> predicate)
    {
        return Read(db => db.GetCollection<Temperature>("temperature").Query().Where(e => e.Date >= from).OrderBy(e => e.Date).ToEnumerable().Where(predicate).ToList());
    }

    public static List<ScheduledTests> GetScheduleForTimeSpan(DateTime from)
    {
        return Read(db => db.GetCollection<ScheduledTests>("scheduledtests").Query().Where(e => e.Date >= from).OrderBy(e => e.Date).ToList());
    }

    public static List<Battery> GetBatteries()
    {
        return Read(db => db.GetCollection<Battery>("battery").Query().OrderBy(e => e.Date).ToList());
    }

    private static List<T> Read<T>(Func<LiteDatabase, List<T>> query)
    {
        if (!IsInitialized())
        {
            return new List<T>();
        }

        using (var db = Open())
        {
            return query(db);
        }
    }

    private static LiteDatabase Open()
    {
        if (!IsInitialized())
        {
            throw new InvalidOperationException("The history opens with the CPU id: call Initialize first.");
        }

        return new LiteDatabase(new ConnectionString { Filename = DatabasePath, Password = _cpuId, Connection = ConnectionType.Shared });
    }
}
