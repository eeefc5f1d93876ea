/*
 * Loads the game's data files from a web server, from a local cache under the persistent data
 * path, or from bundled Unity resources, and writes them back as compressed binary or JSON. Parse
 * first fetches the manifest, which maps each data type name to a versioned file name. It then
 * reads an optional A/B redirect file whose cohort entries can replace those file names. Last, it
 * marks a type as up to date when the locally recorded version name equals the manifest's file
 * name. GetData then reads the cache for up-to-date types, downloads and caches the others, and
 * falls back to resources when both fail. Init must run before Parse so PATH is set.
 */
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using Pathfinding.Serialization.JsonFx;

[Serializable]
public class RedirectData : DataFile
{
	/// <summary>
	/// Keys are data type names, matched against the manifest's DataPaths keys; the field stays
	/// null after construction until Initialize runs or a deserializer fills it.
	/// </summary>
	public Dictionary<string, RedirectCatalog> Types;
	public string GameVersion;

	public void Initialize()
	{
		Types = new Dictionary<string, RedirectCatalog>();
	}
}

[Serializable]
public class RedirectCatalog
{
	/// <summary>
	/// Maps an A/B cohort tag to a replacement file name, or to "global" (keep the manifest's file)
	/// or "terminate" (leave the test); RedirectAndCheckCurrentness compares both words
	/// case-insensitively.
	/// </summary>
	public Dictionary<string, string> Cohorts;

	public void Initialize()
	{
		Cohorts = new Dictionary<string, string>();
	}
}

public class TuningData : DataFile
{
	public URLData URL;
	public ScoreTuningData Scoring;
	public BoardTuningData Board;
	public LivesTuningData Lives;
	public StoreTuningData Store;
	public GameplayTuningData Gameplay;
	public PowerupTuningData UnlockPowerUp;

	/// <summary>
	/// Creates every section up front, so a freshly constructed instance has no null section.
	/// </summary>
	public TuningData ()
	{
		URL = new URLData();
		Scoring = new ScoreTuningData();
		Board = new BoardTuningData();
		Lives = new LivesTuningData();
		Store = new StoreTuningData();
		Gameplay = new GameplayTuningData();
		UnlockPowerUp = new PowerupTuningData();
	}
}

[Serializable]
public class URLData
{
	public string SupportURL;
	public string RateURL;
	public string PrivacyPolicyURL;
	public string TwitterMessage;
	public string FacebookMessage;
	public string OtherMediaMessage;
	public string InviteFriendsURL;
	public string InviteFriendsImageURL;
	public string AndroidRateURL;
}

[Serializable]
public class ScoreTuningData
{
	public int ScorePerTile;
	public int ScorePerBoostedTile;
	public int ScorePerLetter;
	public int ScorePerStarFallTile;
	public int BoostTypeNormal;
	public int BoostTypeColorPurge;
	public int ScorePerSolveLetter;
	public Dictionary<string, int> ScoreCategories = new Dictionary<string, int>();
	
	/// <summary>
	/// Leaves val at 0 and returns false when name is not a key, so a caller can tell a missing
	/// category from a stored zero.
	/// </summary>
	public bool GetIntValue( string name, out int val )
	{
		val = 0;
		if(!ScoreCategories.ContainsKey(name))
			return false;
		
		val = ScoreCategories[name];
		return true;
	}
}

[Serializable]
public class BoardTuningData
{
	public float MaxBoardSize;
	public float BoardSizeScalar;
	public float GapBetweenBoardAndBottom;
	public float GapBetweenBoardAndButton;
	public float GapBetweenQuoteAndTop;
	public float GapBetweenButtonAndQuote;
	public float QuoteLetterHeight;
	public float SolveButtonHeight;
	public float Header;
	public float Footer;
}

[Serializable]
public class LivesTuningData
{
	public int MinutesToGainLife;
	public int MinMinutesForGainLifeNotification;
	public int StartingLives;
	public int MaxLives;
}

[Serializable]
public class StoreTuningData
{
	public string MaxTimeToDropTier;
	public string MinTimeToDropTier;
	public List<int> TierThreshold = new List<int>();
}

[Serializable]
public class GameplayTuningData
{
	public float HintThreashold;
}

[Serializable]
public class PowerupTuningData
{
	public Dictionary<string, int> UnlockedAt;
	public PowerupTuningData()
	{
		UnlockedAt = new Dictionary<string, int>();
	}
}

[Serializable]
public class ManifestData : DataFile
{
	/// <summary>
	/// Keys are DataType names; values are the file names to fetch, of the form
	/// PhrasesData_1.1.5.bytes as written by SerializeAndSaveNewVersion.
	/// RedirectAndCheckCurrentness may overwrite values for the current cohort.
	/// </summary>
	public Dictionary<string, string> DataPaths;
	/// <summary>
	/// Must split into exactly "1" and "14" for ManifestMatchCloud to accept the manifest.
	/// </summary>
	public string GameVersion;

	public void Initialize()
	{
		DataPaths = new Dictionary<string, string>();
	}
}

/// <summary>
/// This class represents a data file that is synced between client and server and local disk
/// </summary>
[Serializable]
public class DataFile
{
	/// <summary>
	/// Source is assigned by each loader after deserializing (Internet, PDP or Resources), so it
	/// reflects where the in-memory copy came from.
	/// </summary>
	public int Version;
	public DataSource Source;
}

