// Stand-in for the engine's ad SDK (UnityEngine.Advertisements), not the SDK itself: no network and
// no video player, with only the members that the game calls.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool isInitialized = false;

		/// <summary>
		/// What Show reports; only a test's own call sets it to anything but Finished.
		/// </summary>
		public static ShowResult resultToShow = ShowResult.Finished;

		public static void Initialize(string gameId)
		{
			isInitialized = true;
		}

		/// <summary>
		/// A video is ready once the SDK is initialised and not before.
		/// </summary>
		public static bool IsReady()
		{
			return isInitialized;
		}

		public static void Show(ShowOptions options)
		{
			options.resultCallback(resultToShow);
		}
	}
}
