/*
 * Wraps SaveLoadManager so callers can read and write named fields without repeating record
 * lookups and null checks. Each accessor fetches a record by key from GetSaveLoadFile or
 * GetStaticSaveLoadFile, reads or writes one or more fields, and usually calls RequestSave after a
 * write. Many accessors are getter and setter in one: a default argument (0, null, false, a
 * default DateTime or a zero TimeSpan) means read, and any other value is stored and returned, so
 * that default value itself can never be written through them. Dates are kept as tick strings, as
 * ToBinary Int64 values or, for the last life earned, as an eight-byte file next to the save. The
 * avatar helpers combine the save with Facebook textures, downloaded PNG files and Resources
 * sprites.
 */
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;

/// <summary>
///  Save Data Utilities: A bunch of utility methods that simplify setting and retrieving save data.
///  Abstracts the saveload manager calls, to help prevent specifying the correct saveload record or field.
///  By providing several methods to access the save data, it also maximizes code reuse instead of 
///  continually recalling the saveload record, null checking it and such.
/// </summary>
public class SaveUtils
{
    /// <summary>
    /// Reads the level's "&lt;id&gt;_Results" record without creating it. When the record is
    /// absent, the returned LevelSaveData keeps whatever values a new instance has, so a
    /// never-played level needs no special case from callers.
    /// </summary>
    public static LevelSaveData GetLevelSaveData(long id)
    {
        LevelSaveData lsd = new LevelSaveData();
        SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(id + "_Results", false);
        if (record != null)
        {
            lsd.Score = record.GetSaveLoadField("Score").Integer;
            lsd.StarCount = record.GetSaveLoadField("Stars").Integer;
            lsd.AlreadyBeat = record.GetSaveLoadField("AlreadyBeat").Boolean;
        }
        return lsd;
    }

    /// <summary>
    /// Creates the record if needed, then SetFieldIfGreater keeps the best result per field. For
    /// example, a stored Score of 1200 and a new score of 900 leaves 1200, while 2 new stars over 1
    /// stored star becomes 2. AlreadyBeat and Attempts in the same record are left untouched.
    /// </summary>
    public static void SaveLevelResults(long level, int score, int stars)
    {
        var record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(level + "_Results", true);
        if (record != null)
        {
            record.SetFieldIfGreater("Score", score);
            record.SetFieldIfGreater("Stars", stars);
        }
        SaveLoadManager.Instance.RequestSave();
    }

    /// <summary>
    /// Shares the "&lt;id&gt;_Results" record with GetLevelSaveData and returns false when no
    /// record exists, without creating one.
    /// </summary>
    public static bool GetAlreadyBeat(long id)
    {
        SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(id + "_Results", false);
        if (record != null)
        {
            return record.GetSaveLoadField("AlreadyBeat").Boolean;
        }
        return false;
    }
    public static void SetAlreadyBeat(long id, bool beat)
    {
        var record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(id + "_Results", true);
        if (record != null)
        {
            record.GetSaveLoadField("AlreadyBeat").Boolean = beat;
        }
        SaveLoadManager.Instance.RequestSave();
    }

    /// <summary>
    /// Returns 0 for a level with no record, and this read does not create the record.
    /// </summary>
    public static int GetAttempts(long id)
    {
        SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(id + "_Results", false);
        if (record != null)
        {
            return record.GetSaveLoadField("Attempts").Integer;
        }
        return 0;
    }
    /// <summary>
    /// Creates the record when missing before incrementing, and requests a save on every call.
    /// </summary>
    public static void IncrementAttempts(long id)
    {
        var record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(id + "_Results", true);
        if (record != null)
        {
            record.GetSaveLoadField("Attempts").Integer++;
        }
        SaveLoadManager.Instance.RequestSave();
    }
    public static void ResetAttempts(long id)
    {
        var record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(id + "_Results", true);
        if (record != null)
        {
            record.GetSaveLoadField("Attempts").Integer = 0;
        }
        SaveLoadManager.Instance.RequestSave();
    }

