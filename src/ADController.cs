using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Callback types for ad results; a failure passes a message string.
/// </summary>
public delegate void ADSuccessDelegate();
public delegate void ADFailDelegate(string failMessage);

/// <summary>
/// The game's glue over the engine's ad SDK: initialisation, readiness and one video with its result.
/// </summary>
public class AdvertisementController
{
	public static void initAdvertisement(string androidGameId, string iosGameId)
	{
#if UNITY_IOS
		Advertisement.Initialize( iosGameId );
#else
		Advertisement.Initialize( androidGameId );
#endif
	}

	public static bool isVideoReady()
	{
		return Advertisement.IsReady();
	}

	/// <summary>
	/// A finished video calls success; a skipped or failed one calls fail with the result's name.
	/// </summary>
	public static void showVideo(ADSuccessDelegate success, ADFailDelegate fail)
	{
		ShowOptions options = new ShowOptions();
		options.resultCallback = delegate ( ShowResult result )
		{
			if ( result == ShowResult.Finished )
			{
				success();
			}
			else
			{
				fail( result.ToString() );
			}
		};
		Advertisement.Show( options );
	}
}
