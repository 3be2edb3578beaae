/*
 * Analytics logging verbosity values, numbered implicitly from None (0) to All (3).
 */
namespace Analytics
{
  public enum LogLevel
  {
    None,
    CriticalOnly,
    Debug,
    All,
  }
}