    /// <summary>
    /// Writes the time's Ticks as one eight-byte Int64 into GameSave/LastLife.txt under
    /// persistentDataPath, and FileMode.Create replaces any earlier content. The DateTimeKind is
    /// not written, so GetLastTimeLifeEarned always reads the value back as Utc.
    /// </summary>
    public static void SetLastTimeLifeEarned(System.DateTime time)
    {
        string GameSaveDataPath = Application.persistentDataPath + "/GameSave/LastLife.txt";
        long longTime = time.Ticks;

        try
        {
            using (FileStream fs = new FileStream(GameSaveDataPath, FileMode.Create))
            using (BinaryWriter writer = new BinaryWriter(fs))
            {
                // Write the ticks to the file
                writer.Write(longTime);
            }
        }
        catch (Exception e)
        {
            // Any I/O exception, such as a missing GameSave folder, is logged at level 3 and
            // swallowed, so the caller gets no signal that the write failed.
            Logger.Log("Warning: Expection: " + e.Message + " -- unable to serialize UserSaveData", 3, LogTag.SaveData);
        }                
    }
    /// <summary>
    /// Returns default(DateTime) both when the file is missing (logged at level 2) and when it
    /// cannot be read (logged at level 3), so callers see the same value for both cases.
    /// </summary>
    public static System.DateTime GetLastTimeLifeEarned()
    {
        string GameSaveDataPath = Application.persistentDataPath + "/GameSave/LastLife.txt";
        if (!System.IO.File.Exists(GameSaveDataPath))
        {
            Logger.Log("No Last life earned file", 2, LogTag.SaveData);
            return new System.DateTime();
        }

        try
        {
            using (FileStream fs = new FileStream(GameSaveDataPath, FileMode.Open))
            using (BinaryReader reader = new BinaryReader(fs))
            {
                // Read the ticks back from the file
                long longTime = reader.ReadInt64();
                // The ticks are tagged Utc here, whatever kind the saved DateTime had.
                System.DateTime load = new System.DateTime(longTime, System.DateTimeKind.Utc);
                return load;
            }
        }
        catch (Exception e)
        {
            Logger.Log("Warning: Expection: " + e.Message + " -- unable to deserialize UserSaveData", 3, LogTag.SaveData);
        }

        return new System.DateTime();
    }
    /// <summary>
    /// Prefers the Facebook profile picture at normal or large size. When none is available, it
    /// falls back to the name stored in the Avatar record and resolves that name through
    /// GetPictureTexture.
    /// </summary>
    public static Texture2D GetCurrentPictureTexture(bool large = false)
    {
        Texture2D texture = null;
        if (FacebookManager.Instance.HasAvatarTexture)
        {
            Logger.Log("Facebook thinks it has the avatar.", 1, LogTag.Default);
            if (large)
            {
                texture = FacebookManager.Instance.GetProfilePictureBySize(FacebookManager.PictureSize.large);
            }
            else
            {
                texture = FacebookManager.Instance.GetProfilePictureBySize(FacebookManager.PictureSize.normal);
            }            
        }
        if (texture != null)
        {
            Logger.Log("Facebook Avatar image was null.", 1, LogTag.Default);
            return texture;
        }
        Logger.Log("Using the default facebook image.", 1, LogTag.Default);

        // Fallback value.
        string name = null;
        // Creates the Avatar record if it is missing, so the fallback name can be read and
        // repaired.
        SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Avatar", true);
        name = record.GetSaveLoadField("ImgName").String;

        // A name shorter than three characters is replaced with Default1 and saved, so later calls
        // skip this repair.
        if (name.Length < 3)
        {
            name = "Default1";
            record.GetSaveLoadField("ImgName").String = name;
            SaveLoadManager.Instance.RequestSave();
        }
        return GetPictureTexture(name, large);
    }
    /// <summary>
    /// The name "Downloaded" means the PNG at DataManager.Instance.PATH plus Downloaded_large.png
    /// or Downloaded_small.png. Any other name is a Resources sprite, so Default2 at small size
    /// loads Game/Sprites/Default2_small.
    /// </summary>
    public static Texture2D GetPictureTexture(string name, bool large = false)
    {
        // The 2x2 texture only holds the result; LoadImage resizes it to the decoded PNG.
        Texture2D texture = new Texture2D(2, 2);
        if (name == "Downloaded")
        {
            string path = DataManager.Instance.PATH + name + ((large) ? "_large" : "_small") + ".png";
            if (System.IO.File.Exists(path))
            {
                byte[] fileData = System.IO.File.ReadAllBytes(path);
                texture.LoadImage(fileData);
                return texture;
            }
        }

        // Reached with "Downloaded" only when the file was missing, because a successful read
        // returns above. The name then switches to Default1, and that choice is saved under
        // Player/AvatarPic.
        if (name == "Downloaded")
        {
            Logger.Log("Error! Could not fetch " + ((large) ? "LARGE" : "SMALL") + " downloaded image from persistent data path!", 2, LogTag.Default);
            name = "Default1";
            SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player", true).GetSaveLoadField("AvatarPic").String = name;
            SaveLoadManager.Instance.RequestSave();
        }

        string post = (large) ? "_large" : "_small";
        // Resources.Load returns null when no asset exists at that path, so this result can be
        // null.
        texture = (Texture2D)Resources.Load("Game/Sprites/" + name + post);
        return texture;
    }
    public static void SetPictureToNext(bool increment)
    {
        // Grab the current number
        // Check if the current number allows the increment/decrement by checking if the number is now
        ////// 0: Check if the player is logged in to facebook and the avatar image isnt null (if it is add to fallback)
        ////// 1 or 2: Incremement or decrement it according to the boolean
        // Wrap around if less than 1 or greater than 2
        // Save the new number into the profile, wipe the image name.

        SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Avatar", true);
        int num = record.GetSaveLoadField("Index").Integer;
        num += (increment) ? 1 : -1;
        // Wrap around
        if (num > 2)
        {
            num = 0;
        }
        if (num < 0)
        {
            num = 2;
        }

        // Index 0 is the Facebook picture and is skipped when not logged in. For example, index 2
        // with increment gives 3, which wraps to 0, and without a login it steps again to 1 and
        // stores Default1. Index 1 with decrement reaches 0, then -1, which wraps to 2 and stores
        // Default2.
        if (num == 0)
        {
            if (!FacebookManager.Instance.IsLoggedIn)
            {
                num += (increment) ? 1 : -1;
                // Wrap around
                if (num > 2)
                {
                    num = 0;
                }
                if (num < 0)
                {
                    num = 2;
                }
            }
            else
            {
                // With a Facebook login, index 0 stores the name Downloaded, which
                // GetPictureTexture maps to the downloaded PNG files.
                record.GetSaveLoadField("ImgName").String = "Downloaded";
                record.GetSaveLoadField("Index").Integer = num;
                SaveLoadManager.Instance.RequestSave();
                return;
            }
        }

        // Indices 1 and 2 map straight to the sprite names Default1 and Default2.
        record.GetSaveLoadField("ImgName").String = "Default" + num;
        record.GetSaveLoadField("Index").Integer = num;
        SaveLoadManager.Instance.RequestSave();
    }
    public static void SetPictureToFacebook()
    {
        // Sets the same Index 0 and Downloaded pair that SetPictureToNext writes for a logged-in
        // player.
        SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Avatar", true);
        record.GetSaveLoadField("Index").Integer = 0;
        record.GetSaveLoadField("ImgName").String = "Downloaded";
    }
    /// <summary>
    /// Loads &lt;ID&gt;.png from DataManager.Instance.PATH, or the small Default1 sprite when that
    /// file is absent. It then wraps the whole texture in a sprite pivoted at its centre.
    /// </summary>
    public static Sprite GetFriendPicture(string ID)
    {
        Texture2D texture = new Texture2D(2, 2);
        string path = DataManager.Instance.PATH + ID + ".png";
        if (System.IO.File.Exists(path))
        {
            byte[] fileData = System.IO.File.ReadAllBytes(path);
            texture.LoadImage(fileData);
        }
        else
        {
            texture = GetPictureTexture("Default1");
        }

        Rect r = new Rect(0, 0, texture.width, texture.height);
        return Sprite.Create(texture, r, new Vector2(0.5f, 0.5f));
    }
    /// <summary>
    /// The stored Boolean is treated as muted: true sets music volume to 0 and false sets it to 1.
    /// Reading also pushes that volume to MusicManager and to AudioManager's Music cue type, so a
    /// single call applies the saved setting.
    /// </summary>
    public static bool GetMusicMuted()
    {
        SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Music", true);
        bool value = record.GetSaveLoadField("Enabled").Boolean;
        MusicManager.Instance.SetVolume((value) ? 0.0f : 1.0f);
        AudioManager.Instance.SetVolume(AudioCue.CueType.Music, (value) ? 0.0f : 1.0f);

        return value;
    }
    /// <summary>
    /// Follows the same pattern for the Sounds record, but the volume applies only to Effect cues.
    /// </summary>
    public static bool GetSoundMuted()
    {
        SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Sounds", true);
        bool value = record.GetSaveLoadField("Enabled").Boolean;
        AudioManager.Instance.SetVolume(AudioCue.CueType.Effect, (value) ? 0.0f : 1.0f);

        return value;
    }
    /// <summary>
    /// Persists the flag first, then applies the volume at once; true mutes.
    /// </summary>
    public static void SetMusicMuted(bool state)
    {
        SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Music", true);
        record.GetSaveLoadField("Enabled").Boolean = state;
        SaveLoadManager.Instance.RequestSave();
        MusicManager.Instance.SetVolume((state) ? 0.0f : 1.0f);
        AudioManager.Instance.SetVolume(AudioCue.CueType.Music, (state) ? 0.0f : 1.0f);
    }
    public static void SetSoundMuted(bool state)
    {
        SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Sounds", true);
        record.GetSaveLoadField("Enabled").Boolean = state;
        SaveLoadManager.Instance.RequestSave();
        AudioManager.Instance.SetVolume(AudioCue.CueType.Effect, (state) ? 0.0f : 1.0f);
    }
    /// <summary>
    /// These conversion flags live in the static save file, apart from the progress data in
    /// GetSaveLoadFile. None of the methods here clear them once they are set.
    /// </summary>
    public static bool GetHasConvertedInventorySave()
    {
        var record = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Inventory", true);
        var value = record.GetSaveLoadField("ConvInv").Boolean;
        return value;
    }
    public static void SetHasConvertedInventorySave()
    {
        var record = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Inventory", true);
        record.GetSaveLoadField("ConvInv").Boolean = true;
        SaveLoadManager.Instance.RequestSave();
    }
    /// <summary>
    /// Read-and-set. The first call returns false and records the flag, and every later call
    /// returns true, so callers can tell the first failure from later ones.
    /// </summary>
    public static bool FailedSolveBefore()
    {
        var record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player", true);
        var value = record.GetSaveLoadField("FailedSolveBefore");
        if (!value.Boolean)
        {
            value.Boolean = true;
            SaveLoadManager.Instance.RequestSave();
            return false;
        }
        return true;
    }
    public static bool GetHasConvertedTutorialSave()
    {
        var record = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Tutorials", true);
        var value = record.GetSaveLoadField("ConvTuts").Boolean;
        return value;
    }
    public static void SetHasConvertedTutorialSave()
    {
        var record = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Tutorials", true);
        record.GetSaveLoadField("ConvTuts").Boolean = true;
        SaveLoadManager.Instance.RequestSave();
    }

