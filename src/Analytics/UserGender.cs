/*
 * Analytics user gender values; None is the default value 0.
 */
namespace Analytics
{
  public enum UserGender
  {
    None,
    Male,
    Female,
  }
}