[Serializable]
public class ProfileData
{
	public int lives_refill;
	public string account_id;
	/// <summary>
	/// Not a DataFile, so the loaders here, which all require DataFile, cannot return it.
	/// </summary>
	public Dictionary<string, int> level_scores = new Dictionary<string, int>();
	public Dictionary<string, bool> packs = new Dictionary<string, bool>();
}

public class DataManager
{
	/// <summary>
	/// Created on the first read of Instance; the constructor fills mDataTypeNames but PATH stays
	/// unset until Init.
	/// </summary>
	private static DataManager _instance;

	private ManifestData mManifestData;
	private RedirectData mRedirect;
    /// <summary>
    /// True only when a redirect file was loaded and its GameVersion equals the manifest's; a
    /// terminate cohort clears it again midway through RedirectAndCheckCurrentness.
    /// </summary>
    private bool mHasRedirect = false;

	private bool mAlwaysPull = false;

	private bool mOutOfDate = false;

	private bool mInitialized = false;

	/// <summary>
	/// Set when neither a version-matching manifest nor a local one could be read; from then on
	/// GetData reads bundled resources only.
	/// </summary>
	private bool mResourcesManifest = false;

	/// <summary>
	/// Each DataType maps to its enum name plus "Data", for example Phrases to PhrasesData; local
	/// file names and resource names are both built from this.
	/// </summary>
	private Dictionary<DataType, string> mDataTypeNames = new Dictionary<DataType, string>();

	/// <summary>
	/// Keyed by GetDataKey. True means the cached file is the one the manifest, after redirects,
	/// names; a missing key counts as stale in CurrentData.
	/// </summary>
	private Dictionary<string, bool> mDataUpToDate = new Dictionary<string, bool>();

	/// <summary>
	/// Static, so it is shared by every instance, and null until Init runs.
	/// </summary>
	private static string _path;

    /// <summary>
    /// Only allows the game's own data types, and the lists and dictionaries that hold them, when reading a data file
    /// </summary>
    private sealed class DataFileBinder : System.Runtime.Serialization.SerializationBinder
    {
        /// <summary>
        /// Resolves the assembly-qualified name and returns the type only if IsDataType accepts it.
        /// Anything unresolvable or rejected throws, which DecompressObject catches and turns into
        /// a default result.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type != null && IsDataType(type))
            {
                return type;
            }
            throw new System.Runtime.Serialization.SerializationException("Unexpected type in data file: " + typeName);
        }

        /// <summary>
        /// Arrays are judged by their element type, and the allowed generic definitions by every
        /// type argument, recursively. For example, Dictionary&lt;string, List&lt;int&gt;&gt;
        /// passes because string, int, List and Dictionary all pass. A non-generic type passes when
        /// it is primitive, string, or declared in the assembly that holds DataFile.
        /// </summary>
        private static bool IsDataType(Type type)
        {
            if (type.IsArray)
            {
                return IsDataType(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                Type definition = type.GetGenericTypeDefinition();
                // A serialized Dictionary records its key comparer, so the generic equality
                // comparer types from System.Collections.Generic are also let through.
                if (definition != typeof(List<>) && definition != typeof(Dictionary<,>) && definition != typeof(KeyValuePair<,>)
                    && !(definition.Namespace == "System.Collections.Generic" && definition.Name.EndsWith("EqualityComparer`1")))
                {
                    return false;
                }
                return Array.TrueForAll(type.GetGenericArguments(), IsDataType);
            }
            return type.IsPrimitive || type == typeof(string) || type.Assembly == typeof(DataFile).Assembly;
        }
    }

    public DataManager()
    {
        // Type names are registered at construction so every loader can look them up even before
        // Init.
        SetUpDataTypes();
    }

	public string PATH
	{
		get { return _path; }
	}

	public static DataManager Instance
	{
		get 
		{
			if(_instance == null)
			{
				_instance = new DataManager();
			}

			return _instance;       
		}
	}

	public void Init()
	{
		// Yields persistentDataPath/GameData/ with a trailing separator, so callers append file
		// names directly.
		_path = Application.persistentDataPath + Path.DirectorySeparatorChar + "GameData" + Path.DirectorySeparatorChar;;
	}

	public void Parse()
	{
		// The manifest must be loaded first: the redirect step compares against its GameVersion,
		// and the currentness pass walks its DataPaths.
		GetManifestFile();
		GetRedirectFile();

		RedirectAndCheckCurrentness();
	}

	/// <summary>
	/// Only LevelsPack keys carry the tag, e.g. LevelsPack with tag "3" gives "LevelsPack.3", while
	/// Phrases gives "Phrases" whatever the tag.
	/// </summary>
	private string GetDataKey(DataType type, string tag = "x")
	{
		string key = type.ToString();

		if(type == DataType.LevelsPack)
		{
			key += "." + tag;
		}

		return key;
	}

