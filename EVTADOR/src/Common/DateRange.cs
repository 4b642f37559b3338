/*
 * Holds a start and end date plus day-widened copies: the start moved to 00:00:00 and the end
 * moved to 23:59:59 of their own days.
 */
using System;

namespace EVTADOR.Common
{
	public class DateRange
	{
		public DateRange(DateTime startDate, DateTime endDate)
		{
			StartDate = startDate;
			EndDate = endDate;
			// The time of day is dropped, so a start at 14:30 expands to 00:00:00 that day; the
			// new values have Kind Unspecified.
			ExpandedStartDate = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, 0, 0, 0);
			ExpandedEndDate = new DateTime(EndDate.Year, EndDate.Month, EndDate.Day, 23, 59, 59);
		}

		public DateTime EndDate { get; }
		public DateTime ExpandedEndDate { get; }
		public DateTime ExpandedStartDate { get; }
		public DateTime StartDate { get; }
	}
}
