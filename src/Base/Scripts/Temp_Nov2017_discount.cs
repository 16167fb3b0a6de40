using System;

// The seasonal discount weeks of the paid edition: the Black Friday week and the winter holidays.
public static class Temp_Nov2017_discount
{
    public static bool CheckDiscountsWeek()
    {
        return CheckDiscountsWeek(DateTime.Now);
    }

    public static bool CheckDiscountsWeek(DateTime now)
    {
        DateTime day = now.Date;

        // Black Friday: the day after the fourth Thursday of November, for a week
        DateTime firstNov = new DateTime(day.Year, 11, 1);
        int toThursday = ((int)DayOfWeek.Thursday - (int)firstNov.DayOfWeek + 7) % 7;
        DateTime blackFriday = firstNov.AddDays(toThursday + 21 + 1);
        if (day >= blackFriday && day < blackFriday.AddDays(7))
            return true;

        // winter holidays: 20 December to 5 January
        return (day.Month == 12 && day.Day >= 20) || (day.Month == 1 && day.Day <= 5);
    }
}
