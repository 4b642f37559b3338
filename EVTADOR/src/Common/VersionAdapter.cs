/*
 * Wraps a System.Version and exposes its parts and its text through IVersion by forwarding each
 * member.
 */
using System;
using EVTADOR.Common;

namespace EVTADOR.Common
{
	public class VersionAdapter : IVersion
	{
		private readonly Version m_version;

		/// <summary>
		/// The version must not be null, because every member dereferences it.
		/// </summary>
		public VersionAdapter(Version version)
		{
			m_version = version;
		}

		public int Major
		{
			get { return m_version.Major; }
		}

		public int Minor
		{
			get { return m_version.Minor; }
		}

		/// <summary>
		/// System.Version reports -1 for Build and Revision when they were not set, and its
		/// ToString then leaves them out.
		/// </summary>
		public int Build
		{
			get { return m_version.Build; }
		}

		public int Revision
		{
			get { return m_version.Revision; }
		}

		public override string ToString()
		{
			return m_version.ToString();
		}
	}
}
