/*
 * Works like DateRange but with optional ends; a null end is treated as the day of
 * DateTime.MinValue when the expanded bounds and NormalizedDateRange are computed.
 */
using System;

namespace EVTADOR.Common
{
	public class NullableDateRange
	{
		public NullableDateRange(DateTime? startDate, DateTime? endDate)
		{
			StartDate = startDate;
			EndDate = endDate;
			// A null StartDate makes GetValueOrDefault yield DateTime.MinValue, so
			// ExpandedStartDate becomes 00:00:00 on that day; a null EndDate likewise gives
			// 23:59:59 on that day.
			ExpandedStartDate = new DateTime(StartDate.GetValueOrDefault().Year, StartDate.GetValueOrDefault().Month,
				StartDate.GetValueOrDefault().Day, 0, 0, 0);
			ExpandedEndDate = new DateTime(EndDate.GetValueOrDefault().Year, EndDate.GetValueOrDefault().Month,
				EndDate.GetValueOrDefault().Day, 23, 59, 59);
		}

		public DateTime? EndDate { get; }
		public DateTime ExpandedEndDate { get; }
		public DateTime ExpandedStartDate { get; }

		/// <summary>
		/// Builds a new DateRange on every access, using the same MinValue substitute for each null
		/// end.
		/// </summary>
		public DateRange NormalizedDateRange => new DateRange(StartDate.GetValueOrDefault(), EndDate.GetValueOrDefault());

		public DateTime? StartDate { get; }
	}
}
