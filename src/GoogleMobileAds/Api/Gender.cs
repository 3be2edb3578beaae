/*
 * Ad-request gender values; Unknown is the default value 0.
 */
namespace GoogleMobileAds.Api
{
  public enum Gender
  {
    Unknown,
    Male,
    Female,
  }
}