    /* RATING STUFF */
    public static bool RatedPreviousVersion()
    {
        // RatedOldVersion is set by RatedThisVersion, either when a rating is recorded or when an
        // earlier rating is rolled over to a new Globals.RateVersion.
        return SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("SaveLoadStats", true).GetSaveLoadField("RatedOldVersion").Boolean;
    }
    /// <summary>
    /// Returns whether rating counts as handled for the current Globals.RateVersion, and records a
    /// rating when i_rated is true. A set NeverRateAgain flag short-circuits the method to true.
    /// </summary>
    public static bool RatedThisVersion(bool i_rated = false)
    {
        var legacyStats = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("SaveLoadStats", true);
        var stats = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("SaveLoadStats", true);
        
        if (stats.GetSaveLoadField("NeverRateAgain").Boolean)
        {
            return true;
        }

        if (legacyStats.GetSaveLoadField("NeverRateAgain").Boolean)
        {
            // Transfer old save stats to the new location
            stats.GetSaveLoadField("NeverRateAgain").Boolean = true;
            SaveLoadManager.Instance.RequestSave();
            return true;
        }

        bool alreadyRated =  stats.GetSaveLoadField("RatedBefore").Boolean;

        // When the stored version differs, an earlier rating moves into RatedOldVersion and
        // RatedBefore is cleared. For example, if the player rated at version 3 and the game is
        // now at 4, the call returns false unless i_rated is true. With i_rated true,
        // LastVersionRated becomes 4 and later calls return true.
        if (stats.GetSaveLoadField("LastVersionRated").Integer != Globals.RateVersion)
        {
            // Previous version handling
            if (alreadyRated)
            {
                stats.GetSaveLoadField("RatedOldVersion").Boolean = true;
            }
            stats.GetSaveLoadField("RatedBefore").Boolean = false;
            SaveLoadManager.Instance.RequestSave();
            alreadyRated = false;
        }

        if (!alreadyRated && i_rated)
        {
            //Set the correct values present in the save
            stats.GetSaveLoadField("RatedBefore").Boolean = true;
            stats.GetSaveLoadField("RatedOldVersion").Boolean = true;
            stats.GetSaveLoadField("LastVersionRated").Integer = Globals.RateVersion;
            SaveLoadManager.Instance.RequestSave();
            return true;
        }
        return alreadyRated;
    }
    public static void NeverAskForRateAgain()
    {
        // Makes every later RatedThisVersion call return true straight away.
        SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("SaveLoadStats", true).GetSaveLoadField("NeverRateAgain").Boolean = true;
        SaveLoadManager.Instance.RequestSave();
    }
    public static int LastRatePromptLevel(int lastLevel = 0)
    {
        // Passing 0 reads; any other level is stored and returned, so level 0 itself cannot be
        // recorded.
        var field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("RateApp", true).GetSaveLoadField("LastLevelRated");
        if (lastLevel == 0)
        {
            return field.Integer;
        }
        field.Integer = lastLevel;
        SaveLoadManager.Instance.RequestSave();
        return lastLevel;
    }

