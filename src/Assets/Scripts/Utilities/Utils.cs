/*
 * Static helpers for a Unity game: numbers to words, enum parsing and cycling, reflection access
 * to fields and properties, world and UI distances from named cameras, parsing of strings to
 * numbers and colors, color tables per tile type, and list shuffling. No method reads or writes
 * shared state. The camera helpers fetch cameras by name through CameraManager, and the percent
 * conversions build on WorldTopRight and WorldBottomLeft. The color tables and parsers turn 0–255
 * channels into colors through PSDColor, and ParseEnum falls back to GetDefaultEnum.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Text;

static public class Utils
{
    static Dictionary<string, int> sLookup;

    /// <summary>
    /// The epoch DateTime is built with Kind Unspecified, and negative seconds give times before
    /// the epoch.
    /// </summary>
    static public DateTime UnixTime(int epochSeconds)
    {
        return new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(epochSeconds);
    }

    /// <summary>
    /// Builds the words from the largest group down, recursing on each group's count. Example for
    /// 1234: "One Thousand " leaves 234, "Two Hundred " leaves 34, "and " is added because words is
    /// non-empty, and 34 gives "Thirty-Four". Round values keep a trailing space, as in "Two
    /// Thousand ".
    /// </summary>
    public static string NumberToWords(int number)
    {
        if (number == 0)
            return "Zero";

        // Math.Abs throws OverflowException for int.MinValue, so that input does not reach the
        // recursion.
        if (number < 0)
            return "Negative " + NumberToWords(Math.Abs(number));

        string words = string.Empty;

        if ((number / 1000000) > 0)
        {
            words += NumberToWords(number / 1000000) + " Million ";
            number %= 1000000;
        }

        if ((number / 1000) > 0)
        {
            words += NumberToWords(number / 1000) + " Thousand ";
            number %= 1000;
        }

        if ((number / 100) > 0)
        {
            words += NumberToWords(number / 100) + " Hundred ";
            number %= 100;
        }

        if (number > 0)
        {
            // "and " goes only before a remainder below 100 that follows a larger group, so 5
            // gives "Five" and 105 gives "One Hundred and Five".
            if (words != string.Empty)
                words += "and ";

            var unitsMap = new[] { "Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten", "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen" };
            var tensMap = new[] { "Zero", "Ten", "Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy", "Eighty", "Ninety" };

            // Below 20 the units table is used directly; otherwise the tens word is used, plus a
            // hyphenated unit when the last digit is non-zero, so 40 gives "Forty" and 47 gives
            // "Forty-Seven".
            if (number < 20)
                words += unitsMap[number];
            else
            {
                words += tensMap[number / 10];
                if ((number % 10) > 0)
                    words += "-" + unitsMap[number % 10];
            }
        }
        return words;
    }

    /// <summary>
    /// Parsing ignores case and also accepts numeric strings. With safe set, any parse failure
    /// (null, empty or unknown name) returns the first value from GetDefaultEnum; without it, the
    /// exception reaches the caller.
    /// </summary>
    static public T ParseEnum<T>(string s, bool safe = true)
    {
        if (safe)
        {
            T res;
            // Try to parse the string, ignoring case, and putting in res
            try
            {
                res = (T)Enum.Parse(typeof(T), s, true);
                return res;
            } catch
            {
                return GetDefaultEnum<T>();
            }
        }

        return (T)Enum.Parse(typeof(T), s, true);
    }

    /// <summary>
    /// enumName must resolve through Type.GetType, so a type outside the calling assembly and the
    /// core library needs an assembly-qualified name. The type is bound as the generic argument of
    /// EnumFetcher.GetEnumNames, called by reflection on a new instance, and the result is cast to
    /// string[].
    /// </summary>
    static public string[] GetEnumStringValues(string enumName)
    {
        Type t = Type.GetType(enumName);
        Type enumFetcher = typeof(EnumFetcher);
        MethodInfo method = enumFetcher.GetMethod("GetEnumNames");
        MethodInfo generic = method.MakeGenericMethod(new Type[] { t });
        EnumFetcher enumF = new EnumFetcher();
        return (string[])generic.Invoke(enumF, null); 
    }

    /// <summary>
    /// Random.Range with int bounds excludes the maximum, so each declared value is equally likely.
    /// </summary>
    static public T GetRandomEnum<T>()
    {
        System.Array A = Enum.GetValues(typeof(T));
        T V = (T)A.GetValue(UnityEngine.Random.Range(0, A.Length));
        return V;
    }

    /// <summary>
    /// prev is a position in the Enum.GetValues array, not an enum value. The position after the
    /// last one wraps to 0: with four values, prev 3 returns the first value.
    /// </summary>
    static public T GetNextEnum<T>(int prev)
    {
        System.Array A = Enum.GetValues(typeof(T));

        int current = prev;
        int c = (current + 1 < A.Length) ? (current + 1) : 0;
        
        T V = (T)A.GetValue(c);
        return V;
    }

    static public IEnumerable<T> GetEnumValues<T>()
    {
        // The cast works because Enum.GetValues returns an array typed as the enum itself.
        return (T[])Enum.GetValues(typeof(T));
    }

    static public T[] GetEnumArray<T>()
    {
        T[] types = (T[])Enum.GetValues(typeof(T));
        return types;
    }

    /// <summary>
    /// Enum.GetValues orders values by their underlying number, so this is the lowest value, not
    /// the first one written. An enum with no values throws IndexOutOfRangeException.
    /// </summary>
    static public T GetDefaultEnum<T>()
    {
        T[] types = (T[])Enum.GetValues(typeof(T));
        return types[0];
    }

    /// <summary>
    /// The lookup sees public fields only. The result is null when the field is missing or when its
    /// value is not a T.
    /// </summary>
    static public T GetReference<T>(System.Object src, string fieldName) where T : class
    {
        return GetField(src, fieldName) as T;
    }

    static public T GetPropValue<T>(System.Object src, string fieldName) where T : class
    {
        return GetProp(src, fieldName) as T;
    }

    /// <summary>
    /// Unlike GetReference, a value of another type throws InvalidCastException here instead of
    /// giving null.
    /// </summary>
    static public T GetValue<T>(System.Object src, string fieldName) where T : class
    {
        return (T)GetField(src, fieldName);
    }

    /// <summary>
    /// A missing or non-public field is ignored. A value of the wrong type makes FieldInfo.SetValue
    /// throw.
    /// </summary>
    static public void SetField(System.Object src, string fieldName, System.Object newValue)
    {
        FieldInfo fi = src.GetType().GetField(fieldName);
        if (fi == null)
            return;

        fi.SetValue(src, newValue);
    }

    static System.Object GetField(System.Object src, string fieldName)
    {
        System.Object temp = null;
        FieldInfo fi = src.GetType().GetField(fieldName);
        if(fi != null)
            temp = fi.GetValue(src);

        return temp;
    }

    static public System.Object GetProp(System.Object src, string propName)
    {
        System.Object temp = null;
        var fi = src.GetType().GetProperty(propName);
        if(fi != null)
            temp = fi.GetValue(src, null);

        return temp;
    }

    /// <summary>
    /// Moves the point into pivot-relative space, rotates it by the Euler angles and moves it back.
    /// Example: point (1,0,0) around the origin with angle (0,90,0) gives (0,0,-1).
    /// </summary>
    static public Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angle)
    {
        Vector3 A = point - pivot;
        Vector3 B = Quaternion.Euler(angle) * A;

        var C = B + pivot;

        return C;
    }

    /// <summary>
    /// Viewport (0,0) is the camera's bottom-left corner and (1,1) its top-right corner, here with
    /// z 0.
    /// </summary>
    static public Vector3 WorldBottomLeft(string cam = "Game")
    {
        Camera c = CameraManager.Instance.GetCamera(cam);
        return c.ViewportToWorldPoint(new Vector3(0, 0));
    }

    static public Vector3 WorldTopRight(string cam = "Game")
    {
        Camera c = CameraManager.Instance.GetCamera(cam);
        return c.ViewportToWorldPoint(new Vector3(1, 1, 0));
    }

    /// <summary>
    /// Each call resolves the camera and converts both corners again, so a loop that needs the size
    /// should keep the result.
    /// </summary>
    static public float WorldWidth(string cam = "Game")
    {
        return WorldTopRight(cam).x - WorldBottomLeft(cam).x;
    }

    static public float WorldHeight(string cam = "Game")
    {
        return WorldTopRight(cam).y - WorldBottomLeft(cam).y;
    }

    static public float ScreenRatio()
    {
        float screenRatio = (float)Screen.width / (float)Screen.height;
        return screenRatio;
    }

    /// <summary>
    /// Buckets the width/height ratio with thresholds 0.6 and 0.7. Each returned name starts with a
    /// space.
    /// </summary>
    static public string GetDeviceRatioName()
    {
        float screenRatio = ScreenRatio();

        if (screenRatio < 0.6f)
        {
            return " iPhone 5";
        }
        else if (screenRatio < 0.7f)
        {
            return " iPhone 6";
        }
        else
        {
            return " iPad";
        }
    }

    /// <summary>
    /// Divides the UI camera's world width by the screen width in pixels to get world units per
    /// pixel, then multiplies by the inverse. Example: a UI view 10 units wide on a 1000-pixel
    /// screen gives scale 0.01 and multiplier 100, so 2 becomes 200.
    /// </summary>
    static public Vector3 GetDistanceForUI(Vector3 worldDist)
    {
        Vector3 rt = WorldTopRight("UI");
        Vector3 bl = WorldBottomLeft("UI");

        float scale = (rt.x - bl.x) / (float)Screen.width;

        float multiplier = 1 / scale;

        Logger.Log("BotRigth: " + rt + " - TopLeft: " + bl + " - scale: " + scale + " - multiplier: " + multiplier, (int)LogSeverity.Default, LogTag.Default);

        return worldDist * multiplier;
    }

    /// <summary>
    /// Each axis of percent is a fraction of the Game camera's view size. The product is then
    /// rescaled by GetDistanceForUI.
    /// </summary>
    static public Vector3 PercentToUIDist(Vector3 percent)
    {
        Vector3 rt = WorldTopRight("Game");
        Vector3 bl = WorldBottomLeft("Game");

        Vector3 dim = rt - bl;

        // Example: a Game view 20 by 10 units with percent (0.5, 0.1, 0) gives (10, 1, 0).
        Vector3 distance = new Vector3(dim.x * percent.x, dim.y * percent.y, dim.z * percent.z);

        Vector3 UIDist = GetDistanceForUI(distance);

        Logger.Log("ScreenWEordDims: " + dim + " - WorldDistMove: " + distance + " - UI Distance Equivilant: " + UIDist, (int)LogSeverity.Default, LogTag.Default);

        return UIDist;
    }

    static public Vector3 PercentToGameDist(Vector3 percent)
    {
        Vector3 rt = WorldTopRight("Game");
        Vector3 bl = WorldBottomLeft("Game");

        Vector3 dim = rt - bl;

        Vector3 distance = new Vector3(dim.x * percent.x, dim.y * percent.y, dim.z * percent.z);

        Logger.Log("BotRigth: " + rt + " - size: " + bl + " - size: " + dim, (int)LogSeverity.Default, LogTag.Default);

        return distance;
    }

    /// <summary>
    /// Picks the dominant axis as a unit direction. The vertical wins only when |y| is strictly
    /// greater than |x|, so (2,2) gives (1,0), (3,-5) gives (0,-1), and a zero vector falls through
    /// to (-1,0).
    /// </summary>
    static public Direction GetNormalizedDirectionFromVector(Vector2 v)
    {
        Direction d;

        if (v.y >= 0)
        {
            if (v.y > Mathf.Abs(v.x)) { d = new Direction(0, 1); }
            else
            {
                if (v.x > 0) { d = new Direction(1, 0); }
                else { d = new Direction(-1, 0); }
            }
        }
        else
        {
            if (v.y < -Mathf.Abs(v.x)) { d = new Direction(0, -1); }
            else 
            {
                if (v.x > 0) { d = new Direction(1, 0); }
                else { d = new Direction(-1, 0); }
            }
        }

        return d;
    }

    #region Casting

    /// <summary>
    /// Example: type Blue with boost X gives "Blue_X", from the enum names joined by an underscore.
    /// </summary>
    static public string GetTileSpriteName(GameTileType type, BoostType boost)
    {
        return type.ToString() + "_" + boost.ToString();
    }

    /// <summary>
    /// An empty string returns defaultResult without logging. Text that is not a number, or that
    /// overflows an int, is logged and also gives defaultResult. A null string reaches
    /// Convert.ToInt32, which returns 0 for null, not defaultResult.
    /// </summary>
    static public int StringToInt(string s, int defaultResult = 0)
    {
        int result = 0;

        if(s != string.Empty)
        {
            try
            {
                result = System.Convert.ToInt32(s);
                return result;
            } catch
            {
                Logger.Log("This is not a valid number", 3, LogTag.Default);
            }
        }

        return defaultResult;
    }

    /// <summary>
    /// Parses with the current culture as a double, then narrows it to float. A null or invalid
    /// string is logged and gives 0.
    /// </summary>
    static public float StringToFloat(string s)
    {
        double result;
        if (double.TryParse(s, out result))
        {
            return (float)result;
        } else
        {
            Logger.Log("This is not a valid Float: " + s, 3, LogTag.Default);
            return 0f;
        }
    }

    static public long StringToLong(string s)
    {
        // "" and "0" return early, so they skip the parse and the log. A null string fails
        // TryParse, which logs it and returns 0.
        if (s == string.Empty || s == "0") { return 0; }

        long n;

        if (long.TryParse(s, out n))
        {
            return n;
        }
        else
        {
            Logger.Log("This is not a valid Long: " + s, 2, LogTag.Default);
        }

        return 0;
    }

    /// <summary>
    /// The search starts at the parent, so a DialogController on go itself is never returned. It
    /// stops at the first ancestor named "UI" and returns null if that one has no DialogController
    /// either.
    /// </summary>
    static public DialogController FindMyDialogController(GameObject go)
    {
        Transform trans = go.transform;
        DialogController dC = null;
        do
        {
            trans = trans.parent;
            dC = trans.gameObject.GetComponent<DialogController>();
        } while (dC == null && trans.gameObject.name != "UI");

        return dC;
    }

    /// <summary>
    /// Builds the cycle from the active spawn tiles of the current level, in order, with None at
    /// the end when includeNone is set. Example with active Blue, Red, Green: Red gives Green and
    /// Green wraps to Blue. A color not in the list leaves currentIndex at 0, so the second entry
    /// is returned.
    /// </summary>
    static public GameTileType GetNextColor(GameTileType color, bool includeNone)
    {
        List<GameTileType> cList = new List<GameTileType>();
        int currentIndex = 0;
        for (int i = 0; i < Game.Instance.CurrentLevel.Data.SpawnTiles.Count; i++)
        {
            if (Game.Instance.CurrentLevel.Data.SpawnTiles[i].Active)
            {
                if (Game.Instance.CurrentLevel.Data.SpawnTiles[i].Type == color) { currentIndex = cList.Count; }
                cList.Add(Game.Instance.CurrentLevel.Data.SpawnTiles[i].Type);
            }
        }

        if (includeNone)
        {
            // None is appended last, so its index is the count before the Add.
            if (color == GameTileType.None) { currentIndex = cList.Count; }
            cList.Add(GameTileType.None);
        }
        
        // Wraps from the last entry to the first. A list of one entry returns that entry.
        int nextIndex = (currentIndex == cList.Count - 1) ? 0 : currentIndex + 1;
        return cList[nextIndex];
    }

    /// <summary>
    /// Maps each listed tile color to a fixed color. Any other type, None included, gives white.
    /// The soft and text tables below follow the same pattern.
    /// </summary>
    static public Color GetDeepColorForGameTileType(GameTileType type)
    {
        switch(type)
        {
            case GameTileType.Blue:
                return Utils.PSDColor(10, 145, 210);
            case GameTileType.Pink:
                return Utils.PSDColor(230, 75, 200);
            case GameTileType.Purple:
                return Utils.PSDColor(140, 80, 210);
            case GameTileType.Yellow:
                return Utils.PSDColor(255, 190, 0);
            case GameTileType.Green:
                return Utils.PSDColor(0, 175, 60);
            case GameTileType.Red:
                return Utils.PSDColor(216, 20, 30);
            default:
                return Color.white;
        }
    }

    static public Color GetSoftColorForGameTileType(GameTileType type)
    {
        switch (type)
        {
            case GameTileType.Blue:
                return Utils.PSDColor(45, 220, 250);
            case GameTileType.Pink:
                return Utils.PSDColor(255, 130, 240);
            case GameTileType.Purple:
                return Utils.PSDColor(215, 150, 255);
            case GameTileType.Yellow:
                return Utils.PSDColor(255, 230, 60);
            case GameTileType.Green:
                return Utils.PSDColor(85, 235, 125);
            case GameTileType.Red:
                return Utils.PSDColor(250, 100, 75);
            default:
                return Color.white;
        }
    }   

    static public Color GetTextColorForColorLetter(GameTileType type)
    {
        switch (type)
        {
            case GameTileType.Blue:
                return Utils.PSDColor(0, 60, 130);
            case GameTileType.Pink:
                return Utils.PSDColor(124, 10, 101);
            case GameTileType.Purple:
                return Utils.PSDColor(75, 40, 115);
            case GameTileType.Yellow:
                return Utils.PSDColor(173, 114, 0);
            case GameTileType.Green:
                return Utils.PSDColor(0, 100, 10);
            case GameTileType.Red:
                return Utils.PSDColor(100, 0, 10);
            default:
                return Color.white;
        }
    }
    
    /// <summary>
    /// Divides each 0–255 channel by 255 without clamping. Example: (255, 190, 0) gives (1, 0.745,
    /// 0, 1).
    /// </summary>
    static public Color PSDColor(int r, int g, int b, int a = 255)
    {
        float rr = r / 255f;
        float gg = g / 255f;
        float bb = b / 255f;
        float aa = a / 255f;
        return new Color(rr, gg, bb, aa);
    }

    static public int HexCharToInt(char hexChar)
    {
        switch(hexChar.ToString().ToUpper())
        {
            case "0": return 0;
            case "1": return 1;
            case "2": return 2;
            case "3": return 3;
            case "4": return 4;
            case "5": return 5;
            case "6": return 6;
            case "7": return 7;
            case "8": return 8;
            case "9": return 9;
            case "A": return 10;
            case "B": return 11;
            case "C": return 12;
            case "D": return 13;
            case "E": return 14;
            case "F": return 15;
            default:
                Logger.Log("Char " + hexChar.ToString() + " is invalid for hex conversion!", (int)LogSeverity.Default, LogTag.Default);
                return 15;
        }
    }

    /// <summary>
    /// Every '#' is removed, not only a leading one. Fewer than six characters gives opaque white.
    /// </summary>
    static public Color HexToColor(string hex)
    {
        hex = hex.Replace("#", string.Empty);
        
        if(hex.Length < 6)
        {
            return new Color(1, 1, 1);
        }
        else
        {
            // Each channel is two characters with the first one as the high digit. Example:
            // "FF8000" gives r = 15 + 15*16 = 255 (1.0), g = 0 + 8*16 = 128 (about 0.502) and b =
            // 0.
            float r = (float)(Utils.HexCharToInt(hex[1]) + (Utils.HexCharToInt(hex[0]) * 16)) / 255f;
            float g = (float)(Utils.HexCharToInt(hex[3]) + (Utils.HexCharToInt(hex[2]) * 16)) / 255f;
            float b = (float)(Utils.HexCharToInt(hex[5]) + (Utils.HexCharToInt(hex[4]) * 16)) / 255f;
            float a = 1;

            // Alpha is read only when at least eight characters remain, so seven characters keep
            // alpha 1. Characters past the eighth are ignored.
            if(hex.Length >= 8)
            {
                a = (float)(Utils.HexCharToInt(hex[7]) + (Utils.HexCharToInt(hex[6]) * 16)) / 255f;
            }

            return new Color(r, g, b, a);
        }
    }

    /// <summary>
    /// Expects "r,g,b,a" with 0–255 integers, the format ColorToString writes. Fewer than four
    /// parts throws IndexOutOfRangeException, and a part that is not a number becomes 0 through
    /// StringToInt.
    /// </summary>
    static public Color StringToColor(string s)
    {
        string[] vals = s.Split(',');

        int r = Utils.StringToInt(vals[0]);
        int g = Utils.StringToInt(vals[1]);
        int b = Utils.StringToInt(vals[2]);
        int a = Utils.StringToInt(vals[3]);

        return PSDColor(r, g, b, a);
    }

    /// <summary>
    /// Rounds each channel times 255, so a round trip through StringToColor brings back 0–255
    /// quantized colors.
    /// </summary>
    static public string ColorToString(Color c)
    {
        return Mathf.RoundToInt(c.r * 255f) + "," + Mathf.RoundToInt(c.g * 255f) + "," + Mathf.RoundToInt(c.b * 255f) + "," + Mathf.RoundToInt(c.a * 255f);
    }

    /// <summary>
    /// Each entry is written with a leading ", ", so the list line starts with a comma.
    /// </summary>
    static public void PrintIntList(List<int> list, string Name)
    {
        StringBuilder sb = StringUtils.GetStringBuilder();
        sb.Append("CONTENTS OF : " + Name + "\n");

        for(int i = 0; i < list.Count; ++i)
        {
            sb.Append(", " + list[i]);
        }

        Logger.Log(sb.ToString(), 2, LogTag.Default);
    }

    /// <summary>
    /// Fisher–Yates shuffle of the range [start, end). Random.Range with int bounds excludes end,
    /// so r lies in [i, end) and an element may swap with itself.
    /// </summary>
    static public void RandomizeList<T>(ref List<T> types, int start, int end) where T : class
    {
        for (int i = start; i < end; ++i)
        {
            int r = UnityEngine.Random.Range(i, end);
            T tmp = types[i];
            types[i] = types[r];
            types[r] = tmp;
        }
    }

    #endregion
}
