/*
 * Formats an int as currency using Registry's currency culture.
 */
using UnityEngine;

public static class IntExtension
{
    public static string toCurrency(this int value) {
        return value.ToString("C", Registry.currencyCultureInfo);
    }
}
