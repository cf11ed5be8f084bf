/*
 * Formats a float as currency using Registry's currency culture.
 */
using UnityEngine;

public static class FloatExtension
{
    public static string toCurrency(this float value) {
        return value.ToString("C", Registry.currencyCultureInfo);
    }
}