	private void SetUpDataTypes()
	{
		// Clearing first keeps a repeated call from throwing on a duplicate Add.
		mDataTypeNames.Clear();

		DataType[] enums = Utils.GetEnumArray<DataType>();

		for(int i = 0; i < enums.Length; i++)
		{
			mDataTypeNames.Add(enums[i], enums[i].ToString() + "Data");
		}
	}

	/// <summary>
	/// Cloud step 1
	/// </summary>
	private void GetManifestFile()
	{
		string fileName = string.Empty;
		
		fileName = "ManifestData.txt";
		
		// Fallback chain: downloaded copy, then the local cache if the download or its parsing
		// fails, then the bundled resource.
		Stream responseStream = DownloadFile(fileName);
		if(responseStream == null)
		{
			Logger.Log("Warning: Unable to download lastest manifest data, using local", 2, LogTag.Data);
			mManifestData = this.GetFromLocal<ManifestData>(DataType.Manifest);
		}
		else
		{
			mManifestData = this.DeserializeData<ManifestData>(DataType.Manifest, responseStream);
			if(mManifestData == null)
			{
				Logger.Log("Warning: Unable to deserialize lastest manifest data, using local", 2, LogTag.Data);
				mManifestData = this.GetFromLocal<ManifestData>(DataType.Manifest);
			}
		}

		if(mManifestData == null)
		{
			Logger.Log("Warning: Unable to use local manifest file, using resources", 2, LogTag.Data);
			mManifestData = this.GetFromResources<ManifestData>(DataType.Manifest);
		}


		
		// Freshness flags are rebuilt against this manifest by RedirectAndCheckCurrentness.
		mDataUpToDate.Clear();
		
		// On a match, ManifestMatchCloud has already cached the manifest locally, and its Version
		// becomes the tracking tag.
		if(ManifestMatchCloud())
		{
			Globals.TrackingTag = mManifestData.Version.ToString();
		}
		else
		{
			// Otherwise the local copy is reloaded without a version check. Only when that is also
			// missing does the manager switch to resources-only mode.
			mManifestData = this.GetFromLocal<ManifestData>(DataType.Manifest);
			
			if(mManifestData == null)
			{
				// resource
				mResourcesManifest = true;
				mManifestData = this.GetFromResources<ManifestData>(DataType.Manifest);
			}
		}
	}

	/// <summary>
	/// Gets the A/B test redirect file from the server, falling back on the local copy.
	/// </summary>
	private void GetRedirectFile()
	{
        // Without a local test name, no redirect is read and mHasRedirect keeps its prior value.
        if (!SaveUtils.HasLocalTestName())
        {
            return;
        }

        mHasRedirect = false;

		// For example, the tag "B" would request RedirectData_B.txt.
		string fileName = "RedirectData_" + SaveUtils.GetABTestingTag() + ".txt";


        Stream responseStream = DownloadFile(fileName);

        if (responseStream == null)
        {
			Logger.Log("Warning: Unable to download lastest manifest data, using local", 2, LogTag.Data);
            mRedirect = this.GetFromLocal<RedirectData>(DataType.Redirect);
        }
        else
        {
            mRedirect = this.DeserializeData<RedirectData>(DataType.Redirect, responseStream);
            if (mRedirect == null)
            {
                Logger.Log("Warning: Unable to deserialize lastest redirect data, using local", 2, LogTag.Data);
                mRedirect = this.GetFromLocal<RedirectData>(DataType.Redirect);
            }
        }

        // Reads mManifestData.GameVersion, so GetManifestFile must have run first. The redirect is
        // used only when both GameVersion strings are equal.
        if (mRedirect != null && mRedirect.GameVersion == mManifestData.GameVersion)
        {
            mHasRedirect = true;

            // A copy read by GetFromLocal is tagged PDP and is not rewritten; any other accepted
            // copy is cached so a later run can fall back on it.
            if(mRedirect.Source != DataSource.PDP)
            {
                this.SaveUnversionedData<RedirectData>(DataType.Redirect, mRedirect);
            }
        }
	}

	private void RedirectAndCheckCurrentness()
	{
		// The keys are copied to an array so the loop can reassign DataPaths entries without
		// enumerating the live key collection.
		string [] keys = new string[ mManifestData.DataPaths.Keys.Count ];
		mManifestData.DataPaths.Keys.CopyTo(keys, 0);

		for(int i = 0; i < keys.Length; i++)
		{
			DataType type = Utils.ParseEnum<DataType>(keys[i], true);


			// GetDataKey is called with its default tag, so a LevelsPack key here becomes
			// "LevelsPack.x".
			if(mDataUpToDate.ContainsKey(this.GetDataKey(type)))
				continue;

			// default value
			mDataUpToDate.Add(this.GetDataKey(type), false);

            // A cohort entry of "global", or no entry for the cohort, leaves the manifest's file
            // name unchanged.
            if (mHasRedirect && mRedirect.Types.ContainsKey(keys[i]))
            {
                string cohort = SaveUtils.GetABCohortTag();
                if (mRedirect.Types[keys[i]].Cohorts.ContainsKey(cohort) &&
                    mRedirect.Types[keys[i]].Cohorts[cohort].ToLower() != "global")
                {
					if(mRedirect.Types[keys[i]].Cohorts[cohort].ToLower() == "terminate")
					{
						// Terminate clears the test name and turns redirects off for every
						// remaining key in this loop.
						SaveUtils.ClearLocalTestName();
						mHasRedirect = false;
					}
					else
					{
                    	// The redirected file name replaces the manifest entry, so GetFromServer
                    	// later downloads it.
                    	mManifestData.DataPaths[keys[i]] = mRedirect.Types[keys[i]].Cohorts[cohort];
					}
                }
            }

			// If SetLocalVersionName recorded PhrasesData_1.1.5.bytes and the manifest still names
			// that file, Phrases is fresh. A newer or redirected name leaves it stale, so GetData
			// downloads it.
			if(SaveUtils.GetLocalVersionName(type) == mManifestData.DataPaths[keys[i]])
			{
				mDataUpToDate[this.GetDataKey(type)] = true;
			}
		}
	}

