/*
 * Holds one read's messages, parsed rows and channel header error flag; ToString joins the
 * messages one per line, or gives an empty string.
 */
using Atom.Core;

using System;
using System.Collections.Generic;

namespace Atom.IO.LapReportFiles
{
	public class LapReportReadResult
	{
		public IEnumerable<string> ReportMessages { get; init; }

		public IEnumerable<object[]> Data { get; init; }

		public bool ErrorChannelHeaderDetected { get; init; }

		public override string ToString() => ReportMessages.IsNullOrEmpty() ? string.Empty : string.Join(Environment.NewLine, ReportMessages);
	}
}