    /* OTHER ASKING STUFF*/
    public static bool FreshSaveData()
    {
        // Returns true only on the first call for a save. That call marks PlayedBefore, so every
        // later call returns false.
        var played_before = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("SaveLoadStats", true).GetSaveLoadField("PlayedBefore").Boolean;
        if (!played_before)
        {
            SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("SaveLoadStats", true).GetSaveLoadField("PlayedBefore").Boolean = true;
            SaveLoadManager.Instance.RequestSave();
        }
        return !played_before;
    }
    public static bool HasFirstLaunchDate()
    {
        // Passing false asks for the field without creating it. A missing field and a zero Int64
        // both count as no date.
        var field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player", true).GetSaveLoadField("FirstLaunchDate", false);

        if (field != null && field.Int64 != 0)
        {
            return true;
        }
        return false;
    }
    public static bool SeenIntroSequence()
    {
        var file = SaveLoadManager.Instance.GetStaticSaveLoadFile();
        var field = file.GetSaveLoadRecord("Device", true).GetSaveLoadField("SeenIntroSequence");
        return field.Boolean;
    }
    public static void SetSeenIntroSequence(bool seen)
    {
        var file = SaveLoadManager.Instance.GetStaticSaveLoadFile();
        var field = file.GetSaveLoadRecord("Device", true).GetSaveLoadField("SeenIntroSequence");
        field.Boolean = seen;
    }
    public static bool DownloadedAssetBundle(string name, bool downloaded = false)
    {
        // The bundle name is the field key. Passing false only reads, so this method can set the
        // flag but never clear it.
        var field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Bundles", true).GetSaveLoadField(name);
        if (!downloaded)
        {
            return field.Boolean;
        }
        field.Boolean = downloaded;
        SaveLoadManager.Instance.RequestSave();
        return downloaded;
    }
    public static bool CollectedFBReward(bool collected = false)
    {
        // Follows the same pattern: false reads and true stores, so the reward flag cannot be
        // reset here.
        var field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player", true).GetSaveLoadField("CollectedFBReward");
        if (!collected)
        {
            return field.Boolean;
        }
        field.Boolean = collected;
        SaveLoadManager.Instance.RequestSave();
        return collected;
    }
    public static System.DateTime InfiniteLifeEndTime(System.DateTime time = new System.DateTime())
    {
        // Stored in the Times record as a tick string through SaveStaticTime; calling with no
        // argument reads the value.
        return SaveStaticTime("InfiniteLifeEndTime", time);
    }
    public static bool InfiniteLivesActive()
    {
        // Returns true only while the stored end time is later than UtcNow. The value read back is
        // tagged Utc, so both sides are UTC.
        return InfiniteLifeEndTime() > System.DateTime.UtcNow;
    }
    public static System.DateTime LastRatePromptTime(System.DateTime time = new System.DateTime())
    {
        return SaveTime("LastRatePromptTime", time);
    }
    public static System.DateTime EnteredPurchaseTierTime(System.DateTime time = new System.DateTime())
    {
        return SaveTime("EnteredPTT", time);
    }

