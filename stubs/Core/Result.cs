// Stand-in for the Welririx platform's Result type (Welririx.Core): the outcome of every call,
// a code, a severity and a message. Results add up: the worse severity wins.
using System;

namespace Welririx.Core
{
	public enum ResultSeverity
	{
		None = 0,
		Information = 1,
		Error = 3,
		ERROR = Error,
		Critical = 4
	}

	public class Result
	{
		public static Result Success { get { return new Result(); } }
		public static Result NoDataFound { get { return new Result(100L, ResultSeverity.Information, "No data found"); } }

		public long Code { get; private set; }
		public ResultSeverity Severity { get; private set; }
		public string Message { get; private set; }

		public Result()
		{
			Message = "";
		}

		public Result(long code, ResultSeverity severity, string message)
		{
			Code = code;
			Severity = severity;
			Message = message;
		}

		public Result(object source, long code, ResultSeverity severity, string message) : this(code, severity, message)
		{
		}

		public Result(object source, long code, ResultSeverity severity, string message, Exception e) : this(code, severity, message)
		{
		}

		public static Result Failed(string message)
		{
			return new Result(-1L, ResultSeverity.Error, message);
		}

		/// <summary>Success is a result below error severity whose code is none or "no data found".</summary>
		public bool IsSuccess { get { return Severity < ResultSeverity.Error && (Code == 0L || IsNoDataFound); } }
		public bool HasFailed { get { return !IsSuccess; } }
		public bool IsNoDataFound { get { return Code == 100L; } }

		public static Result operator +(Result a, Result b)
		{
			return b != null && (a == null || b.Severity > a.Severity) ? b : a;
		}

		public void Assert(string message)
		{
			if (HasFailed)
				throw new InvalidOperationException(message + ": " + Message);
		}
	}
}
