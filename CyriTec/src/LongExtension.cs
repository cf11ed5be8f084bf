/*
 * Formats a long as currency using Registry's currency culture.
 */
using UnityEngine;

public static class LongExtension
{
    public static string toCurrency(this long value) {
        return value.ToString("C", Registry.currencyCultureInfo);
    }
}
