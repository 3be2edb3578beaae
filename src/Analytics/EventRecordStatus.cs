/*
 * Analytics event-recording outcome values, from Failed (0) to LoggingDelayed (5).
 */
namespace Analytics
{
  public enum EventRecordStatus
  {
    Failed,
    Recorded,
    UniqueCountExceeded,
    ParamsCountExceeded,
    LogCountExceeded,
    LoggingDelayed,
  }
}
