/*
 * Stores game state as binary files made of records, which are made of fields, each found by a
 * SaveId built from its name. A field keeps raw bytes that its typed properties read and write,
 * and each change marks it dirty; a record is dirty if it or any field is, and a file if it or any
 * record is. The manager needs Initialize, then Parse to load the main and static files.
 * RequestSave only sets a flag; the next Update with no write running calls the save handlers and
 * writes each dirty file on a background job.
 */
using System.IO;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class SaveLoadManager
{
    ///////////////////////
    // Constants
    ///////////////////////
    private const float k_TimeBetweenAutoSaves = 30.0f;
    private const bool k_EnableAutoSaves = false;
    private const string k_SaveFolder = "GameSave";
    private const string k_SaveFileName = "Save01";
    private const string k_StaticSaveFileName = "StaticSaveData";
    private const string k_SaveFileExtension = ".rbd";

    ///////////////////////
    // Member Classes
    ///////////////////////
    #region Member Classes
    public class SaveId
    {
        /// <summary>
        /// Both the hash and the name must match for two ids to be equal, and the hash doubles as
        /// GetHashCode.
        /// </summary>
        private int mIdHash;
        private string mIdString;

        public string IDString
        { 
            get
            { return mIdString; }
        }

        public SaveId(int hashedId, string stringId)
        {
            mIdHash = hashedId;
            mIdString = stringId;
        }

        public SaveId(string stringId)
        {
            // Starts at 17 and multiplies by 31 for each char, wrapping on overflow; for "ab" it
            // gives (17*31+97)*31+98 = 19442.
            mIdHash = System.Linq.Enumerable.Aggregate(stringId, 17, (h, c) => h * 31 + c);	// string.GetHashCode changes from run to run on .NET
            mIdString = stringId;
        }

        public SaveId(BinaryReader reader)
        {
            Load(reader);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            SaveId saveId = obj as SaveId;
            if ((System.Object)saveId == null)
                return false;

            return (mIdHash == saveId.mIdHash && mIdString == saveId.mIdString);
        }

        public override int GetHashCode()
        {
            return mIdHash;
        }
        
        public void Save(BinaryWriter writer)
        {
            writer.Write(mIdHash);
            // The UTF-8 byte count is written, not the character count, so a name holding a
            // multibyte character such as é reads back with the right length.
            writer.Write(Encoding.UTF8.GetByteCount(mIdString));
            writer.Write(Encoding.UTF8.GetBytes(mIdString));
        }
        
        public void Load(BinaryReader reader)
        {
            mIdHash = StringUtils.ReadIntFromBinary(reader);
            int stringLength = StringUtils.ReadIntFromBinary(reader);
            byte[] bytes = new byte[stringLength];
            reader.Read(bytes, 0, stringLength);
            mIdString = Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Both operands are dereferenced, so neither may be null.
        /// </summary>
        public static bool operator ==(SaveId id1, SaveId id2)
        {
            return (id1.mIdHash == id2.mIdHash && id1.mIdString == id2.mIdString);
        }

        public static bool operator !=(SaveId id1, SaveId id2)
        {
            return (id1.mIdHash != id2.mIdHash || id1.mIdString != id2.mIdString);
        }
    }

    public class SaveLoadField
    {
        private bool mDirty = false;
        private SaveId mId;
        private byte[] mData = null;  // Keep this as bytes, so we can easily support streaming in and out data, as well as saving as strings

        // Stream Write
        MemoryStream mMemoryStream;
        BinaryWriter mWriter;
        
        public SaveId Id
        { 
            get
            { return mId; }
        }

        public bool IsDirty
        { 
            get
            { return mDirty; }
        }

        /// <summary>
        /// A new field starts dirty with no data, so creating it is enough to mark its record and
        /// file as changed.
        /// </summary>
        public SaveLoadField(SaveId id)
        {
            mId = id;
            mDirty = true;
        }

        /// <summary>
        /// Reads the layout Save writes: the id, a byte count, then the bytes; a loaded field
        /// starts clean.
        /// </summary>
        public SaveLoadField(BinaryReader reader)
        {
            mId = new SaveId(reader);
            int dataLen = StringUtils.ReadIntFromBinary(reader);
            mData = new byte[dataLen];
            reader.Read(mData, 0, dataLen);
            mDirty = false;
        }

        /// <summary>
        /// Stored big-endian in four bytes: 258 is 00 00 01 02 and -1 is FF FF FF FF, which reads
        /// back as -1 because the top byte shifted by 24 fills the sign bit.
        /// </summary>
        public int Integer
        {
            get
            {
                EnsureValidData(4);
                return mData[0] << 24 | mData[1] << 16 | mData[2] << 8 | mData[3];
            }

            set
            {
                EnsureValidData(4);
                // Only a real change marks the field dirty, so writing the same value again causes
                // no disk write.
                if ((mData[0] << 24 | mData[1] << 16 | mData[2] << 8 | mData[3]) != value)
                {
                    mData[0] = (byte)((0xFF000000 & (uint)value) >> 24);
                    mData[1] = (byte)((0x00FF0000 & (uint)value) >> 16);
                    mData[2] = (byte)((0x0000FF00 & (uint)value) >> 8);
                    mData[3] = (byte)(0x000000FF & (uint)value);
                    mDirty = true;
                }
            }
        }

        /// <summary>
        /// Unlike Integer, Int64 and Float go through BitConverter, so their bytes follow the
        /// machine's byte order.
        /// </summary>
        public long Int64
        {
            get
            {
                EnsureValidData(8);
                return System.BitConverter.ToInt64(mData, 0);
            }

            set
            {
                EnsureValidData(8);
                if (System.BitConverter.ToInt64(mData, 0) != value)
                {
                    mData = System.BitConverter.GetBytes(value);
                    mDirty = true;
                }
            }
        }

        public float Float
        {
            get
            {
                EnsureValidData(4);
                return System.BitConverter.ToSingle(mData, 0);
            }

            set
            {
                EnsureValidData(4);
                if (System.BitConverter.ToSingle(mData, 0) != value)
                {
                    mData = System.BitConverter.GetBytes(value);
                    mDirty = true;
                }
            }
        }

        public bool Boolean
        {
            get
            {
                EnsureValidData(1);
                // Only the byte 0x01 reads as true; any other value reads as false.
                return mData[0] == 0x01;
            }

            set
            {
                EnsureValidData(1);
                if (value != (mData[0] == 0x01))
                {
                    if (value)
                    {
                        mData[0] = 0x01;
                    }
                    else
                    {
                        mData[0] = 0x00;
                    }
                    mDirty = true;
                }
            }
        }

        public string String
        {
            get
            {
                // A field with no data gets one zero byte, so it reads as a one-character string
                // holding U+0000, not as an empty string.
                if (mData == null)
                {
                    EnsureValidData(1);
                }
                return Encoding.UTF8.GetString(mData);
            }

            set
            {
                if (mData == null || Encoding.UTF8.GetString(mData) != value)
                {
                    mData = Encoding.UTF8.GetBytes(value);
                    mDirty = true;
                }
            }
        }

        /// <summary>
        /// Lets a caller write any binary content; the bytes only reach the field when
        /// EndStreamWrite is called with this same writer.
        /// </summary>
        public BinaryWriter BeginStreamWrite()
        {
            mMemoryStream = new MemoryStream();
            mWriter = new BinaryWriter(mMemoryStream);

            return mWriter;
        }

        public void EndStreamWrite(BinaryWriter writer)
        {
            // A writer other than the current one is ignored, so calling BeginStreamWrite again
            // abandons the earlier writer.
            if (writer == mWriter)
            {
                mWriter.Flush();
                mWriter.Close();
                // MemoryStream.ToArray still works after the writer has closed the stream, so the
                // bytes are taken here.
                mData = mMemoryStream.ToArray();
                mWriter = null;
                mMemoryStream = null;
                mDirty = true;
            }
        }

        /// <summary>
        /// Returns null when the field has no data, so callers must check before reading.
        /// </summary>
        public BinaryReader BeginStreamRead()
        {
            if (mData != null)
            {
                return new BinaryReader(new MemoryStream(mData));
            }

            return null;
        }
        
        public void Save(BinaryWriter writer)
        {
            mId.Save(writer);
            // A field without data is written with length 0, so after reloading it holds an empty
            // array instead of null.
            if (mData != null)
            {
                writer.Write(mData.Length);
                writer.Write(mData);
            }
            else
            {
                writer.Write(0);
            }
            mDirty = false;
        }

        /// <summary>
        /// An array of another length is replaced by a zeroed one, so reading Integer from a
        /// one-byte Boolean field returns 0 and drops the stored bytes without marking the field
        /// dirty.
        /// </summary>
        private void EnsureValidData(int numBytes)
        {
            if (mData == null || mData.Length != numBytes)
            {
                mData = new byte[numBytes];
            }
        }
    }

    public class SaveLoadRecord
    {
        private SaveId mId;
        private List<SaveLoadField> mFields;
        private bool mDirty;

        public SaveId Id
        { 
            get
            { return mId; }
        }

        /// <summary>
        /// mDirty covers removals, which no remaining field can report.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                if (mDirty)
                    return true;

                // Record is dirty if any fields are dirty
                for (int i = 0, iMax = mFields.Count; i < iMax; ++i)
                {
                    if (mFields[i].IsDirty)
                        return true;
                }

                return false;
            }
        }

        public SaveLoadRecord(SaveId id)
        {
            mId = id;
            mFields = new List<SaveLoadField>();
        }

        public SaveLoadRecord(BinaryReader reader)
        {
            mId = new SaveId(reader);
            mFields = new List<SaveLoadField>();

            int numFields = StringUtils.ReadIntFromBinary(reader);
            for (int i = 0; i < numFields; ++i)
            {
                SaveLoadField field = new SaveLoadField(reader);
                mFields.Add(field);
            }
        }
        
        /// <summary>
        /// Linear search comparing hash and name; a missing name gets a new dirty field when
        /// createIfNotPresent is true, otherwise null.
        /// </summary>
        public SaveLoadField GetSaveLoadField(string name, bool createIfNotPresent = true)
        {
            if (mFields == null)
            {
                mFields = new List<SaveLoadField>();
            }

            SaveId fieldId = new SaveId(name);
            for (int i = 0, iMax = mFields.Count; i < iMax; ++i)
            {
                if (mFields[i].Id == fieldId)
                {
                    return mFields[i];
                }
            }
            
            if (createIfNotPresent)
            {
                // Create a new field
                SaveLoadField field = new SaveLoadField(fieldId);
                mFields.Add(field);
                return field;
            }
            
            return null;
        }

        public void RemoveSaveLoadField(string name)
        {
            if (mFields != null)
            {
                SaveId fieldId = new SaveId(name);
                for (int i = 0, iMax = mFields.Count; i < iMax; ++i)
                {
                    if (mFields[i].Id == fieldId)
                    {
                        mFields.Remove(mFields[i]);
                        mDirty = true;
                        break;
                    }
                }
            }
        }

        public bool ContainsField(string name)
        {
            for (int i = 0; i < mFields.Count; i++)
            {
                // Compares names only, without building a SaveId.
                if (mFields[i].Id.IDString == name)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A missing field is created and reads as 0, so a value of -5 leaves it at 0 but still
        /// adds a new dirty field.
        /// </summary>
        public void SetFieldIfGreater(string name, int value)
        {
            SaveLoadField field = GetSaveLoadField(name, true);
            if (field.Integer < value)
                field.Integer = value;
        }
        
        public void SetFieldIfGreater(string name, float value)
        {
            SaveLoadField field = GetSaveLoadField(name, true);
            if (field.Float < value)
                field.Float = value;
        }

        public void SetField(string name, float value)
        {
            SaveLoadField field = GetSaveLoadField(name, true);
            field.Float = value;
        }

        public void SetField(string name, int value)
        {
            SaveLoadField field = GetSaveLoadField(name, true);
            field.Integer = value;
        }

        public void SetField(string name, string value)
        {
            SaveLoadField field = GetSaveLoadField(name, true);
            field.String = value;
        }

        public void SetField(string name, bool value)
        {
            SaveLoadField field = GetSaveLoadField(name, true);
            field.Boolean = value;
        }

        /// <summary>
        /// Layout is the record id, the field count, then each field in list order; each field's
        /// Save clears its own dirty flag.
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            mId.Save(writer);

            int numFields = mFields.Count;
            writer.Write(numFields);

            for (int i = 0; i < numFields; ++i)
            {
                mFields[i].Save(writer);
            }

            mDirty = false;
        }
    }
    #endregion

    /// <summary>
    /// Layout is a record count followed by each record as SaveLoadRecord.Save writes it.
    /// </summary>
    public class SaveLoadFile
    {
        private List<SaveLoadRecord> mRecords;
        private bool mDirty;

        public bool IsDirty
        {
            get
            {
                if (mDirty)
                    return true;

                // File is dirty if any records are dirty
                for (int i = 0, iMax = mRecords.Count; i < iMax; ++i)
                {
                    if (mRecords[i].IsDirty)
                        return true;
                }

                return false;
            }
        }

        public SaveLoadFile()
        {
            mRecords = new List<SaveLoadRecord>();
        }

        /// <summary>
        /// A read failure throws out of this constructor to the Parse methods, which then use an
        /// empty file.
        /// </summary>
        public SaveLoadFile(BinaryReader reader)
        {
            mRecords = new List<SaveLoadRecord>();

            int numRecords = StringUtils.ReadIntFromBinary(reader);
            for (int i = 0; i < numRecords; ++i)
            {
                SaveLoadRecord record = new SaveLoadRecord(reader);
                mRecords.Add(record);
            }

            mDirty = false;
        }

        public SaveLoadRecord GetSaveLoadRecord(string name, bool createIfNotPresent = true)
        {
            if (mRecords == null)
            {
                mRecords = new List<SaveLoadRecord>();
            }

            SaveId recordId = new SaveId(name);
            for (int i = 0, iMax = mRecords.Count; i < iMax; ++i)
            {
                if (mRecords[i].Id == recordId)
                {
                    return mRecords[i];
                }
            }

            if (createIfNotPresent)
            {
                // Create a new record
                SaveLoadRecord record = new SaveLoadRecord(recordId);
                mRecords.Add(record);
                return record;
            }

            return null;
        }
        
        public void RemoveSaveLoadRecord(string name)
        {
            if (mRecords != null)
            {
                SaveId recordId = new SaveId(name);
                for (int i = 0, iMax = mRecords.Count; i < iMax; ++i)
                {
                    if (mRecords[i].Id == recordId)
                    {
                        mRecords.Remove(mRecords[i]);
                        mDirty = true;
                        break;
                    }
                }
            }
        }

		/// <summary>
		/// mDirty is not set, so the cleared file reaches disk only when the caller writes it, as
		/// ClearSave and ClearStaticSave do.
		/// </summary>
		public void RemoveAllRecords()
		{
			mRecords.Clear ();
		}

        public void Save(BinaryWriter writer)
        {
            int numRecords = mRecords.Count;
            writer.Write(numRecords);

            for (int i = 0; i < numRecords; ++i)
            {
                mRecords[i].Save(writer);
            }

            mDirty = false;
        }
    }
    
    ///////////////////////
    // Member Data
    ///////////////////////
    private static SaveLoadManager s_Instance = null;
    /// <summary>
    /// Full paths built by the Parse methods; they stay null until Parse has run.
    /// </summary>
    private string mSaveFileName;
    private string mStaticeSaveFileName;
    private string mDataPath;

    private SaveLoadFile mSaveLoadFile;
    private SaveLoadFile mStaticSaveLoadFile;
    /// <summary>
    /// Save handlers receive the main file before each save so they can copy game state into it.
    /// </summary>
    private List<SaveDelegate> mSaveHandlers;
    private List<LoadDelegate> mLoadHandlers;

    private float mTimeSinceLastSave;
    /// <summary>
    /// A request stays pending while a write runs, so several requests in that time lead to one
    /// save.
    /// </summary>
    private bool mSaveRequested;
    /// <summary>
    /// Set when a write job is queued and cleared through Wait.For when it ends; Update starts no
    /// save meanwhile.
    /// </summary>
    private bool mSaveInProgress;
    
    ///////////////////////
    // Properties
    ///////////////////////
    public static SaveLoadManager Instance
    {
        // Created on first access, with no locking.
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new SaveLoadManager();
            }
            return s_Instance;
        }
    }
    
    ///////////////////////
    // Methods
    ///////////////////////
    public void Initialize()
    {
        // Must run before Parse, which builds paths from mDataPath, and before any handler is
        // added, since the lists are created here.
        mLoadHandlers = new List<LoadDelegate>();
        mSaveHandlers = new List<SaveDelegate>();
        mDataPath = Application.persistentDataPath;
    }

    /// <summary>
    /// Each file falls back to an empty file if it is missing, zero-length or unreadable.
    /// </summary>
    public void Parse()
    {
        ParseSaveLoadData();
        ParseSaticSaveLoadData();
    }

    /// <summary>
    /// Must be called regularly, since saves happen here and not in RequestSave.
    /// </summary>
    public void Update()
    {
        mTimeSinceLastSave += Time.deltaTime;
        if (mSaveRequested && !mSaveInProgress)
        {
            PerformFileSave();
        }
    }

    /// <summary>
    /// A delegate that is already registered is ignored, so no handler runs twice per save.
    /// </summary>
    public void AddSaveHandler(SaveDelegate saveDelegate)
    {
        for (int i = 0, iMax = mSaveHandlers.Count; i < iMax; ++i)
        {
            if (mSaveHandlers[i] == saveDelegate)
                return;
        }
        mSaveHandlers.Add(saveDelegate);
    }

    public void RemoveSaveHandler(SaveDelegate saveDelegate)
    {
        for (int i = 0, iMax = mSaveHandlers.Count; i < iMax; ++i)
        {
            if (mSaveHandlers[i] == saveDelegate)
            {
                mSaveHandlers.Remove(saveDelegate);
                break;
            }
        }
    }

    public void AddLoadHandler(LoadDelegate loadDelegate)
    {
        for (int i = 0, iMax = mLoadHandlers.Count; i < iMax; ++i)
        {
            if (mLoadHandlers[i] == loadDelegate)
                return;
        }
        mLoadHandlers.Add(loadDelegate);
    }
    
    public void RemoveLoadHandler(LoadDelegate loadDelegate)
    {
        for (int i = 0, iMax = mLoadHandlers.Count; i < iMax; ++i)
        {
            if (mLoadHandlers[i] == loadDelegate)
            {
                mLoadHandlers.Remove(loadDelegate);
                break;
            }
        }
    }

    public SaveLoadFile GetSaveLoadFile()
    {
        return mSaveLoadFile;
    }
    
    public SaveLoadFile GetStaticSaveLoadFile()
    {
        return mStaticSaveLoadFile;
    }

    public void RequestSave()
    {
        mSaveRequested = true;
    }

	/// <summary>
	/// Empties the main file and writes it at once, skipping the save handlers and the in-progress
	/// check.
	/// </summary>
	public void ClearSave()
	{
		mSaveLoadFile.RemoveAllRecords ();
        WriteSaveFileToDisk(mSaveLoadFile, mSaveFileName);
    }
    
    public void ClearStaticSave()
    {
        mStaticSaveLoadFile.RemoveAllRecords();
        WriteSaveFileToDisk(mStaticSaveLoadFile, mStaticeSaveFileName);
    }

    private void ParseSaveLoadData()
    {
        try
        {
            StringBuilder sb = StringUtils.GetStringBuilder();
            // Clearing the length makes the path start empty whatever the builder held before.
            sb.Length = 0;
            sb.Append(mDataPath);
            sb.Append("/");
            sb.Append(k_SaveFolder);
            mSaveFileName = sb.ToString();
            // The folder path is stored first so the directory can be created, then extended with
            // the file name.
            if (!Directory.Exists(mSaveFileName))
            {
                Directory.CreateDirectory(mSaveFileName);
            }
            
            sb.Append("/");
            sb.Append(k_SaveFileName);
            sb.Append(k_SaveFileExtension);
            mSaveFileName = sb.ToString();
            
            if (File.Exists(mSaveFileName))
            {
                FileStream fileStream = new FileStream(mSaveFileName, FileMode.Open);

                // A zero-length file counts as no save and leads to a new empty file below.
                if (fileStream.Length > 0)
                {
                    mSaveLoadFile = new SaveLoadFile(new BinaryReader(fileStream));
                }

                fileStream.Close();
                fileStream.Dispose();
            }

            if (mSaveLoadFile == null)
            {
                mSaveLoadFile = new SaveLoadFile();
            }
        }
        catch (System.Exception e)
        {
            // A read failure, such as a truncated file, leaves an empty file in memory, and that
            // is what gets written the next time this file is saved.
            Debug.LogWarning("Error Initializing SaveLoadManager: " + e.Message);
            if (mSaveLoadFile == null)
            {
                mSaveLoadFile = new SaveLoadFile();
            }
        }
    }

    private void ParseSaticSaveLoadData()
    {
        FileStream fileStream = null;
        try
        {
            StringBuilder sb = StringUtils.GetStringBuilder();
            sb.Length = 0;
            sb.Append(mDataPath);
            sb.Append("/");
            sb.Append(k_SaveFolder);
            mStaticeSaveFileName = sb.ToString();
            if (!Directory.Exists(mStaticeSaveFileName))
            {
                Directory.CreateDirectory(mStaticeSaveFileName);
            }

            sb.Append("/");
            sb.Append(k_StaticSaveFileName);
            sb.Append(k_SaveFileExtension);
            mStaticeSaveFileName = sb.ToString();

            if (File.Exists(mStaticeSaveFileName))
            {
                fileStream = new FileStream(mStaticeSaveFileName, FileMode.Open);

                if (fileStream.Length > 0)
                {
                    mStaticSaveLoadFile = new SaveLoadFile(new BinaryReader(fileStream));
                }
            }

            if (mStaticSaveLoadFile == null)
            {
                mStaticSaveLoadFile = new SaveLoadFile();
            }
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Error Initializing SaveLoadManager: " + e.Message);
            if (mStaticSaveLoadFile == null)
            {
                mStaticSaveLoadFile = new SaveLoadFile();
            }
        }
        finally
        {
            // Closes the stream here whether or not reading succeeded.
            if (fileStream != null)
            {
                fileStream.Close();
                fileStream.Dispose();
            }
        }
    }

    private void PerformFileSave()
    {
        // Handlers fill the main file first so IsDirty below sees their changes; the static file
        // gets no handler call and is written only if changed directly.
        for (int i = 0, iMax = mSaveHandlers.Count; i < iMax; ++i)
        {
            mSaveHandlers[i].Invoke(mSaveLoadFile);
        }

        if (mSaveLoadFile.IsDirty)
        {
            WriteSaveFileToDisk(mSaveLoadFile, mSaveFileName);
        }

        if (mStaticSaveLoadFile.IsDirty)
        {
            WriteSaveFileToDisk(mStaticSaveLoadFile, mStaticeSaveFileName);
        }

        // The request is cleared even when neither file was dirty.
        mSaveRequested = false;
        mTimeSinceLastSave = 0.0f;
    }

    private void WriteSaveFileToDisk(SaveLoadFile i_saveload, string fileName)
    {
        // Copied into a local for the background job.
        string saveName = fileName;
        byte[] bytes;
        // Serializing on the calling thread into a byte array gives the job a snapshot that later
        // edits cannot change; Save also clears the dirty flags here, before the bytes reach disk.
        using (MemoryStream memoryStream = new MemoryStream())
        {
            using (BinaryWriter memoryWriter = new BinaryWriter(memoryStream))
            {
                i_saveload.Save(memoryWriter);
                memoryWriter.Flush();
                bytes = memoryStream.ToArray();
            }
        }
        mSaveInProgress = true;
        JobQueue.Instance.AddBackgroundJob(new DelegateJob(() =>
            {
                if (File.Exists(saveName))
                {
                    // Resets attributes such as read-only on an existing file so it can be
                    // overwritten.
                    File.SetAttributes(saveName, FileAttributes.Normal);
                }

                try
                {
                    // FileMode.Create truncates an existing file, so the new bytes replace the
                    // whole file.
                    using (FileStream fileStream = new FileStream(saveName, FileMode.Create, FileAccess.Write))
                    {
                        using (BinaryWriter writer = new BinaryWriter(fileStream))
                        {
                            writer.Write(bytes);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning("Warning: Error saveing " + saveName + " exception: " + e.ToString());
                }

                // A failed write is only logged; the in-progress flag is then cleared through
                // Wait.For with zero delay.
                Wait.For(0, () => { mSaveInProgress = false; });
            }));
    }
}
