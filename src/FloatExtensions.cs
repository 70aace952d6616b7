/*
 * Formats a count of seconds as minutes:seconds, followed by two-digit hundredths inside a
 * rich-text size tag.
 */
using UnityEngine;

public static class FloatExtensions
{
    public static string ToTimerString(this float value,int fractionFontSize = 30)
    {
        // Example: 75.426 gives hundredths 42, minutes 1 and seconds 15, producing
        // "1:15<size=30>.42</size>".
        int secondsFractionnals = (int)(value * 100) % 100;
        string timerText = string.Format("{0}:{1:00}<size=" + fractionFontSize.ToString() + ">.{2}</size>", (int)value / 60, (int)value % 60, ((secondsFractionnals < 10) ? "0" : string.Empty) + secondsFractionnals);
        return timerText;
    }
}
