/*
 * Checks Schedule. Each factory's condition string reads back unchanged, and unknown kinds give
 * null. Next for the daily, weekly and monthly kinds lands on the coming matching time after
 * DateTime.Now.
 */
using System;
using pelretix.Apps.TrashKeeperTray;
using Xunit;

namespace pelretix.Tests
{
    public class ScheduleTests
    {
        [Theory]
        [InlineData("daily;7;30")]
        [InlineData("weekly;Monday;3;0")]
        [InlineData("monthly;31;23;30")]
        public void CreateScheduleReadsBackItsCondition(string condition)
        {
            Assert.Equal(condition, Schedule.CreateSchedule(condition).Condition);
        }

        [Fact]
        public void AnUnknownKindGivesNull()
        {
            // "hourly" is not a known kind, and an empty string names no kind at all.
            Assert.Null(Schedule.CreateSchedule("hourly;1;0"));
            Assert.Null(Schedule.CreateSchedule(""));
        }

        [Fact]
        public void NextIsTheComingDailyTime()
        {
            DateTime now = DateTime.Now;
            // Today's run at the hour one hour back has already passed, so Next should be that
            // hour tomorrow, within a day. For example, at 14:20 the 13:00 run comes next day.
            DateTime past = now.AddHours(-1);
            DateTime next = Schedule.CreateDailySchedule(past.Hour, 0).Next;

            Assert.True(next >= now);
            Assert.True(next < now.AddDays(1));
            Assert.Equal(past.Hour, next.Hour);
            Assert.Equal(0, next.Minute);
        }

        [Fact]
        public void NextIsTheComingWeekday()
        {
            DateTime now = DateTime.Now;
            // Today's 00:00 has always passed, so today's weekday gives next week's date, which is
            // still before now plus seven days.
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
            {
                DateTime next = Schedule.CreateWeeklySchedule(day, 0, 0).Next;

                Assert.Equal(day, next.DayOfWeek);
                Assert.True(next >= now);
                Assert.True(next < now.AddDays(7));
            }
        }

        [Fact]
        public void NextIsTheComingMonthlyDayEvenWhereAMonthLacksIt()
        {
            DateTime now = DateTime.Now;
            DateTime yesterday = now.AddDays(-1);
            // Yesterday's day number comes next in the following month, at noon.
            DateTime next = Schedule.CreateMonthlySchedule(yesterday.Day, 12, 0).Next;

            Assert.True(next >= now);
            Assert.Equal(yesterday.Day, next.Day);

            // Day 31 skips the months that have no 31st.
            next = Schedule.CreateMonthlySchedule(31, 0, 0).Next;
            Assert.Equal(31, next.Day);
            Assert.True(next >= now);
            // From any date a 31st is at most two months away, because no two months in a row both
            // lack one.
            Assert.True(next < now.AddMonths(2));
        }
    }
}
