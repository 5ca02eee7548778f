/*
 * Formats money-style amounts as invariant-culture strings with optional K, M or B shortening,
 * clones a prefab under a parent while keeping its local placement, and reads a DateTime as UTC to
 * give local time. The three helpers are independent statics and share no state.
 */
using System;
using System.Globalization;
using UnityEngine;

public static class Util
{
    public enum DecimalFormat
    {
        NoDecimals,
        OptionalDecimals,
        ShowDecimals,
        NoDecimalsOverMillion
    }

    /// <summary>
    /// Thousands-separated amount. shorten writes millions and billions as M and B,
    /// shortenThousands also thousands as K; e.g. (1500, true, true, OptionalDecimals) is "1.5K",
    /// (4.99, false, false, ShowDecimals) is "4.99".
    /// </summary>
    public static string CreditFormat(double value, bool shorten = false, bool shortenThousands = false, DecimalFormat format = DecimalFormat.NoDecimals)
    {
        string suffix = string.Empty;
        // Math.Abs lets negative amounts pick the same suffix and decimal rule as positive ones.
        double size = Math.Abs(value);
        if(format == DecimalFormat.NoDecimalsOverMillion)
        {
            // This is decided on the size before shortening. For example, 2,500,000 with shorten
            // becomes NoDecimals, so 2.5 is truncated and shows as "2M". 999,999.5 keeps
            // OptionalDecimals and shows as "999,999.5".
            format = size >= 1000000 ? DecimalFormat.NoDecimals : DecimalFormat.OptionalDecimals;
        }
        // The thresholds are checked from largest to smallest. shortenThousands has an effect only
        // when shorten is also set.
        if(shorten && size >= 1000000000)
        {
            value /= 1000000000;
            suffix = "B";
        }
        else if(shorten && size >= 1000000)
        {
            value /= 1000000;
            suffix = "M";
        }
        else if(shorten && shortenThousands && size >= 1000)
        {
            value /= 1000;
            suffix = "K";
        }

        string pattern = "#,##0.##";
        if(format == DecimalFormat.ShowDecimals)
        {
            pattern = "#,##0.00";
        }
        else if(format == DecimalFormat.NoDecimals)
        {
            pattern = "#,##0";
            // The value is truncated toward zero because the pattern alone would round. For
            // example, 1,900 shortened to thousands gives 1.9, which shows as "1K", not "2K".
            value = Math.Truncate(value);
        }
        // Invariant culture keeps "," as the group separator and "." as the decimal point,
        // whatever the device's locale.
        return value.ToString(pattern, CultureInfo.InvariantCulture) + suffix;
    }

    /// <summary>
    /// Clones the prefab under parent, keeping the prefab's local placement.
    /// </summary>
    public static GameObject InstantiateOnParent(GameObject prefab, Transform parent)
    {
        GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
        // Setting transform.parent keeps the clone's world placement. The prefab's local position,
        // rotation and scale are therefore copied afterwards so the clone sits under parent as the
        // prefab sat under its own parent.
        go.transform.parent = parent;
        go.transform.localPosition = prefab.transform.localPosition;
        go.transform.localRotation = prefab.transform.localRotation;
        go.transform.localScale = prefab.transform.localScale;
        return go;
    }

    public static DateTime ConvertToLocal(DateTime utc)
    {
        // SpecifyKind relabels the value as UTC without shifting its ticks. A Local or Unspecified
        // input is therefore taken as UTC before ToLocalTime converts it.
        return DateTime.SpecifyKind(utc, DateTimeKind.Utc).ToLocalTime();
    }
}
