/*
 * Stores fish catch statistics in a SQLite file through sqlite-net, keeping one cached
 * DatabaseConnection per database name in a static dictionary. GetConnection is the entry point.
 * The first use of a name builds the object, which copies the database into the persistent data
 * folder if it is absent, opens it, and rebuilds the FishStatistic table when a test query fails.
 * Later calls go through the _connection property, which reopens the file lazily after ClearDB or
 * Close has dropped the handle. Each public property of FishStatistic maps to one column.
 */
using UnityEngine;
using System.Collections.Generic;
using SQLite;
using System.IO;
using System.Linq;

public class DatabaseConnection {
	public const string DEFAULT_DATABASE = "FishStatistics.db";

	/// <summary>
	/// Raw handle. It is null until OpenConnection runs, and null again after Close or ClearDB.
	/// </summary>
	SQLiteConnection sqlConn;
	readonly string DatabaseName;

	// Private constructor for storing name and opening initial connection
	private DatabaseConnection(string dbName){
		// We should not instance same database more than once
		if(databases.ContainsKey (dbName))
			return;
		
		DatabaseName = dbName;
		OpenConnection();
	}

	/// <summary>
	/// Static cache shared by all callers and keyed by database file name. An entry stays until
	/// Close removes it.
	/// </summary>
	private static Dictionary<string, DatabaseConnection> databases = new Dictionary<string, DatabaseConnection>();

	// Open connection if needed
	private SQLiteConnection _connection{
		// Any read through this property reopens a dropped connection, so callers get an open
		// handle unless opening throws.
		get{
			if(sqlConn == null)
				OpenConnection();
			
			return sqlConn;
		}
		set {
			sqlConn = value;
		}
	}

	public static DatabaseConnection GetConnection(string dbName, bool createIfNeeded = true){
		// An unknown name opens a new connection only when createIfNeeded is true; otherwise the
		// method returns null.
		if (databases.ContainsKey (dbName)) {
			return databases [dbName];
		}else if (createIfNeeded) {
			DatabaseConnection db = new DatabaseConnection(dbName);
			databases.Add(dbName, db);
			return db;
		}
		return null;
	}

	private string GetPath()
	{
		// For example, the name "FishStatistics.db" resolves to that file under
		// Application.persistentDataPath.
		string path = string.Format(@"{0}/{1}", Application.persistentDataPath, DatabaseName);

		if(!File.Exists(path))
		{
			// The file is read from the packaged assets inside the Android APK through a jar:file
			// URL. The loop spins on the calling thread until the read finishes, and the bytes are
			// then written to the persistent path.
			Debug.Log("Database not in Persistent path");
			// Android
			WWW loadDb = new WWW("jar:file://" + Application.dataPath + "!/assets/" + DatabaseName);  
			// This is the path to your StreamingAssets in android
			while(!loadDb.isDone) {} 
			// then save to Application.persistentDataPath
			File.WriteAllBytes(path, loadDb.bytes);
			loadDb.Dispose();
			Debug.Log("Database written");
		}
		return path;
	}
	
	void OpenConnection()
	{
		// Existing connection return
		if(sqlConn != null)
			return;

		// Get Path to DB in persistent path
		string path = GetPath();

		// Create connection to persistent path
		sqlConn = new SQLiteConnection(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, false);
		Debug.Log ("Database PATH: " + path);

		// Verify that this database is really writable and has proper tables
		try
		{
			// This cheap query throws SQLiteException when the table is missing or unusable, and
			// that case drops and recreates the table. Any other exception is only logged, and the
			// connection is kept.
			sqlConn.Table<FishStatistic>().Count();
		}
		catch(SQLiteException)
		{
			Debug.Log("Creating Fishstatistics database to: " + path);
			CreateTable();
		}
		catch(System.Exception exception)
		{
			Debug.LogError("Error loading sqlite table\n" + exception.Message);
		}
	}

	void CreateTable()
	{
		// Dropping first discards any existing rows and schema, so the table always starts empty.
		_connection.DropTable<FishStatistic>();
		_connection.CreateTable<FishStatistic>();
	}

	/// <summary>
	/// Returns TableQuery to query with LINQ or Linq-style SQL pseudo syntax
	/// Example:
	/// var query = LoadAll().Where(v => v.name.Contains("base"));
	/// </summary>
	public TableQuery<FishStatistic> LoadAll()
	{
		return _connection.Table<FishStatistic>();
	}

