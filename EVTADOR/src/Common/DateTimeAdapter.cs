/*
 * Passes the system clock's Now, UtcNow and Today through the IDateTime interfaces, so code reads
 * the clock only through them.
 */
using System;
using EVTADOR.Common;

namespace EVTADOR.Common
{
	public class DateTimeAdapter : IDateTime, global::Common.IDateTime
	{
		public DateTime Now
		{
			get { return DateTime.Now; }
		}

		public DateTime UtcNow
		{
			get { return DateTime.UtcNow; }
		}

		public DateTime Today
		{
			get { return DateTime.Today; }
		}
	}
}