    /* INTERNAL SAVE STUF*/
    /* TIMES */
    // Saves the (Game Save) time information.
    private static System.DateTime SaveTime(string saveName, System.DateTime time = new System.DateTime())
    {
        // A default DateTime is the read sentinel, so DateTime.MinValue cannot be stored. A write
        // keeps Ticks as a decimal string. A read parses it with Utils.StringToLong and tags the
        // result Utc, whatever Kind the stored time had.
        var field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Times", true).GetSaveLoadField(saveName);
        if (time == new System.DateTime())
        {
            Logger.Log("Getting DateTime for " + saveName + ", string is: " + field.String, 1, LogTag.SaveData);
            return new System.DateTime(Utils.StringToLong(field.String), DateTimeKind.Utc);
        }

        field.String = time.Ticks.ToString();
        SaveLoadManager.Instance.RequestSave();
        return time;
    }
    private static System.DateTime SaveStaticTime(string saveName, System.DateTime time = new System.DateTime())
    {
        // Uses the same Times record, sentinel and tick-string encoding as SaveTime.
        var field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Times", true).GetSaveLoadField(saveName);
        if (time == new System.DateTime())
        {
            Logger.Log("Getting DateTime for " + saveName + ", string is: " + field.String, 1, LogTag.SaveData);
            return new System.DateTime(Utils.StringToLong(field.String), DateTimeKind.Utc);
        }

        field.String = time.Ticks.ToString();
        SaveLoadManager.Instance.RequestSave();
        return time;
    }
    public static System.DateTime DebugTime(System.DateTime dateTime = new System.DateTime())
    {
        return SaveTime("Debug", dateTime);
    }
    public static System.DateTime GetFirstLaunchDate()
    {
        // FirstLaunchDate is stored with ToBinary, which keeps the DateTimeKind, unlike the tick
        // strings in the Times record.
        var field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player", true).GetSaveLoadField("FirstLaunchDate");
        return System.DateTime.FromBinary(field.Int64);
    }
    public static System.DateTime SetFirstLaunchDate(System.DateTime datetime)
    {
        var field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player", true).GetSaveLoadField("FirstLaunchDate");
        field.Int64 = datetime.ToBinary();
        SaveLoadManager.Instance.RequestSave();
        // Returns the value decoded back from the field, so the caller gets exactly what was
        // stored.
        return System.DateTime.FromBinary(field.Int64);
    }
    public static System.TimeSpan PurchasePositionOffset(TimeSpan span = new System.TimeSpan())
    {
        return SaveTimeSpan("PurchaseOffset");
    }
    private static System.TimeSpan SaveTimeSpan(string saveName, TimeSpan span = new System.TimeSpan())
    {
        // A zero TimeSpan means read. Any other span is stored as a tick string in the TimeSpans
        // record; for example, 90 minutes is 54000000000 ticks.
        var field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("TimeSpans", true).GetSaveLoadField(saveName);
        if (span == new System.TimeSpan())
        {
            return new TimeSpan(Utils.StringToLong(field.String));
        }

        field.String = span.Ticks.ToString();
        SaveLoadManager.Instance.RequestSave();
        return span;
    }

