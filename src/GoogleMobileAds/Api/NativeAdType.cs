namespace GoogleMobileAds.Api
{
  /// <summary>
  /// Represents a type of native ad.
  /// </summary>
  public enum NativeAdType
  {
    /// <summary>
    /// The only member, so it is also the default value.
    /// </summary>
    CustomTemplate,
  }
}
