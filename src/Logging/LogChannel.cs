/*
 * Routes plain, formatted and exception log calls to the three delegates given at construction,
 * passing the arguments through unchanged; the delegates are not checked, so a null one fails only
 * when its method is called.
 */
using System;

namespace Core.Logging
{
	public class LogChannel : ILogChannel
	{
		private readonly Action<string> logAction;
		private readonly Action<Exception> logExceptionAction;
		private readonly Action<string, object[]> logFormatAction;

		public LogChannel(Action<string> logAction, Action<string, object[]> logFormatAction, Action<Exception> logExceptionAction)
		{
			this.logAction = logAction;
			this.logFormatAction = logFormatAction;
			this.logExceptionAction = logExceptionAction;
		}

		public void Log(string message)
		{
			logAction(message);
		}
		
		public void LogFormat(string format, params object[] args)
		{
			logFormatAction(format, args);
		}

		public void LogException(Exception exception)
		{
			logExceptionAction(exception);
		}
	}
}
