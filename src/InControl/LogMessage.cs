/*
 * Log entry pairing text with Info, Warning or Error; as a struct it copies by value.
 */
namespace InControl
{
	public enum LogMessageType
	{
		Info,
		Warning,
		Error
	}


	public struct LogMessage
	{
		public string text;
		public LogMessageType type;
	}
}
