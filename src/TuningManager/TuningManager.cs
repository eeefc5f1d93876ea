/*
 * Keeps a name-keyed registry of tunable int, float and bool values and stores them in a compact
 * binary format. Code registers each value with CreateTuningValue, which adds the default only for
 * a new name and returns the stored value, so a value loaded earlier wins over the code default.
 * Load reads a file under persistentDataPath/Tuning and falls back to a Resources asset. Save
 * always writes under persistentDataPath. Initialize must run first, because every other call uses
 * the dictionary it creates.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class TuningManager
{
	/// <summary>
	/// Groups values for editor listing. SetEditorData stores the category and
	/// GetTuningValuesOfType filters on it; values never given editor data report Global.
	/// </summary>
	public enum TuningType : int
	{
		Global = 0,
		Lives,
		Board,
		Gameplay,
		Scoring,
		Map,

		// Count
		Count = Map,
	}
	
	/// <summary>
	/// Holds one named setting as an int, a float or a bool. A bool is kept in the int field as 1
	/// or 0. It also carries an editor-only description and range. The BinaryReader constructor and
	/// Save mirror each other's byte layout.
	/// </summary>
	public class TuningValue
	{
		public enum TuningValueType : int
		{
			Integer = 0,
			Float,
			Boolean,
		}
		
		public TuningValue(string name, int value)
		{
			mName = name;
			mTuningValueType = TuningValueType.Integer;
			mIntValue = value;
		}
		
		public TuningValue(string name, float value)
		{
			mName = name;
			mTuningValueType = TuningValueType.Float;
			mFloatValue = value;
		}
		
		public TuningValue(string name, bool value)
		{
			mName = name;
			mTuningValueType = TuningValueType.Boolean;
			if (value)
			{
				mIntValue = 1;
			}
			else
			{
				mIntValue = 0;
			}
		}
		
		/// <summary>
		/// Reads this layout: an int byte count for the UTF-8 name, the name bytes, one type byte,
		/// then a 4-byte int, a 4-byte float, or 1 byte for a boolean. Editor data is not stored,
		/// so it keeps its defaults.
		/// </summary>
		public TuningValue(BinaryReader reader)
		{
			int stringSize = StringUtils.ReadIntFromBinary(reader);
			byte[] data = new byte[stringSize];
			reader.Read(data, 0, stringSize);
			mName = System.Text.Encoding.UTF8.GetString(data);
			
			// The 4-byte buffer serves both the single type byte and the float payload.
			data = new byte[4];
			reader.Read(data, 0, 1);
			mTuningValueType = (TuningValueType)data[0];
			switch (mTuningValueType)
			{
			case TuningValueType.Integer:
				mIntValue = StringUtils.ReadIntFromBinary(reader);
				break;
				
			case TuningValueType.Float:
				reader.Read(data, 0, 4);
				mFloatValue = BitConverter.ToSingle(data, 0);
				break;
				
			case TuningValueType.Boolean:
				reader.Read(data, 0, 1);
				mIntValue = data[0];
				break;
				
			// An unknown type byte reads no payload, so the reader is left right after that byte.
			default:
				break;
			}
		}
		
		public string Name
		{
			get { return mName; }
		}
		
		public string Desc
		{
			get { return mDesc; }
		}
		
		public TuningValueType ValueType
		{
			get { return mTuningValueType; }
		}
		
		public TuningType TuningType
		{
			get { return mType; }
		}
		
		public int MinInt
		{
			get { return mMinInt; }
		}
		
		public int MaxInt
		{
			get { return mMaxInt; }
		}
		
		public float MinFloat
		{
			get { return mMinFloat; }
		}
		
		public float MaxFloat
		{
			get { return mMaxFloat; }
		}
		
		public int Integer
		{
			get
			{ 
				return mIntValue;
			}
			set
			{
				mIntValue = value;
			}
		}
		
		public float Float
		{
			get
			{ 
				return mFloatValue;
			}
			set
			{
				mFloatValue = value;
			}
		}
		
		public bool Boolean
		{
			get
			{ 
				// Only exactly 1 reads as true; a stored byte such as 2 reads as false.
				return mIntValue == 1;
			}
			set
			{
				if (value)
				{
					mIntValue = 1;
				}
				else
				{
					mIntValue = 0;
				}
			}
		}

		/// <summary>
		/// Int and float ranges are kept apart. Each overload sets only its own pair, and the other
		/// pair keeps its defaults.
		/// </summary>
		public void SetEditorData(TuningType type, string desc, int min, int max)
		{
			mType = type;
			mDesc = desc;
			mMinInt = min;
			mMaxInt = max;
		}
		
		public void SetEditorData(TuningType type, string desc, float min, float max)
		{
			mType = type;
			mDesc = desc;
			mMinFloat = min;
			mMaxFloat = max;
		}
		
		/// <summary>
		/// Copies every field except the name. A loaded value therefore updates an existing entry
		/// in place, and objects already handed out by GetTuningValuesOfType see the change.
		/// </summary>
		public void CopyValue(TuningValue value)
		{
			mDesc = value.mDesc;
			mType = value.mType;
			mTuningValueType = value.mTuningValueType;
			mIntValue = value.mIntValue;
			mFloatValue = value.mFloatValue;
			mMinInt = value.mMinInt;
			mMaxInt = value.mMaxInt;
			mMinFloat = value.mMinFloat;
			mMaxFloat = value.mMaxFloat;
		}
		
		public void Save(BinaryWriter writer)
		{
			// Writes the byte count, not the character count, so multi-byte UTF-8 names read back
			// to the right length.
			writer.Write(System.Text.Encoding.UTF8.GetByteCount(mName));
			writer.Write(System.Text.Encoding.UTF8.GetBytes(mName));
			
			writer.Write((byte)mTuningValueType);
			switch (mTuningValueType)
			{
			case TuningValueType.Integer:
				writer.Write(mIntValue);
				break;
				
			case TuningValueType.Float:
				writer.Write(mFloatValue);
				break;
				
			case TuningValueType.Boolean:
				// A boolean goes out as a single byte, 1 or 0.
				writer.Write((byte)mIntValue);
				break;
				
			default:
				break;
			}
		}
		
		//data
		private TuningValueType mTuningValueType;
		private string mName;
		
		private int mIntValue;
		private float mFloatValue;
		
		// debug/editor info
		private TuningType mType;
		private string mDesc;

		private int mMinInt;
		/// <summary>
		/// The range defaults to 0..100 for ints and 0..1 for floats until SetEditorData runs.
		/// </summary>
		private int mMaxInt = 100;
		
		private float mMinFloat;
		private float mMaxFloat = 1.0f;
	}
	
	private static TuningManager s_Instance;

	private Dictionary<string, TuningValue> mTuningValues;

	public static TuningManager Instance
	{
		get
		{ 
			if (s_Instance == null) {
				s_Instance = new TuningManager();
			}
			return s_Instance;
		}
	}
	
	/// <summary>
	/// Must run before Load, Save or CreateTuningValue, since they all use this dictionary.
	/// </summary>
	public void Initialize()
	{
		mTuningValues = new Dictionary<string, TuningValue>();
	}
	
	/// <summary>
	/// Tries persistentDataPath/Tuning/&lt;name&gt;.bytes first, then the Resources asset
	/// Data/Tuning/&lt;name&gt;. For "Main", it checks .../Tuning/Main.bytes and then Resources
	/// Data/Tuning/Main. Returns false only when neither source was read.
	/// </summary>
	public bool Load(string tuningFileName)
	{
		bool hasLoaded = false;

		System.Text.StringBuilder pathBuilder = StringUtils.GetStringBuilder();
		pathBuilder.Length = 0;
		pathBuilder.Append(Application.persistentDataPath);
		pathBuilder.Append("/Tuning");
		string tuningFilePath = pathBuilder.ToString();
		if (Directory.Exists(tuningFilePath))
		{
			pathBuilder.Append("/");
			pathBuilder.Append(tuningFileName);
			pathBuilder.Append(".bytes");
			tuningFilePath = pathBuilder.ToString();
			if (System.IO.File.Exists(tuningFilePath))
			{
				FileStream tuningFile = new FileStream(tuningFilePath, FileMode.Open);
				// An empty file counts as not loaded, so the Resources copy is tried instead.
				if (tuningFile.Length > 0)
				{
					BinaryReader reader = new BinaryReader(tuningFile);
					LoadTuning(reader);
					hasLoaded = true;
					reader.Close();
				}
				tuningFile.Close();
				tuningFile.Dispose();
			} 
		}

		if (!hasLoaded)
		{
			pathBuilder = StringUtils.GetStringBuilder();
			pathBuilder.Length = 0;
			pathBuilder.Append("Data/Tuning/");
			pathBuilder.Append(tuningFileName);
			TextAsset tuningFile = Resources.Load<TextAsset>(pathBuilder.ToString());
			if (tuningFile != null)
			{
				MemoryStream memoryStream = new MemoryStream(tuningFile.bytes);
				BinaryReader reader = new BinaryReader(memoryStream);
				LoadTuning(reader);
				hasLoaded = true;
				reader.Close();
				memoryStream.Close();
			}			
		}
		
		return hasLoaded;
	}
	
	public void Save(string tuningFileName)
	{
		System.Text.StringBuilder pathBuilder = StringUtils.GetStringBuilder();
		pathBuilder.Length = 0;
		pathBuilder.Append(Application.persistentDataPath);
		pathBuilder.Append("/Tuning");
		string tuningFilePath = pathBuilder.ToString();
		if (!Directory.Exists(tuningFilePath))
		{
			Directory.CreateDirectory(tuningFilePath);
		}
		
		pathBuilder.Append("/");
		pathBuilder.Append(tuningFileName);
		pathBuilder.Append(".bytes");
		tuningFilePath = pathBuilder.ToString();
		if (System.IO.File.Exists(tuningFilePath))
		{
			// Resets the attributes, clearing read-only for example, before FileMode.Create
			// truncates and overwrites the file.
			System.IO.File.SetAttributes(tuningFilePath, FileAttributes.Normal);
		}
		
		FileStream newTuningFile = new FileStream(tuningFilePath, FileMode.Create, FileAccess.Write);
		BinaryWriter writer = new BinaryWriter(newTuningFile);
		SaveTuning(writer);
		writer.Flush();
		newTuningFile.Flush();
		newTuningFile.Close();
		newTuningFile.Dispose();
	}
	
	/// <summary>
	/// Adds the default only when the name is new, then applies the editor data and returns the
	/// stored value. For example, if a file loaded 7 for "x", calling CreateTuningValue("x", ...,
	/// 3, ...) returns 7.
	/// </summary>
	public int CreateTuningValue(string name, TuningType type, int value, int min, int max, string desc)
	{
		if (!mTuningValues.ContainsKey(name))
		{
			mTuningValues.Add(name, new TuningValue(name, value));
		}
		
		TuningValue tuningValue = mTuningValues[name];
		tuningValue.SetEditorData(type, desc, min, max);
		
		return tuningValue.Integer;
	}
	
	public float CreateTuningValue(string name, TuningType type, float value, float min, float max, string desc)
	{
		if (!mTuningValues.ContainsKey(name))
		{
			mTuningValues.Add(name, new TuningValue(name, value));
		}
		
		TuningValue tuningValue = mTuningValues[name];
		tuningValue.SetEditorData(type, desc, min, max);
		
		return tuningValue.Float;
	}

	public bool CreateTuningValue(string name, TuningType type, bool value, string desc)
	{
		if (!mTuningValues.ContainsKey(name))
		{
			mTuningValues.Add(name, new TuningValue(name, value));
		}
		
		TuningValue tuningValue = mTuningValues[name];
		// Booleans pass through the int overload of SetEditorData with a 0..100 range.
		tuningValue.SetEditorData(type, desc, 0, 100);
		
		return tuningValue.Boolean;
	}

	public List<TuningValue> GetTuningValuesOfType(TuningType type)
	{
		List<TuningValue> tuningValues = new List<TuningValue>();
		foreach (KeyValuePair<string, TuningValue> keyValuePair in mTuningValues)
		{
			if (keyValuePair.Value.TuningType == type)
			{
				tuningValues.Add(keyValuePair.Value);
			}
		}
		
		return tuningValues;
	}

	private void SaveTuning(BinaryWriter writer)
	{
		// Writes the count first and then each value, matching the order LoadTuning reads.
		writer.Write(mTuningValues.Count);
		foreach (KeyValuePair<string, TuningValue> keyValuePair in mTuningValues)
		{
			keyValuePair.Value.Save(writer);
		}
	}
	
	private void LoadTuning(BinaryReader reader)
	{
		// Reads the count with the same helper that reads each value's integer payload.
		int tuningValueCount = StringUtils.ReadIntFromBinary(reader);
		for (int i = 0; i < tuningValueCount; ++i)
		{
			TuningValue tuningValue = new TuningValue(reader);
			// Names already registered keep their object and take the loaded data. Unknown names
			// are added, so a file can supply values that no code has registered yet.
			if (mTuningValues.ContainsKey(tuningValue.Name))
			{
				mTuningValues[tuningValue.Name].CopyValue(tuningValue);
			}
			else
			{
				mTuningValues.Add(tuningValue.Name, tuningValue);
			}
		}
	}
}
