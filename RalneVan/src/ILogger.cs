/*
 * Logging contract: five message severities plus a threshold level that can be read and set.
 */
namespace RalneVan
{
	public interface ILogger
	{
		LogLevel GetThreshold();
		void SetThreshold(LogLevel level);

		void Verbose(string message);
		void Debug(string message);
		void Info(string message);
		void Warning(string message);
		void Error(string message);
	}
}
