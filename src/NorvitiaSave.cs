/*
 * Stores and reads game values through Globals.saveManager, each under a string key. Compound
 * values (Vector3, Quaternion, Transform, DateTime) are split into one float or int entry per
 * component, under the key plus a suffix. The matching getter rebuilds them from the same
 * suffixes. Int, float and bool getters can also fetch the cloud copy of a key and merge it with
 * the local one, by taking the higher value, the lower value or the cloud value alone. The string
 * getter merges by preferring non-empty local text, or by a caller-supplied function.
 */
using System;
using UnityEngine;
using Norvitia;

/// <summary>
/// Wrapper for working with saves
/// </summary>
public class NorvitiaSave
{
    public const string CLOUD_PREFIX = "c.";
    public const int GAMESERVICES_CLOUD_KEY = 0;

    #region saving methodse
    public static void SetInt(string key, int value, bool saveToiCloud = true)
    {
        Globals.saveManager.AddSavegameItem(new SavegameItem(key, value));
    }

    public static void SetFloat(string key, float value, bool saveToiCloud = true)
    {
        // Floats are stored as their ToString text, which is why GetFloat accepts string values
        // and parses them back.
        Globals.saveManager.AddSavegameItem(new SavegameItem(key, value.ToString()));
    }

    public static void SetString(string key, string value, bool saveToiCloud = true)
    {
        Globals.saveManager.AddSavegameItem(new SavegameItem(key, value));
    }

    public static void SetVector3(string key, Vector3 value)
    {
        // Writes three floats under key_x, key_y and key_z, the same suffixes GetVector3 reads.
        SetFloat(key + "_x", value.x);
        SetFloat(key + "_y", value.y);
        SetFloat(key + "_z", value.z);
    }

    public static void SetBool(string key, bool value, bool saveToiCloud = true)
    {
        Globals.saveManager.AddSavegameItem(new SavegameItem(key, value));
    }

    public static void SetQuaternion(string key, Quaternion value)
    {
        // Four floats under key_x, key_y, key_z and key_w, read back in the same order by
        // GetQuaternion.
        SetFloat(key + "_x", value.x);
        SetFloat(key + "_y", value.y);
        SetFloat(key + "_z", value.z);
        SetFloat(key + "_w", value.w);
    }

    /// <summary>
    /// Saves Transform into game save. The transform is split in 3 vectors
    /// </summary>
    public static void SetTransform(string key, Transform trans)
    {
        // Writes nine floats in total: key "p" gives p_pos_x through p_ls_z, and rotation is not
        // among them.
        SetVector3(key + "_pos", trans.position);
        SetVector3(key + "_lp", trans.localPosition);
        SetVector3(key + "_ls", trans.localScale);
    }

    public static void SetDateTime(string key, DateTime value)
    {
        // Each field goes to its own int key, so ticks below a millisecond and the DateTime Kind
        // are not kept.
        SetInt(key + "_d", value.Day);
        SetInt(key + "_mo", value.Month);
        SetInt(key + "_y", value.Year);
        SetInt(key + "_mil", value.Millisecond);
        SetInt(key + "_s", value.Second);
        SetInt(key + "_min", value.Minute);
        SetInt(key + "_h", value.Hour);
    }
    #endregion