    /* COUNTS */
    public static int LifeTimePurchaseCount(int addCount = 0)
    {
        // Passing 0 reads; any other value is added, so a stored 3 with addCount 2 returns 5, and
        // negative values subtract.
        var field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Purchases", true).GetSaveLoadField("LifeTimePurchaseCount");
        if (addCount == 0)
        {
            return field.Integer;
        }
        field.Integer += addCount;
        SaveLoadManager.Instance.RequestSave();
        return field.Integer;
    }
    public static int SavedPurchaseTier(int tier = 0)
    {
        // Tier 0 means read, so tier 0 cannot be stored through this method.
        var field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Purchases", true).GetSaveLoadField("CurrentPurchaseTier");
        if (tier == 0)
        {
            return field.Integer;
        }
        field.Integer = tier;
        SaveLoadManager.Instance.RequestSave();
        return tier;
    }
    public static string LastEventPurchased(string name = null)
    {
        // Passing null reads; any non-null string, including an empty one, is stored.
        var field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Purchases", true).GetSaveLoadField("LastEventPurchased");
        if (name == null)
        {
            return field.String;
        }
        field.String = name;
        SaveLoadManager.Instance.RequestSave();
        return name;
    }
    public static long LastCompletedLevelID(long id = 0)
    {
        // The long ID is kept as a decimal string and parsed back with Utils.StringToLong. Passing
        // 0 reads, so ID 0 cannot be stored.
        var field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Progress", true).GetSaveLoadField("LastCompletedLevelID");
        if (id == 0)
        {
            return Utils.StringToLong(field.String);
        }
        field.String = id.ToString();
        SaveLoadManager.Instance.RequestSave();
        return id;
    }

    public static int GetRewardTrack()
    {
        // The field stores the track plus 1, so that 0 means unassigned. With RewardTrackCount 3,
        // Random.Range(0, 3) returns 0, 1 or 2 (the integer upper bound is exclusive), stored as 1
        // to 3. The method returns the zero-based track, assigns it once per save and reports it
        // to telemetry.
        var field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player", true).GetSaveLoadField("RewardTrack");
        if (field.Integer == 0)
        {
            // No Track assigned, assign one.
            int reward = UnityEngine.Random.Range(0, Game.Instance.RewardTrackCount);
            field.Integer = reward + 1;
            SaveLoadManager.Instance.RequestSave();
            TelemetryManager.ProcessRewardTrackAssigned(field.Integer - 1);
        }
        return field.Integer - 1;
    }

    public static string LocalBundleVersion(string bundle, string version = null)
    {
        // A null version only reads. Otherwise the version is stored first and the stored value is
        // returned.
        var field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("BundleVersions", true).GetSaveLoadField(bundle);
        if (version != null)
        {
            field.String = version;
            SaveLoadManager.Instance.RequestSave();
        }
        return field.String;
    }

    public static int LifeTimeSpent( int moneySpent = 0, bool setTotal = false)
    {
        // With setTotal false, 0 reads and any other amount adds, so 500 stored plus 200 returns
        // 700. With setTotal true, the amount replaces the total, including 0.
        var field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Purchases", true).GetSaveLoadField("LifeTimeSpent");
        if (!setTotal)
        {
            if (moneySpent == 0)
            {
                return field.Integer;
            }
            field.Integer += moneySpent;
            SaveLoadManager.Instance.RequestSave();
            return field.Integer;
        }
        else
        {
            field.Integer = moneySpent;
            SaveLoadManager.Instance.RequestSave();
            return field.Integer;
        }
    }

    // Retention Stuff

    // Get, the time is supplied when it needs to be saved.
    /* RETENTION */
    public static System.DateTime LastLoginDay(System.DateTime time = new System.DateTime())
    {
        // Reads with no argument and writes when given the login time; it shares the Times record
        // with the other time accessors.
        return SaveTime("LastLoginDay", time);
    }

    public static void SetMidnight()
    {
        // Acts only once server time is known, and shifts the device's local midnight by the gap
        // between the server and device clocks. For example, with the device at 22:00 and the
        // server reporting 01:00 the next day, the gap is 3 hours, so 03:00 on the device's date
        // is stored under OrgRetLogin.
        if (Globals.HasServerTime)
        {
            // Get the offset between the device and the server
            System.DateTime deviceMidnight = System.DateTime.Today;
            TimeSpan diff = Globals.ServerLoginTime - System.DateTime.Now;
            System.DateTime serverMidnight = deviceMidnight.Add(diff);
            SaveStaticTime("OrgRetLogin", serverMidnight);
        }
    }
    public static System.DateTime GetDeviceMidnight()
    {
        return SaveStaticTime("OrgRetLogin", new DateTime());
    }
    public static void AddDaysToDeviceMidnight(int days)
    {
        // Add a related amount of days to the stored midnight
        System.DateTime orgLogin = GetDeviceMidnight();
        // Negative days move the stored midnight back. For example, 03:00 on one day plus 1
        // becomes 03:00 on the next day, written back to the same field.
        System.DateTime newOrgLogin = orgLogin.AddDays(days);
        SaveStaticTime("OrgRetLogin", newOrgLogin);
    }

    public static void ResetDaySteak()
    {
        var field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("DayStreak");
        field.Integer = 0;
        SaveLoadManager.Instance.RequestSave();
    }

    public static void IncrementDayStreak()
    {
        var field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("DayStreak");
        field.Integer++;
        SaveLoadManager.Instance.RequestSave();
    }

    public static int GetDayStreak()
    {
        return SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("DayStreak").Integer;
    }

