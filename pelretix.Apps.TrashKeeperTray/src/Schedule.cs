/*
 * Holds one recurring time: daily, weekly on a weekday, or monthly on a day number. It converts to
 * and from a semicolon-separated condition such as "weekly;Monday;3;0". CreateSchedule matches the
 * kind case-insensitively and returns null for an empty string or an unknown kind, while Condition
 * writes the lowercase form back, so the two round-trip. Next computes the first matching time not
 * before the current moment each time it is read.
 */
using System;

namespace pelretix.Apps.TrashKeeperTray
{
  class Schedule
  {
    private ScheduleType _type;
    private int _day;
    private int _hour;
    private int _minutes;
    private System.DayOfWeek _dayOfWeek;

    private Schedule(ScheduleType type)
    {
      _type = type;
    }
    public static Schedule CreateDailySchedule(int hour, int minutes)
    {
      return new Schedule(ScheduleType.Daily) { _hour = hour, _minutes = minutes };
    }
    public static Schedule CreateWeeklySchedule(System.DayOfWeek dayOfWeek, int hour, int minutes)
    {
      return new Schedule(ScheduleType.Weekly) { _dayOfWeek = dayOfWeek, _hour = hour, _minutes = minutes };
    }
    public static Schedule CreateMonthlySchedule(int day, int hour, int minutes)
    {
      return new Schedule(ScheduleType.Monthly) { _day = day, _hour = hour, _minutes = minutes };
    }
    public static Schedule CreateSchedule(string scheduleCondition)
    {
      Schedule schedule = null;
      if (!string.IsNullOrEmpty(scheduleCondition))
      {
        // Parts after the kind are read by position. A missing part raises an index error, a
        // non-numeric one a FormatException, and Enum.Parse matches the weekday name
        // case-sensitively.
        string[] parts = scheduleCondition.Split(';');
        switch (parts[0].ToUpper())
        {
          case "DAILY":
            schedule = CreateDailySchedule(Convert.ToInt32(parts[1]), Convert.ToInt32(parts[2]));
            break;
          case "WEEKLY":
            schedule = CreateWeeklySchedule((DayOfWeek)Enum.Parse(typeof(DayOfWeek), parts[1]), Convert.ToInt32(parts[2]), Convert.ToInt32(parts[3]));
            break;
          case "MONTHLY":
            schedule = CreateMonthlySchedule(Convert.ToInt32(parts[1]), Convert.ToInt32(parts[2]), Convert.ToInt32(parts[3]));
            break;
        }
      }
      return schedule;
    }
    public ScheduleType Type
    {
      get { return _type; }
    }
    public int Hour
    {
      get { return _hour; }
    }
    public int Minutes
    {
      get { return _minutes; }
    }
    public int Day
    {
      get { return _day; }
    }
    public DayOfWeek DayOfWeek
    {
      get { return _dayOfWeek; }
    }
    public string Condition
    {
      get
      {
        string condition = null;
        switch (_type)
        {
          case ScheduleType.Daily:
            condition = string.Format("daily;{0};{1}", _hour, _minutes);
            break;
          case ScheduleType.Weekly:
            condition = string.Format("weekly;{0};{1};{2}", _dayOfWeek.ToString(), _hour, _minutes);
            break;
          case ScheduleType.Monthly:
            condition = string.Format("monthly;{0};{1};{2}", _day, _hour, _minutes);
            break;
        }
        return condition;
      }
    }
    public DateTime Next
    {
      get
      {
        DateTime now = DateTime.Now;
        DateTime next = now;
        switch (_type)
        {
          case ScheduleType.Daily:
            next = new DateTime(now.Year, now.Month, now.Day, _hour, _minutes, 0);
            // Starts from today at the set time and adds days while it is in the past. For 3:00,
            // reading at 10:00 gives tomorrow and reading at 2:00 gives today.
            while (next < now)
            {
              next = next.AddDays(1);
            }
            break;
          case ScheduleType.Weekly:
            next = new DateTime(now.Year, now.Month, now.Day, _hour, _minutes, 0);
            // Shifts to the set weekday within the current week, possibly backwards. For Monday
            // read on a Thursday the offset is 1 - 4 = -3 days, which is past, so one 7-day step
            // gives next Monday.
            next = next.AddDays((int)_dayOfWeek - (int)now.DayOfWeek);
            while (next < now)
            {
              next = next.AddDays(7);
            }
            break;
          case ScheduleType.Monthly:
            // A month too short for the day throws and moves now itself forward: day 31 read on 10
            // April becomes 10 May, and 31 May is used.
            while (true)
            {
              try
              {
                next = new DateTime(now.Year, now.Month, _day, _hour, _minutes, 0);
              }
              catch (ArgumentOutOfRangeException)
              {
                now = now.AddMonths(1);
                continue;
              }
              break;
            }
            // E.g. day 5 when today is the 20th becomes the 5th of the following month. Months
            // are counted from the first occurrence, because AddMonths turns the 31st into the
            // last day of a shorter month; such a month is skipped.
            DateTime first = next;
            for (int months = 1; next < now || next.Day != _day; months++)
            {
              next = first.AddMonths(months);
            }
            break;
        }
        return next;
      }
    }
  }
}
