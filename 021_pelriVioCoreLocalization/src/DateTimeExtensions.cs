using System;

namespace pelriVio.Core.Localization;
public static class DateTimeExtensions
{
    /// <summary>
    /// Berechnet für ein Datum und Uhrzeit das Delta der Zeit und gibt einen String zurück mit der Umschreibung.
    /// </summary>
    /// <param name="dateTime">Datum und Zeit</param>
    /// <returns>Liefert String mit der Umschreibung der Zeit im Vergleich zur aktuellen Zeit :Sekunden, Minuten, Stunden, Tage, Monate, Jahre </returns>
    public static string TimeAgo(this System.DateTime dateTime)
    {
        // The delta is measured against local time, so the input is expected to be a local time as
        // well; a future time gives a negative span and falls into the first branch.
        TimeSpan result = DateTime.Now.Subtract(dateTime);

        if (result <= System.TimeSpan.FromSeconds(60))
        {
            // TimeSpan.Seconds is the seconds component, so exactly 60 seconds reads 0 and shows
            // "jetzt", as do 0 and 1 second.
            return result.Seconds > 1 ?
                string.Format(i18n._TR("@note the placeholder!@vor {0} Sekunden"), result.Seconds) : i18n._TR("@time: now@jetzt");
        }
        else if (result <= System.TimeSpan.FromMinutes(60))
        {
            return result.Minutes > 1 ?
                string.Format(i18n._TR("vor {0} Minuten"), result.Minutes) : i18n._TR("vor einer Minute");
        }
        else if (result <= System.TimeSpan.FromHours(24))
        {
            return result.Hours > 1 ?
                string.Format(i18n._TR("vor {0} Stunden"), result.Hours) : i18n._TR("vor einer Stunde");
        }
        else if (result <= System.TimeSpan.FromDays(30))
        {
            return result.Days > 1 ?
                string.Format(i18n._TR("vor {0} Tagen"), result.Days) : i18n._TR("gestern");
        }
        else if (result <= System.TimeSpan.FromDays(365))
        {
            // Months are counted as 30 days, e.g. 95 days gives 3.
            return result.Days > 30 ?
                string.Format(i18n._TR("vor {0} Monaten"), result.Days / 30) : i18n._TR("letzten Monat");
        }
        else
        {
            // Years are counted as 365 days, e.g. 800 days gives 2.
            return result.Days > 365 ?
                string.Format(i18n._TR("vor {0} Jahren"), result.Days / 365) : i18n._TR("letztes Jahr");
        }
    }
}