    #region getting values methods
    public static int GetInt(string key, int defaultValue = 0, bool checkIcloud = false, bool onCheckUseHighest = true, bool alwaysReturniCloud = false)
    {
        // Cloud path: the local value is read first through the non-cloud branch, so it already
        // falls back to defaultValue, and is then compared with the item fetched with the second
        // argument set to true.
        if (checkIcloud)
        {
            var local = GetInt(key, defaultValue, false, false, false);
            var cloud = Globals.saveManager.GetSavegameItem(key, true);
            if (cloud != null)
            {
                // Starting from local means a cloud item whose Value is null or of an unlisted
                // type merges to the local value.
                var cloudVal = local;
                if (cloud.Value != null)
                {
                    // The casts truncate double and float toward zero, so a cloud value of 7.9
                    // becomes 7.
                    if (cloud.Value is long) cloudVal = (int)(long)cloud.Value;
                    if (cloud.Value is int) cloudVal = (int)cloud.Value;
                    if (cloud.Value is double) cloudVal = (int)(double)cloud.Value;
                    if (cloud.Value is float) cloudVal = (int)(float)cloud.Value;
                }
                if (alwaysReturniCloud)
                    return cloudVal;

                // Highest mode returns the larger value, otherwise the smaller: local 5 and cloud
                // 8 give 8, or 5 with onCheckUseHighest false.
                return onCheckUseHighest ? cloudVal > local ? cloudVal : local : cloudVal < local ? cloudVal : local;
            }
            // With no cloud item the local value is returned, even if alwaysReturniCloud is set.
            return local;
        }
        else
        {
            var savegameItem = Globals.saveManager.GetSavegameItem(key);
            if (savegameItem != null && savegameItem.Value != null)
            {
                // A stored value of any other type falls through to defaultValue.
                if (savegameItem.Value is long) return (int)(long)savegameItem.Value;
                if (savegameItem.Value is int) return (int)savegameItem.Value;
                if (savegameItem.Value is double) return (int)(double)savegameItem.Value;
                if (savegameItem.Value is float) return (int)(float)savegameItem.Value;
            }
            return defaultValue;
        }
    }

    public static float GetFloat(string key, float defaultValue = 0, bool checkIcloud = false, bool onCheckUseHighest = true, bool alwaysReturniCloud = false)
    {
        if (checkIcloud)
        {
            var local = GetFloat(key, defaultValue, false, false, false);
            var cloud = Globals.saveManager.GetSavegameItem(key, true);
            if (cloud != null)
            {
                // As in GetInt, cloudVal starts as the local value, so unrecognised cloud types
                // leave the local value to win the comparison.
                var cloudVal = local;
                if (cloud.Value != null)
                {
                    // Text values come from SetFloat; the local result is handed to TryParseFloat
                    // as its fallback argument.
                    if (cloud.Value is string) cloudVal = ((string)cloud.Value).TryParseFloat(cloudVal);
                    if (cloud.Value is long) cloudVal = (long)cloud.Value;
                    if (cloud.Value is int) cloudVal = (int)cloud.Value;
                    if (cloud.Value is double) cloudVal = (float)(double)cloud.Value;
                    if (cloud.Value is float) cloudVal = (float)cloud.Value;
                }
                if (alwaysReturniCloud)
                    return cloudVal;

                // Local 1.5 and cloud 2.25 give 2.25 in highest mode and 1.5 otherwise.
                return onCheckUseHighest ? cloudVal > local ? cloudVal : local : cloudVal < local ? cloudVal : local;
            }
            return local;
        }
        else
        {
            var savegameItem = Globals.saveManager.GetSavegameItem(key);
            if (savegameItem != null && savegameItem.Value != null)
            {
                // This is the usual case, because SetFloat writes text; defaultValue is passed
                // through to TryParseFloat.
                if (savegameItem.Value is string) return ((string)savegameItem.Value).TryParseFloat(defaultValue);
                if (savegameItem.Value is long) return (long)savegameItem.Value;
                if (savegameItem.Value is int) return (int)savegameItem.Value;
                if (savegameItem.Value is double) return (float)(double)savegameItem.Value;
                if (savegameItem.Value is float) return (float)savegameItem.Value;
            }
            return defaultValue;
        }
    }

    public static string GetString(string key, string defaultValue = "", bool checkIcloud = false, bool onCheckUseHighest = true, Func<string, string, string> SpecialMergeFunction = null, bool alwaysReturniCloud = false)
    {
        if (checkIcloud)
        {
            var local = GetString(key, defaultValue);
            var cloud = Globals.saveManager.GetSavegameItem(key, true);
            if (cloud != null)
            {
                // The cloud Value is cast to string, so it must be a string or null; null means
                // the local text is used.
                var cloudVal = cloud.Value != null ? (string)cloud.Value : local;
                if (SpecialMergeFunction == null)
                {
                    if (alwaysReturniCloud)
                        return cloudVal;

                    // Non-empty local text wins and the cloud text fills in only when the local
                    // text is empty: local "" and cloud "Ann" give "Ann".
                    return local == string.Empty ? cloudVal : local;
                }

                // A supplied merge function receives the local and the cloud text and decides
                // alone; alwaysReturniCloud is not consulted on this path.
                return SpecialMergeFunction(local, cloudVal);
            }
            return local;
        }
        else
        {
            var savegameItem = Globals.saveManager.GetSavegameItem(key);
            // An existing item with a null Value yields null rather than defaultValue.
            return savegameItem != null ? (string)savegameItem.Value : defaultValue;
        }
    }

