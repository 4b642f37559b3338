/*
 * Abstracts reading the current local time, local date and UTC time.
 */
using System;

namespace EVTADOR.Common
{
	public interface IDateTime
	{
		DateTime Now { get; }
		DateTime Today { get; }
		DateTime UtcNow { get; }
	}
}