    public static bool MultipleRetentionPerDay()
    {
        return SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("MultPerDay").Boolean;
    }

    public static void SetMultipleRetentionPerDay(bool b)
    {
        SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("MultPerDay").Boolean = b;
        SaveLoadManager.Instance.RequestSave();
    }

    public static bool IsRetentionStreakBroken()
    {
        // Requests a save on every call, even when the flag was already false.
        var field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("StreakBroken");
        bool broken = field.Boolean;
        // Everytime it is accessed, it assumes that it is being accessed from show and so once it
        ////// has been handled, it should be system to false.
        field.Boolean = false;
        SaveLoadManager.Instance.RequestSave();
        return broken;
    }

    public static void BreakRetentionStreak()
    {
        SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("StreakBroken").Boolean = true;
        SaveLoadManager.Instance.RequestSave();
    }

    public static bool RetentionSeenBefore()
    {
        // SeenRet and SeenBreak live in the static save file, while DayStreak, MultPerDay and
        // StreakBroken sit in the Retention record of GetSaveLoadFile.
        return SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("SeenRet").Boolean;
    }

    public static void SetRetentionSeen(bool seen)
    {
        SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("SeenRet").Boolean = seen;
        SaveLoadManager.Instance.RequestSave();
    }

    public static bool SeenRetBreakBefore()
    {
        return SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("SeenBreak").Boolean;
    }

    public static void SetRetBreakSeen(bool broken)
    {
        SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("SeenBreak").Boolean = broken;
        SaveLoadManager.Instance.RequestSave();
    }

    /* Local A/B Testing */
    public static string GetFullLocalTestName()
    {
        // GetSaveLoadField with false does not create LocalName, so an unset test name reads as
        // string.Empty.
        var field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("ABTesting", true).GetSaveLoadField("LocalName", false);
        if (field != null)
        {
            return field.String;
        }
        return string.Empty;
    }

    public static bool HasLocalTestName()
    {
        // Tests only whether the field exists, so a LocalName set to an empty string still counts
        // as present.
        var field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("ABTesting", true).GetSaveLoadField("LocalName", false);
        if (field != null)
        {
            return true;
        }
        return false;
    }

    public static void SetLocalTestName(string name)
    {
        SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("ABTesting", true).GetSaveLoadField("LocalName").String = name;
        SaveLoadManager.Instance.RequestSave();
    }

    public static void ClearLocalTestName()
    {
        // Removing the field, rather than blanking it, is what makes HasLocalTestName return false
        // again.
        SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("ABTesting", true).RemoveSaveLoadField("LocalName");
        SaveLoadManager.Instance.RequestSave();
    }

    public static string GetABTestingTag()
    {
        // The full name is split on '-', so "Blue-B" gives the tag "Blue" and the cohort "B".
        // Split always yields at least one element, so an unset name returns an empty tag.
        string[] split = GetFullLocalTestName().Split(new Char[] { '-' });
        if (split.Length >= 1)
        {
            return split[0];
        }
        else
        {
            return string.Empty;
        }
    }

    public static string GetABCohortTag()
    {
        // A name without '-' has no second part, so the cohort is empty.
        string[] split = GetFullLocalTestName().Split(new Char[] { '-' });
        if (split.Length >= 2)
        {
            return split[1];
        }
        else
        {
            return string.Empty;
        }
    }

    /* Local Data Version Checking */
    public static string GetLocalVersionName(DataType type, string tag = "x")
    {
        // The key is the DataType name. LevelsPack keys add the tag, so tag "x" gives
        // "LevelsPack.x" and each pack keeps its own version.
        string element = type.ToString();
        // If there are multiple versions for the same type
        if (type == DataType.LevelsPack)
        {
            element = element + "." + tag;
        }

        Logger.Log("Getting Local Version name for " + element, 1, LogTag.Data);
        string v = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("DataVersions", true).GetSaveLoadField(element).String;
        return v;
    }

    public static void SetLocalVersionName(DataType type, string name, string tag = "x")
    {
        // Builds the key exactly as GetLocalVersionName does, so both methods address the same
        // field.
        string element = type.ToString();
        // If there are multiple versions for the same type
        if (type == DataType.LevelsPack)
        {
            element = element + "." + tag;
        }
        SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("DataVersions", true).GetSaveLoadField(element).String = name;
        SaveLoadManager.Instance.RequestSave();
    }

    public static int GetTotalShareCount()
    {
        return SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Social", true).GetSaveLoadField("TotalShareCount").Integer;
    }

    public static void IncTotalShareCount()
    {
        SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Social", true).GetSaveLoadField("TotalShareCount").Integer++;
        SaveLoadManager.Instance.RequestSave();
    }