	private bool ManifestMatchCloud()
	{
		if(mManifestData == null)
		{
			Logger.Log("Warning: Manifest is null in Version Match Check", 2, LogTag.Data);
			return false;
		}

		if(mManifestData.GameVersion == null)
		{
			Logger.Log("Warning: Manifest Version number uninitialized!", 3, LogTag.Data);
			return false;
		}


        // "1.14" passes; "1.13" fails the number test and "1.14.2" fails the part count.
        string[] versionParts = mManifestData.GameVersion.Split('.');
        if (versionParts.Length != 2)
        {
            Logger.Log("Warning: Manifest data GameVersion string improperly formatted!", 3, LogTag.Data);
            return false;
        }

        int global = Utils.StringToInt(versionParts[0], 0);
        int incremental = Utils.StringToInt(versionParts[1], 0);
        if (global != 1 || 
			incremental != 14)
        {
			Logger.Log("Warning: Manifest out of date from Cloud", 2, LogTag.Data);
			mOutOfDate = true;
			return false;
        }
		else
		{
			// Only a manifest that passes is cached under the unversioned local name.
			this.SaveUnversionedData<ManifestData>(DataType.Manifest, mManifestData);
		}


		return true;
	}


	private Stream DownloadFile(string fileName)
	{
		// Makes a synchronous request for Globals.URL plus the file name. Any exception is logged
		// and yields null; the caller reads and closes the returned stream.
		using (var client = new System.Net.WebClient())
		{
			try
			{
                string url = Globals.URL + fileName;
				Stream ret = client.OpenRead(url);
				return ret;
			}
			catch(Exception e)
			{
				Logger.Log("Warning: Error downlaoding [" + fileName + "] exception: " + e.Message + "\n" + e.ToString(), 3, LogTag.Data);
				return null;
			}
		}
	}

