/*
 * Holds one schedule condition and decides whether a date, with an optional time of day, matches
 * it. IsActive runs its filters in a fixed order: exact month, day and weekday, then month, day
 * and weekday ranges, then the date range, and last the time range. The first filter that fails
 * ends the check. Type decides the sign of the answer: with IN_TARGET a match gives true and a
 * miss false, and any other Type value inverts both. Fields are filled through Load, which the
 * constructor calls with a dynamic record whose numbers arrive as decimals.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
    class ScheduleCondition
    {
        /// <summary>
        /// Values of Type: IN_TARGET keeps matching dates (IsActive's Type 0), DEFAULT inverts.
        /// </summary>
        internal static class ScheduleConditionType
        {
            internal const int IN_TARGET = 0;
            internal const int DEFAULT = 1;
        }

        public long IdScheduleCondition { get; internal set; }
        public long IdSchedule { get; internal set; }
        public int Type { get; set; }
        /// <summary>
        /// DateStart and DateFinish are compared with the whole date passed to IsActive, its time
        /// of day included.
        /// </summary>
        public DateTime? DateStart { get; set; }
        public DateTime? DateFinish { get; set; }
        /// <summary>
        /// Only the hour and minute of TimeStart and TimeFinish are used; their date and seconds
        /// are dropped in IsActive.
        /// </summary>
        public DateTime? TimeStart { get; set; }
        public DateTime? TimeFinish { get; set; }
        public int Month { get; set; }
        public int MonthStart { get; set; }
        public int MonthFinish { get; set; }
        public int MonthDay { get; set; }
        public int MonthDayStart { get; set; }
        public int MonthDayFinish { get; set; }
        public int WeekDay { get; set; }
        public int WeekDayStart { get; set; }
        public int WeekDayFinish { get; set; }

        /// <summary>
        /// These members hide Object's members from editor completion and forward to the base
        /// behaviour.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new string ToString()
        {
            return base.ToString();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool Equals(object objA, object objB)
        {
            return object.Equals(objA, objB);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool ReferenceEquals(object objA, object objB)
        {
            // Both operands are typed object, so == compares references here.
            return objA == objB;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new int GetHashCode()
        {
            return base.GetHashCode();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new Type GetType()
        {
            return base.GetType();
        }

        internal bool IsActive(DateTime fecha, DateTime? hora)
        {
            bool bRetorno = (this.Type == ScheduleConditionType.IN_TARGET);
            // DayOfWeek runs from Sunday = 0 to Saturday = 6. Moving Sunday to 7 gives a Monday =
            // 1 to Sunday = 7 scale, which the weekday checks below rely on.
            int nDiaVar = Convert.ToInt32(fecha.DayOfWeek);
            if (nDiaVar == 0) nDiaVar = 7;

            // A Month or MonthDay of zero or less means no filter. For WeekDay, only -1 means no
            // filter, and 0 is read as Sunday (7) as for the weekday range below.
            if ((this.Month > 0) && (fecha.Month != this.Month))
                return !bRetorno;

            if ((this.MonthDay > 0) && (fecha.Day != this.MonthDay))
                return !bRetorno;

            if ((this.WeekDay != -1) && (nDiaVar != ((this.WeekDay == 0) ? 7 : this.WeekDay)))
                return !bRetorno;

            if (NotEnRango(fecha.Month, this.MonthStart, this.MonthFinish))
                return !bRetorno;

            if (NotEnRango(fecha.Day, this.MonthDayStart, this.MonthDayFinish))
                return !bRetorno;

            // A zero bound is also read as Sunday. For example, start 5 and finish 0 become 5..7,
            // which is Friday through Sunday.
            if (NotEnRango(nDiaVar, (this.WeekDayStart == 0) ? 7 : this.WeekDayStart, (this.WeekDayFinish == 0) ? 7 : this.WeekDayFinish))
                return !bRetorno;

            if (NotEnRango(fecha, this.DateStart, this.DateFinish))
                return !bRetorno;

            // Without a time of day, a date that passed every check above is a full match.
            if (!hora.HasValue)
                return bRetorno;

            // The time and both bounds are placed on today's date, so only the time of day is
            // compared. hVar keeps its seconds but the bounds have none: 17:30:45 against a
            // TimeFinish of 17:30 is past the finish and falls out of range.
            DateTime hVar = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, hora.Value.Hour, hora.Value.Minute, hora.Value.Second);

            DateTime? TimeStart = null;
            DateTime? TimeFinish = null;

            if (this.TimeStart != null)
                TimeStart = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, ((DateTime)this.TimeStart).Hour, ((DateTime)this.TimeStart).Minute, 0);

            if (this.TimeFinish != null)
                TimeFinish = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, ((DateTime)this.TimeFinish).Hour, ((DateTime)this.TimeFinish).Minute, 0);

            if (NotEnRango(hVar, TimeStart, TimeFinish))
                return !bRetorno;

            return bRetorno;
        }

        /// <summary>
        /// Returns true when a lies outside [ini, fin]. If both bounds are zero or less, there is
        /// no filter. When ini &gt; fin the range wraps: with 11 and 2, months 12 and 1 pass, and 5
        /// fails because 5 &lt; 11 and 5 &gt; 2. If only ini is set, say 3 and 0, a wrap results in
        /// which values from 3 up, and values of 0 or less, pass.
        /// </summary>
        private bool NotEnRango(int a, int ini, int fin)
        {
            if ((ini > 0) || (fin > 0))
            {
                if (ini <= fin)
                {
                    if ((a < ini) || (a > fin))
                        return true;
                }
                else
                {
                    if ((a < ini) && (a > fin))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// This overload follows the same rules with nullable bounds. Lifted comparisons against
        /// null are false, so a null bound leaves only the other one in force.
        /// </summary>
        private bool NotEnRango(DateTime a, DateTime? ini, DateTime? fin)
        {
            if ((ini != null) || (fin != null))
            {
                // This branch runs when both bounds are set and ordered, or when either one is
                // null.
                if ((ini <= fin) || (fin == null) || (ini == null))
                {
                    if ((a < ini) || (a > fin))
                        return true;
                }
                else if ((ini > fin) || (ini == null))
                {
                    if ((a < ini) && (a > fin))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// With null, every field keeps its default. Type 0 is IN_TARGET, and WeekDay 0 is read by
        /// IsActive as a Sunday filter.
        /// </summary>
        internal ScheduleCondition(dynamic schedulecondition)
        {
            if (schedulecondition != null)
                Load(schedulecondition);
        }

        internal void Load(decimal idScheduleCondition, decimal idSchedule, decimal type, DateTime? dateStart, DateTime? dateFinish, DateTime? timeStart, DateTime? timeFinish, decimal month, decimal monthStart, decimal monthFinish, decimal monthDay, decimal monthDayStart, decimal monthDayFinish, decimal weekDay, decimal weekDayStart, decimal weekDayFinish)
        {
            // Explicit decimal casts drop any fraction and throw OverflowException when the value
            // is out of range for long or int.
            this.IdScheduleCondition = (long)idScheduleCondition;
            this.IdSchedule = (long)idSchedule;
            this.Type = (int)type;
            this.DateStart = dateStart;
            this.DateFinish = dateFinish;
            this.TimeStart = timeStart;
            this.TimeFinish = timeFinish;
            this.Month = (int)month;
            this.MonthStart = (int)monthStart;
            this.MonthFinish = (int)monthFinish;
            this.MonthDay = (int)monthDay;
            this.MonthDayStart = (int)monthDayStart;
            this.MonthDayFinish = (int)monthDayFinish;
            this.WeekDay = (int)weekDay;
            this.WeekDayStart = (int)weekDayStart;
            this.WeekDayFinish = (int)weekDayFinish;
        }

        internal void Load(dynamic schedulecondition)
        {
            // Each date or time field is passed on only when its runtime type name is
            // System.DateTime, compared without regard to case. A value of any other type becomes
            // null, which removes that bound. Because the record is dynamic, the call to the
            // decimal overload is resolved at runtime against the actual field types.
            if (schedulecondition != null)
                Load(schedulecondition.idScheduleCondition,
                    schedulecondition.idSchedule,
                    schedulecondition.Type,
                    (DateTime?)((String.Compare(schedulecondition.DateStart.GetType().ToString(), "System.DateTime", true) == 0) ? schedulecondition.DateStart : null),
                    (DateTime?)((String.Compare(schedulecondition.DateFinish.GetType().ToString(), "System.DateTime", true) == 0) ? schedulecondition.DateFinish : null),
                    (DateTime?)((String.Compare(schedulecondition.TimeStart.GetType().ToString(), "System.DateTime", true) == 0) ? schedulecondition.TimeStart : null),
                    (DateTime?)((String.Compare(schedulecondition.TimeFinish.GetType().ToString(), "System.DateTime", true) == 0) ? schedulecondition.TimeFinish : null),
                    schedulecondition.Month,
                    schedulecondition.MonthStart,
                    schedulecondition.MonthFinish,
                    schedulecondition.MonthDay,
                    schedulecondition.MonthDayStart,
                    schedulecondition.MonthDayFinish,
                    schedulecondition.WeekDay,
                    schedulecondition.WeekDayStart,
                    schedulecondition.WeekDayFinish);
        }
    }
}