    /* SLICE MODE */
    public static SliceSaveData GetSliceSaveData(int pie, int slice)
    {
		SliceSaveData ssd = new SliceSaveData();
        ssd.Quotes = new List<long>();

        // Pie numbers below 10 are zero-padded, so pie 7, slice 3 uses the record "Slice_07_3".
        // The slice number is not padded. SaveSliceTheme, SaveSliceQuotes and SaveSliceComplete
        // build the same key.
        string p = (pie < 10) ? "0" + pie.ToString() : pie.ToString();

        // The record is not created on read. A missing record returns an empty quote list with the
        // theme and Complete left at their defaults.
        SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Slice_" + p + "_" + slice, false);
        if (record != null)
        {
            ssd.Theme = (LifeFocusType)record.GetSaveLoadField("Theme").Integer;
            ssd.Complete = record.GetSaveLoadField("Complete").Boolean;
            // The quote count comes from the current Progress slice size, not from the save, so
            // Quote_0 up to Quote_(size-1) are read.
            int size = Game.Instance.Progress.GetSliceSize(pie, slice);
            for (int i = 0; i < size; i++)
            {
                long l = Utils.StringToLong( record.GetSaveLoadField("Quote_" + i).String);
                ssd.Quotes.Add(l);
            }
        }

        return ssd;
    }

    public static List<bool> GetPieSaveData()
    {
        // Holds one Boolean per pack, keyed Pie_0 upward, matching the index that SavePieComplete
        // writes.
        SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Pie_Results", true);
        List<bool> list = new List<bool>();
        for (int i = 0; i < Game.Instance.Packs.Count; i++)
        {
            bool completed = record.GetSaveLoadField("Pie_" + i).Boolean;
            list.Add(completed);
        }
        return list;
    }

    public static void SaveSliceTheme(int pie, int slice, LifeFocusType theme)
    {
        string p = (pie < 10) ? "0" + pie.ToString() : pie.ToString();

        SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Slice_" + p + "_" + slice, true);
        if (record != null)
        {
            record.SetField("Theme", (int)theme);
        }
        SaveLoadManager.Instance.RequestSave();
    }

    public static void SaveSliceQuotes(int pie, int slice, List<long> quotes)
    {
        string p = (pie < 10) ? "0" + pie.ToString() : pie.ToString();

        SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Slice_" + p + "_" + slice, true);
        if (record != null)
        {
            for (int i = 0; i < quotes.Count; i++)
            {
                // Each quote ID is written as a decimal string in field Quote_<i>, the form
                // GetSliceSaveData parses.
                record.SetField("Quote_" + i, quotes[i].ToString());
            }
        }
        SaveLoadManager.Instance.RequestSave();
    }

    public static void SaveQuoteFavorite(long quote, bool fav)
    {
        string q = quote.ToString();

        // Each quote has its own record Quote_<id>, separate from the Quote_ fields inside the
        // slice records.
        SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Quote_" + q, true);
        var field = record.GetSaveLoadField("Favorite");
        field.Boolean = fav;
        SaveLoadManager.Instance.RequestSave();
    }

    public static bool GetQuoteFavorite(long quote)
    {
        string q = quote.ToString();

        SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Quote_" + q, true);
        if (record != null)
        {
            // The record is created if missing but the field is not, so unmarked quotes read false
            // without adding a field.
            var field = record.GetSaveLoadField("Favorite", false);
            if (field == null)
            {
                return false;
            }
            return field.Boolean;
        }
        return false;
    }

    public static void SaveSliceComplete(int pie, int slice)
    {
        string p = (pie < 10) ? "0" + pie.ToString() : pie.ToString();

        SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Slice_" + p + "_" + slice, true);
        if (record != null)
        {
            record.SetField("Complete", true);
        }

        SaveLoadManager.Instance.RequestSave();
    }

    public static void SavePieComplete(int pie)
    {
        SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Pie_Results", true);
        record.SetField("Pie_" + pie, true);
        SaveLoadManager.Instance.RequestSave();
    }

    public static void SaveQuoteReserves(long level, List<LetterType> letters)
    {
        // Only one set of reserves is kept. Saving for another level overwrites Level, Count and
        // the Reserve_ fields from index 0 upward, and each letter is stored by its enum name.
        SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Quote_Reserves", true);
        record.SetField("Level", level.ToString());
        record.SetField("Count", letters.Count);
        for (int i = 0; i < letters.Count; i ++)
        {
            record.SetField("Reserve_" + i, letters[i].ToString());
        }
        SaveLoadManager.Instance.RequestSave();
    }

    public static List<LetterType> GetQuoteReserves(long level)
    {
        SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Quote_Reserves", false);
        List<LetterType> letters = new List<LetterType>();
        if (record != null)
        {   // Check if the saved reserves belong to the desired quote.
            string lev = record.GetSaveLoadField("Level").String;
            // Reserves saved for a different level are ignored. For example, reserves saved for
            // level 42 come back only when level 42 is asked for, and any other level gets an
            // empty list.
            if (lev != level.ToString())
            {
                return letters;
            }

            // Count decides how many Reserve_ fields are read, so entries beyond it from an
            // earlier, longer save are not used.
            int length = record.GetSaveLoadField("Count").Integer;
            for (int i = 0; i < length; i ++)
            {
                string s = record.GetSaveLoadField("Reserve_" + i).String;
                LetterType fromString = Utils.ParseEnum<LetterType>(s, true);
                letters.Add(fromString);
            }
        }
        return letters;
    }
}