	/// <summary>
	/// Gets the data. associated from type. Will look first at local, then server, then resoruce locations
	/// </summary>
	/// <returns>The data.</returns>
	public T GetData<T>(DataType i_type, string tag = "x") where T:DataFile
	{
		T ret = null;

		// In resources-only mode the cache and server are never consulted.
		if(mResourcesManifest)
		{
			ret = this.GetFromResources<T>(i_type, tag);
		}
		else
		{
			// With no manifest, the result stays null and drops through to the resource fallback.
			if(mManifestData != null)
			{
				// Fresh types come from the cache; stale or uncached ones are downloaded and
				// cached.
				if(this.CurrentData(i_type, tag))
				{
					ret = this.GetFromLocal<T>(i_type, tag);
				}
				else
				{
					ret = this.GetFromServer<T>(i_type, tag);
				}
			}
			
			// worse case, don't crash
			if(ret == null)
			{				
				Logger.Log("Warning: Unable to get [" + i_type + "], falling back on resource file", 2, LogTag.Data);
				ret = this.GetFromResources<T>(i_type, tag);
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Gets the data from web server, then saves it
	/// </summary>
	/// <returns>The from server.</returns>
	public T GetFromServer<T>(DataType i_type, string tag = "x") where T:DataFile
	{
		T retData = null;
		// Returns null without downloading when the connectivity test fails.
		if(NetworkTest.ConnectionTest(null, null) == false)
		{
			Logger.Log("Network failed while pulling: " + i_type.ToString(), 2, LogTag.Data);
			return retData;
		}

        string fileName;
        // A LevelsPack name is built from the Levels entry; any other type must have a DataPaths
        // key, since a missing one throws and nothing here catches it.
        if (i_type == DataType.LevelsPack)
        {
            fileName = GetLevelsPackName(tag);
        }
        else
        {
            fileName = mManifestData.DataPaths[i_type.ToString()];
        }


        using(Stream responseStream = DownloadFile(fileName))
		{
			if(responseStream != null)
			{
				retData = DeserializeData<T>(i_type, responseStream);
			}
		}		
		
		// save
		if(retData != null)
		{			
			// Caches the file, marks it fresh and records its file name as the local version. The
			// next Parse's comparison in RedirectAndCheckCurrentness then finds it current.
			this.SaveUnversionedData<T>(i_type, retData, tag);
			
			if(mDataUpToDate.ContainsKey(this.GetDataKey(i_type, tag)) == false)
			{
				mDataUpToDate.Add(this.GetDataKey(i_type, tag), true);
			}
			mDataUpToDate[this.GetDataKey(i_type, tag)] = true;
            SaveUtils.SetLocalVersionName(i_type, fileName, tag);
			
			Logger.Log("Successfully pulled " + mDataTypeNames[i_type] + " from the server.", 1, LogTag.Data);

            // set source
            if (retData is DataFile)
            {
                // Source is set after the cached copy was written, so it marks only the in-memory
                // object.
                retData.Source = DataSource.Internet;
            }
		}
		
		return retData;
	}

	/// <summary>
	/// Gets the type of the from local. DOESN'T pull form server and saves. Just uses local.
	/// </summary>
	public T GetFromLocal<T>(DataType i_type, string tag = "x") where T:DataFile
	{
        T retData = null;
		try
		{
			if(mDataTypeNames.ContainsKey(i_type) == false)
			{
				Logger.Log("Warning Type: " + i_type + " is not in DataTypes", 3, LogTag.Data);
				return retData;
			}

			// The path comes from FindUnversionedFileName, the same name SaveUnversionedData
			// writes; a missing file yields null without an error.
			string filename = this.FindUnversionedFileName(i_type, tag);			

			if(File.Exists(filename))
			{
				using (FileStream fs = File.Open(filename, FileMode.Open, FileAccess.Read))
	            {
				    retData = this.DeserializeData<T>(i_type, fs);
	            }
			}
		}
		
		catch(Exception e)
		{
			Logger.Log("Warning: Error from getting local [" + i_type.ToString() + "] exception: " + e.Message, 3, LogTag.Data);
		}
	   
        // set source
        if (retData != null && retData is DataFile)
        {
            // PDP marks a copy read from the local cache, which GetRedirectFile uses to skip
            // rewriting it.
            retData.Source = DataSource.PDP;
        }
		return retData;
	}

    /// <summary>
    /// Gets the type of the from pdp. DOESN'T pull from server and saves. Just uses local.
    /// </summary>
    public T GetByNameFromPDP<T>(DataType i_type, string name) where T : DataFile
    {
        T retData = null;
        try
        {
            // The name is taken relative to PATH as given; the type only selects binary or JSON
            // parsing.
            string filename = PATH + name;

            if (File.Exists(filename))
            {
                using (FileStream fs = File.Open(filename, FileMode.Open, FileAccess.Read))
                {
                    retData = this.DeserializeData<T>(i_type, fs);
                }
            }
        }

        catch (Exception e)
        {
            Logger.Log("Warning: Error from getting local [" + i_type.ToString() + "] exception: " + e.Message, 3, LogTag.Data);
        }

        // set source
        if (retData != null && retData is DataFile)
        {
            retData.Source = DataSource.PDP;
        }
        return retData;
    }

	/// <summary>
	/// Gets from resources -- load from resources/data/DataType (json/bin)
	/// </summary>
	/// <returns>The from resources.</returns>
	public T GetFromResources<T>(DataType i_type, string tag = "x") where T:DataFile
	{
        T retData = null;
        try
		{
            // An unregistered type throws here and is caught below.
            string name = mDataTypeNames[i_type]; ;

            if (i_type == DataType.LevelsPack)
            {
                name += "." + tag;
            }

			// Unity resource paths omit the extension, e.g. Data/LevelsPackData.3 for pack "3".
			TextAsset textAsset = Resources.Load("Data/" + name) as TextAsset;
            if (textAsset == null)
			{
				Logger.Log("Warning: Error textasset [" + i_type.ToString() + "] is null", 3, LogTag.Data);
				return retData;
			}
			
			using (MemoryStream ms = new MemoryStream(textAsset.bytes))
			{
				retData = this.DeserializeData<T>(i_type, ms);
			}
			
		}
		catch(Exception e)
		{
			Logger.Log("Warning: Error from getting resrouce [" + i_type.ToString() + "] exception: " + e.Message, 3, LogTag.Data);
		}

        // set source
        if (retData != null && retData is DataFile)
        {
            retData.Source = DataSource.Resources;
        }
		return retData;
	}

	/// <summary>
	/// Deserializes the data. Handles binary and json
	/// </summary>
	/// <returns>The data.</returns>
	private T DeserializeData<T>(DataType type, Stream stream)
	{
		T ret = default(T);
		
		try
		{
			// The using block disposes the stream the caller passed in. Callers that also wrap it
			// in using dispose it a second time, which Stream permits.
			using (stream)
			{
				//if its not binary, we're just a text file json that is a serialization of the object;
				if(this.IsBinary(type))
				{
	                byte[] data = null;
	                data = ReadStreamFullyToBytes(stream);
					// Binary files are CLZF2-compressed BinaryFormatter output, the reverse of
					// CompressObject.
					ret = DecompressObject<T>(data);
				}
				else
				{
					string data = null;
					using (StreamReader reader = new StreamReader(stream))
					{
						data = reader.ReadToEnd();
					}
					// Any other type is plain JSON text of the object.
					ret = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<T>(data);
				}
			}
		}
		catch(Exception e)
		{
			Logger.Log("Warning: Error deserializing data [" + type.ToString() + "] exception: " + e.Message, 3, LogTag.Data);
		}
		
		// On any failure the result is default(T), which is null for the DataFile types.
		return ret;
	}


    public byte[] ReadStreamFullyToBytes(Stream input)
    {
        // Copies in 16384-byte chunks until Read returns 0; a 40000-byte stream takes reads of
        // 16384, 16384 and 7232 bytes.
        byte[] buff = new byte[16384];
        using (MemoryStream ms = new MemoryStream())
        {
            int read;
            while ((read = input.Read(buff, 0, buff.Length)) > 0)
            {
                ms.Write(buff, 0, read);
            }
            return ms.ToArray();
        }
    }

    /// <summary>
    /// Compress the object
    /// </summary>
    /// <returns>The object.</returns>
    public byte[] CompressObject<T>(T i_data)
    {
        byte [] data = null;
        try
        {
    		BinaryFormatter bf = new BinaryFormatter();
			using (MemoryStream ms = new MemoryStream())
			{
	    		// BinaryFormatter output is compressed with CLZF2, the same order that
	    		// DecompressObject undoes.
	    		bf.Serialize(ms, i_data);
	    		data = ms.ToArray();
			}

    		data = CLZF2.Compress(data);
        }
        catch (Exception e)
        {
			Logger.Log("Warning: Error compressing object exception: " + e.Message, 3, LogTag.Data);
        }
        
		return data;
    }

    /// <summary>
    /// decompreess object
    /// </summary>
    /// <returns>The object.</returns>
    public T DecompressObject<T>(byte[] i_bytes)
    {
		T ret = default(T);
		try
		{
			byte [] data = CLZF2.Decompress(i_bytes);
			
			BinaryFormatter bf = new BinaryFormatter();
			// The binder restricts the types the formatter may create to those IsDataType accepts.
			bf.Binder = new DataFileBinder();
			using (MemoryStream ms = new MemoryStream(data))
			{
				ret = (T)bf.Deserialize(ms);
			}
		}
		catch(Exception e)
		{
			Logger.Log("Warning: Error decompressing object exception: " + e.Message + "\n" + e.ToString(), 3, LogTag.Data);
		}

      return ret;
    }
	
	/// <summary>
	/// Saves a new version of this data object at path + datatype
	/// </summary>
	public void SerializeAndSaveNewVersion(DataType type, DataFile dataObject, string tag = "1") { SerializeAndSaveNewVersion<DataFile>(type, dataObject, tag); }

	/// <summary>
	/// With Version 4 and tag "1", Version becomes 5 and files PATH/PhrasesData_1.1.5.bytes and
	/// .txt are written. The manifest entry for Phrases becomes PhrasesData_1.1.5.bytes, and
	/// Version is set back to 4 at the end.
	/// </summary>
	public void SerializeAndSaveNewVersion<T>(DataType type, DataFile dataObject, string tag = "1") where T:class
	{
		if(mDataTypeNames.ContainsKey(type) == false)
		{
			Logger.Log("Why you wanna save a data type thats not registerd bro?", 3, LogTag.Default);
			return;
		}

		dataObject.Version++;
		tag = "." + tag + ".";

		string filename = mDataTypeNames[type] + "_1" + tag + dataObject.Version.ToString();
		string path = PATH + filename;
		
		// overrite file
		Logger.Log("Saving " + type.ToString() + " Data at " + path, 1, LogTag.Default);

        // If dataObject is not a T, obj is null and that null is what gets serialized.
        T obj = (object)dataObject as T;

		// save binary
		this.SaveBinary<T>(type, obj, path + ".bytes");
		
		// save json
        if (type != DataType.LevelsPack && type != DataType.Levels)
        {
            this.SaveJson<T>(type, obj, path + ".txt");
        }
		
		// update the manifest data
        mManifestData.DataPaths[type.ToString()] = filename + (IsBinary(type) ? ".bytes" : ".txt");
        // This is the only GameVersion that ManifestMatchCloud accepts.
        mManifestData.GameVersion = "1" + "." + "14";

		// json step for manifest
		string json = Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(mManifestData);
		StreamWriter writer = new StreamWriter(PATH + "DEV_ManifestData.txt");
		writer.Write(json);
		writer.Close();

        dataObject.Version--;
	}



	 /// <summary>
	/// Saves an unversioned file at path + datatype
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="dataObject">Data object.</param>
	public void SaveUnversionedDataForConversionEditor<T>(DataType type, T dataObject, string tag = "x")
	{
        this.SaveUnversionedData<T>(type, dataObject, tag);
	}

	public void SaveUnversionedBinaryForConversionEditor<T>(DataType type, T dataObject)
	{		
		// Always writes binary, whatever IsBinary says, and adds no LevelsPack tag or directory
		// creation.
		string path = PATH + mDataTypeNames[type];
		
		Logger.Log("Saving " + type.ToString() + " Data at: " + path, 0, LogTag.Default);

		this.SaveBinary<T>(type, dataObject, path + ".bytes");
	}
	
	private void SaveUnversionedData<T>(DataType type, T dataObject, string tag = "x")
	{
		// The path has no extension yet; SaveData appends .bytes or .txt to match IsBinary, giving
		// the name FindUnversionedFileName reads back.
		string path = PATH + mDataTypeNames[type];

        if (type == DataType.LevelsPack)
        {
            path += "." + tag;
        }

        Logger.Log("Saving " + type.ToString() + " Data at: " + path, 0, LogTag.Default);

		this.SaveData<T>(type, dataObject, path);
	}
	

	/// <summary>
	/// Saves the data. Ignores resource
	/// </summary>
	private void SaveData<T>(DataType type, T dataObject, string path)
	{
		
		if(mDataTypeNames.ContainsKey(type) == false)
		{
			return;
		}
		
		// ensure local directories exist
		if(!Directory.Exists(PATH))
		{
			Directory.CreateDirectory(PATH);
		}
		
		if(this.IsBinary(type))
		{
			path += ".bytes";
			this.SaveBinary<T>(type, dataObject, path);
		}
		else
		{
			path += ".txt";
			this.SaveJson<T>(type, dataObject, path);
		}
	}
	
	private void SaveBinary<T>(DataType i_type, T i_data, string i_path)
	{
		if(mDataTypeNames.ContainsKey(i_type) == false)
		{
			Logger.Log("Warning trying to save binary when " + i_type.ToString() + " is not in DataTypes list", 3, LogTag.Data);
			return;
		}

        try
        {
            // Compression and the write share one try, so a failure in either is logged and leaves
            // the call returning normally.
            byte[] bytes = this.CompressObject(i_data);
            File.WriteAllBytes(i_path, bytes);
		}
        catch (Exception e)
        {
            Logger.Log("Warning: Error saving [" + i_type.ToString() + "] to binary.  Exception: " + e.Message, 3, LogTag.Data);
        }
	}
	
	private void SaveJson<T>(DataType i_type, T i_data, string i_path)
	{
		if(mDataTypeNames.ContainsKey(i_type) == false)
		{
			Logger.Log("Warning trying to save json when " + i_type.ToString() + " is not in DataTypes list", 3, LogTag.Data);
			return;
		}
		
		try
		{
			// Serializes with JsonFx, the same library DeserializeData and JsonTest read with.
			string data = Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(i_data);
			File.WriteAllText(i_path, data);
		}
		catch(Exception e)
		{
			Logger.Log("Warning: Error saving [" + i_type.ToString() + "] to json.  Exception: " + e.Message, 3, LogTag.Data);
		}
	} 
	
	/// <summary>
	/// Returns true if the local file for the given data type is up to date
	/// </summary>
	/// <returns></returns>
	public bool ThreadSafeUpdateCheck(DataType i_type)
	{
		// Uses the default tag, so for LevelsPack it checks the "x" pack only.
		return CurrentData(i_type);
	}

	/// <summary>
	/// Gets the data in text format
	/// </summary>
	public TextAsset GetResourceTextAsset(DataType i_type)
	{
		// Returns the raw bundled asset; the name has no LevelsPack tag.
		return Resources.Load("Data/" + mDataTypeNames[i_type]) as TextAsset;
	}

	//Copy a DataFile, this is to ensure that nobody is holding a reference to the singleton object
	private T CopyDataFile<T>(T file)
	{
    	string json = Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(file);
        return Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<T>(json);
	}

	/// <summary>
	/// Round-trips the object through PATH/test/&lt;Name&gt;Data.txt. Returns default when the type
	/// is unregistered or the file was not written.
	/// </summary>
	public T JsonTest<T>(DataType type, T file)
	{
		if(mDataTypeNames.ContainsKey(type) == false)
		{
			return default(T);
		}

		// ensure local directories exist
		string testDir = PATH + "test/";
		if(!Directory.Exists(testDir))
		{
			Directory.CreateDirectory(testDir);
		}

		string path = testDir;
		path += mDataTypeNames[type] + ".txt";
		this.SaveJson(type, file, path);

		// now we load it
		T ret = default(T);

		if(File.Exists(path))
		{
			using (FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read))
			{
				string data = null;
				using (StreamReader reader = new StreamReader(fs))
		        {
		        	data = reader.ReadToEnd();
		        }

				ret = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<T>(data);
			}
		}

		return ret;
	}

	/// <summary>
	/// is the current data up to date and not reloaded?
	/// </summary>
	private bool CurrentData(DataType i_type, string tag = "x")
	{
		// Stale unless a manifest exists, the cached file exists and the freshness flag for the
		// key is true.
		if(mManifestData == null)
		{
			return false;
		}

        if (File.Exists(this.FindUnversionedFileName(i_type, tag)) == false)
		{
			return false;
		}
		
		
		// A LevelsPack with a tag other than "x" gets a key only after GetFromServer pulls it, so
		// until then it counts as stale.
		if(mDataUpToDate.ContainsKey(this.GetDataKey(i_type, tag)) == false)
		{
			return false;
		}
		else
		{
			return mDataUpToDate[this.GetDataKey(i_type, tag)];
		}
	}

	

	/// <summary>
	/// Finds the name of the unversioned file.
	/// </summary>
	/// <returns>The unversioned file name.</returns>
	private string FindUnversionedFileName(DataType i_type, string tag = "x")
	{
        // For example, LevelsPack with tag "3" gives PATH/LevelsPackData.3.bytes, and a JSON type
        // gives PATH/<Name>Data.txt.
        string path = PATH + mDataTypeNames[i_type];
        if (i_type == DataType.LevelsPack)
        {
            path += "." + tag;
        }
		
		if(this.IsBinary(i_type))
		{
			path += ".bytes";
		}
		else
		{
			path += ".txt";
		}
		
		return path;
	}

    string GetLevelsPackName(string tag)
    {
        // Takes the next-to-last dot part of the Levels entry as the version.
        // LevelsData_1.1.7.bytes gives "7", so pack "3" becomes LevelsPackData_1.3.7.bytes.
        string[] levelsPackParts = mManifestData.DataPaths[DataType.Levels.ToString()].Split('.');
        string versionStr = levelsPackParts[levelsPackParts.Length - 2];
        return mDataTypeNames[DataType.LevelsPack] + "_1." 
			+ tag + "." + versionStr + (IsBinary(DataType.LevelsPack) ? ".bytes" : ".txt");
    }

	public void SerializeAndSaveToResources<T>(DataType type, T dataObject)
	{
		
	}
	
	public void ManualFileSave(string text, string name, string folderName = "")
	{
		string path;
		// An empty folderName writes straight into PATH; otherwise the subfolder is created if
		// missing.
		if(folderName != string.Empty)
			path = PATH + folderName + Path.DirectorySeparatorChar;
		else
			path = PATH;
		
		if(!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
		
		StreamWriter writer = new StreamWriter(path + name);
		writer.Write(text);
		writer.Close();
	}
	
	public void ConvertJSONFileToBinary<T>(DataType type, string fileName) where T: class
	{
		// if this happens, data manager hasn't been inited
		Init();

		try
		{
			string json = null;
			
			using (StreamReader r = new StreamReader(PATH + fileName))
			{
				json = r.ReadToEnd();
				
				// A read shorter than 3 characters is retried with File.ReadAllText.
				if(json.Length < 3)
				{
					json = File.ReadAllText(PATH + fileName);
				}
			}
			
			T obj = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<T>(json);

			// cast to datafile
			DataFile file = obj as DataFile;
			file.Version++;

			// Version 2 becomes 3 and the output is <Name>Data_1.1.3_BIN.bytes; the JSON-to-binary
			// counterpart below ends in _JSON.txt instead.
			string json_file = mDataTypeNames[type] + "_1.1." + file.Version.ToString() + "_BIN.bytes";
            this.SaveBinary<DataFile>(type, file, PATH + json_file);
		}
		catch(Exception e)
		{
			Logger.Log("Warning: Unable to convert json file to binary [" + type.ToString() + "] at " + PATH + fileName + "\nException: " + e.Message, 3, LogTag.Data);
		}
	}

	public void ConvertBinaryFileToJSON<T>(DataType type, string fileName) where T: class
	{
		// if this happens, data manager hasn't been inited
		Init();
		
		try
		{
			byte[] data = File.ReadAllBytes(PATH + fileName);
			
			// Reads the file through the same CLZF2 and restricted BinaryFormatter path the
			// loaders use.
			T obj = DecompressObject<T>(data);
						
			// cast to datafile
			DataFile file = obj as DataFile;
			file.Version++;

			string bin_file = mDataTypeNames[type] + "_1.1." + file.Version.ToString() + "_JSON.txt";
			this.SaveJson(type, file, PATH + bin_file);
		}
		catch(Exception e)
		{
			Logger.Log("Warning: Unable to convert binary file to json [" + type.ToString() + "] at " + PATH + fileName + "\nException: " + e.Message, 3, LogTag.Data);
		}
	}
	
	/// <summary>
	/// Determinee what is binary and what is json
	/// </summary>
	/// <returns><c>true</c> if this instance is binary the specified i_type; otherwise, <c>false</c>.</returns>
	private bool IsBinary(DataType type)
	{
		// The nine listed types are binary; every other type, including Manifest and Redirect, is
		// JSON, which is why their files end in .txt.
		switch(type)
		{
			case DataType.Levels:
            case DataType.NewLevels:
			case DataType.LevelsPack:
			case DataType.Phrases:
			case DataType.Tutorials:
			case DataType.Content:
                case DataType.Assets:
            case DataType.Rewards:
                case DataType.Facebook:
				return true;
			default:
				return false;
		}
	}

	public void PushDevToTest()
	{
		// Downloads DEV_ManifestData.txt from the server and writes its text to PATH as
		// TEST_ManifestData.txt.
		using (Stream responseStream = DownloadFile("DEV_ManifestData.txt"))
		{
			StreamReader reader = new StreamReader(responseStream);
			string manifestData = reader.ReadToEnd();
			
			responseStream.Close();
			reader.Close();
			
			StreamWriter writer = new StreamWriter(PATH + "TEST_ManifestData.txt");
			writer.Write(manifestData);
			writer.Close();
		}
		
	}

	public void PushTestToLive()
	{
		// Downloads TEST_ManifestData.txt from the server and writes its text to PATH as
		// ManifestData.txt.
		using (Stream responseStream = DownloadFile("TEST_ManifestData.txt"))
		{
			StreamReader reader = new StreamReader(responseStream);
			string manifestData = reader.ReadToEnd();
			
			responseStream.Close();
			reader.Close();

			StreamWriter writer = new StreamWriter(PATH + "ManifestData.txt");
			writer.Write(manifestData);
			writer.Close();
		}

		
	}
}
