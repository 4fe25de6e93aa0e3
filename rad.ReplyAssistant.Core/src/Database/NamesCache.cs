/*
 * Loads first names with their genders, and last names, from embedded resources on a thread-pool
 * thread, and stores all of them lower-cased. LoadCache queues the load. Each property getter
 * blocks on a manual-reset event until InitCacheSynchronous has filled the collections, set the
 * flag and signalled.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using rad.ReplyAssistant.Core.Logging;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.Tools;
using System.Linq;

namespace rad.ReplyAssistant.Core.Database
{
  public class NamesCache
  {
    private static readonly Logger _log = LogManager.GetLogger("Database");
    private readonly HashSet<string> _firstnames;
    private readonly Dictionary<string, Gender> _firstnamesToGenders;
    /// <summary>
    /// Not readonly, because InitCacheSynchronous replaces the empty set from the constructor with
    /// a new one.
    /// </summary>
    private HashSet<string> _lastnames;
    private readonly ManualResetEvent _mreInitFinished;
    /// <summary>
    /// Once true, getters skip waiting on the event; volatile makes the write from the pool thread
    /// visible to readers.
    /// </summary>
    private volatile bool _wasInitialized;


    public NamesCache()
    {
      _mreInitFinished = new ManualResetEvent(false);
      _firstnames = new HashSet<string>();
      _firstnamesToGenders = new Dictionary<string, Gender>();
      _lastnames = new HashSet<string>();
    }


    public HashSet<string> Firstnames
    {
      get
      {
        // LoadCache must have been called first, otherwise this wait does not return.
        if (!_wasInitialized)
          _mreInitFinished.WaitOne();
        
        return _firstnames;
      }
    }

    public Dictionary<string, Gender> FirstnamesToGenders
    {
      get
      {
        if (!_wasInitialized)
          _mreInitFinished.WaitOne();
        return _firstnamesToGenders;
      }
    }

    public HashSet<string> Lastnames
    {
      get
      {
        if (!_wasInitialized)
          _mreInitFinished.WaitOne();

        return _lastnames;
      }
    }


    public void LoadCache()
    {
      ThreadPool.QueueUserWorkItem(ExecuteCacheInit);
    }

    private void InitCacheSynchronous()
    {
      if (_log.IsTraceEnabled) _log.Trace();

      string databaseVorbelegung =
        ReflectionHelper.GetManifestRersource<DatabaseManager>("_database_vorbelegung.sql");

      // Splits on both "\r\n" and "\n" so either line ending works, and blank lines are dropped.
      string[] lines = databaseVorbelegung.Split(new[] {"\r\n", "\n"}, StringSplitOptions.RemoveEmptyEntries);

      foreach (string line in lines)
      {
        // Each line is read as "name,number", so "Anna,1" stores key "anna" with (Gender)1.
        string[] splittings = line.Split(new[] {','});
        // Stored lower-cased, as NameHelper looks first names up lower-cased.
        string firstname = splittings[0].ToLower();
        var gender = (Gender) int.Parse(splittings[1]);


        // Add throws if two lines give the same lower-cased name.
        _firstnamesToGenders.Add(firstname, gender);
        _firstnames.Add(firstname);
      }

      string lastnamesTxt =
        ReflectionHelper.GetManifestRersource<DatabaseManager>("lastnames.txt");

      // Last names are lower-cased like first names, so lookups need lower-case keys.
      _lastnames = new HashSet<string>(lastnamesTxt.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Select(d => d.ToLower()));

      if (_log.IsTraceEnabled) _log.Debug("DONE");

      // The flag is set before the event, so a reader that sees it true finds the collections
      // filled.
      _wasInitialized = true;
      _mreInitFinished.Set();
    }


    private void ExecuteCacheInit(object o)
    {
      InitCacheSynchronous();
    }
  }
}
