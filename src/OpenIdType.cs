using UnityEngine;

/// <summary>
/// Account-type identifiers.
/// </summary>
public class OpenIdType
{
	/// <summary>
	/// The GAMECENTER.
	/// </summary>
	public const string GAMECENTER = "gamecenter";

	/// <summary>
	/// The FACEBOOK.
	/// </summary>
	public const string FACEBOOK = "facebook";

	/// <summary>
	/// The GOOGLEPLAY.
	/// </summary>
	public const string GOOGLEPLAY = "googleplay";
}