    public static Vector3 GetVector3(string key)
    {
        // A missing component reads as 0, so an unsaved key gives Vector3.zero.
        return new Vector3(GetFloat(key + "_x"), GetFloat(key + "_y"), GetFloat(key + "_z"));
    }

    public static bool GetBool(string key, bool defaultValue = false, bool checkIcloud = false, bool onCheckUseHighest = true, bool alwaysReturniCloud = false)
    {
        if (checkIcloud)
        {
            var local = GetBool(key, defaultValue, false, false, false);
            var cloud = Globals.saveManager.GetSavegameItem(key, true);
            if (cloud != null)
            {
                // When present, the cloud Value must be a bool, because any other type makes the
                // cast throw.
                var cloudVal = cloud.Value != null ? (bool)cloud.Value : local;
                if (alwaysReturniCloud)
                    return cloudVal;

                // Highest mode is a logical OR and lowest mode a logical AND: local false with
                // cloud true gives true in the first case and false in the second.
                return onCheckUseHighest ? (cloudVal || local == true ? true : false) : (cloudVal == false || local == false ? false : true);
            }
            return local;
        }
        else
        {
            var savegameItem = Globals.saveManager.GetSavegameItem(key);
            return savegameItem != null ? (bool)savegameItem.Value : defaultValue;
        }
    }

    public static Quaternion GetQuaternion(string key)
    {
        // A missing component reads as 0, so an unsaved key gives an all-zero quaternion, not the
        // identity.
        return new Quaternion(GetFloat(key + "_x"), GetFloat(key + "_y"), GetFloat(key + "_z"), GetFloat(key + "_w"));
    }

    public static Transform GetTransform(string key, Transform trans)
    {
        // The transform passed in is modified and returned. position is set before localPosition,
        // so the saved localPosition is what remains relative to the current parent.
        trans.position = GetVector3(key + "_pos");
        trans.localPosition = GetVector3(key + "_lp");
        trans.localScale = GetVector3(key + "_ls");

        return trans;
    }

    public static DateTime GetDateTime(string key)
    {
        // Presence is judged only by the year key in PlayerPrefs; when it is absent, the zero-tick
        // DateTime is returned.
        if (!HasKey(key + "_y")) return new DateTime(0);

        // Components are passed in constructor order (year, month, day, hour, minute, second,
        // millisecond); a stored value out of range makes the constructor throw.
        return new DateTime(GetInt(key + "_y"), GetInt(key + "_mo"), GetInt(key + "_d"), GetInt(key + "_h"), GetInt(key + "_min"), GetInt(key + "_s"), GetInt(key + "_mil"));
    }

    /// <summary>
    /// Gets the date time.
    /// </summary>
    /// <returns>The date time.</returns>
    /// <param name="key">Key.</param>
    public static DateTime GetDateTime(string key, DateTime emptyValue)
    {
        // Same as the other overload, except the caller chooses what is returned when no year key
        // exists.
        if (!HasKey(key + "_y")) return emptyValue;

        return new DateTime(GetInt(key + "_y"), GetInt(key + "_mo"), GetInt(key + "_d"), GetInt(key + "_h"), GetInt(key + "_min"), GetInt(key + "_s"), GetInt(key + "_mil"));
    }

    public static void DeleteKey(string key)
    {
        // Removes only the exact key, from PlayerPrefs and from both save copies; compound values
        // stored under suffixed keys such as key_x are not reached by this call.
        if (PlayerPrefs.HasKey(key)) PlayerPrefs.DeleteKey(key);
        Globals.saveManager.DeleteSavegameItem(key, true);
        Globals.saveManager.DeleteSavegameItem(key);
    }
    #endregion

    private static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    private static bool HasKeyiCloud(string key)
    {
        return PlayerPrefs.HasKey(key);
    }
}