	void Close()
	{
		_connection.Close();
		_connection = null;
		databases.Remove (DatabaseName);
	}

	/// <summary>
	/// Adds new FishStatistic to database.
	/// </summary>
	/// <param name="stat">FishStatistic</param>
	public void AddStatistic(FishStatistic stat)
	{
		try
		{
			_connection.Insert(stat);
		}
		catch(SQLiteException)
		{
			Debug.LogWarning("Couldn't insert to table, verifying table and retrying");
			// Retries once: CreateTable makes the table if it was missing, then the insert is
			// repeated. A second failure is logged, not thrown.
			try
			{
				_connection.CreateTable<FishStatistic>();
				_connection.Insert(stat);
			}
			catch(System.Exception retryException)
			{
				Debug.LogError("Error inserting to table\n" + retryException.Message);
			}
		}
		catch(System.Exception exception)
		{
			Debug.LogError("Error inserting to table\n" + exception.Message);
		}
	}

	public void AddStats(FishStatistic[] stat)
	{
		try
		{
			// The batch insert has no retry. Errors are only logged, so the caller cannot tell
			// whether rows were stored.
			_connection.InsertAll(stat, typeof(FishStatistic));
		}
		catch(SQLiteException)
		{
			Debug.LogWarning("Couldn't insert to Database");
		}
		catch(System.Exception exception)
		{
			Debug.LogError("Error inserting to table\n" + exception.Message);
		}
	}

	public List<FishStatistic> SpeciesFromMap(string mapID){
		if(_connection == null)
			OpenConnection();
			
		// Only the fishID column is selected, so each returned FishStatistic has just FishID set
		// and its other properties at defaults. One object is returned per distinct species on the
		// map.
		return _connection.Query<FishStatistic>("SELECT DISTINCT fishID FROM FishStatistic WHERE Map = ?;", mapID);
	}

	public List<FishStatistic> Query(string query){
		if(_connection == null)
			OpenConnection();
		
		// The SQL text runs exactly as given, with no parameters.
		return _connection.Query<FishStatistic>(query);
	}

	public TableQuery<FishStatistic> LoadFromMap(string mapID){
		// Returns a deferred query, so the filter runs in SQLite only when the result is
		// enumerated.
		return _connection.Table<FishStatistic> ().Where (x => x.Map == mapID);
	}

	public TableQuery<FishStatistic> LoadFromMap(string mapID, int speciesID){
		return _connection.Table<FishStatistic> ().Where (x => (x.Map == mapID && x.FishID == speciesID));
	}

	public void PrintAll(){
		foreach (FishStatistic s in _connection.Table<FishStatistic>()) {
			Debug.Log(s.ToString());
		}
	}

	public void PrintFishes(Fishes type){
		foreach (FishStatistic s in _connection.Table<FishStatistic>().Where(x => x.FishID == (int)type)) {
			Debug.Log(s.ToString());
		}
	}

	public void ClearDB(){
		// The cached entry stays in the dictionary. The next _connection read reopens the file,
		// the table check in OpenConnection fails, and the table is created again, empty.
		_connection.DropTable<FishStatistic> ();
		_connection.Dispose ();
		_connection.Close ();
		_connection = null;
	}
}

public class FishStatistic{

	public FishStatistic(){

	}

	public int FishID { get; set; }
	public int Season { get; set; }
	public int DayTime { get; set; }
	public int Sky { get; set; }
	public int Temperature { get; set; }
	public float WindSpeed { get; set; }
	public float WindRotation { get; set; }
	public float Weight { get; set; }
	public float CoordX { get; set; }
	public float CoordY { get; set; }
	public float Depth { get; set; }
	public string DateTime { get; set; }
	public string Rod { get; set; }
	public string Jig { get; set; }
	public string Bait { get; set; }
	public string Map { get; set; }
	public string Hook { get; set; }

	public override string ToString(){
		// Shows a placeholder name until FishStats.fishNames has been filled. Sky is printed as
		// its WeatherType name.
		return string.Format("{0}:{1}, {2} {3} {4}", FishID, FishStats.fishNames != null ? FishStats.GetFishName((Fishes)FishID) : " some fish name here ", Weight, DayTime, ((WeatherType)Sky).ToString());
	}
}
