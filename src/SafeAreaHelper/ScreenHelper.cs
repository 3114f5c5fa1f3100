/*
 * Computes screen insets once per orientation and exposes them as a safe-area rect plus a flag
 * saying whether any inset is non-zero. Both properties refill the cache when it is empty or the
 * orientation has changed.
 */
using UnityEngine;

namespace SafeAreaHelper
{

	/// <summary>
	/// http://docs.unity3d.com/ScriptReference/Screen-safeArea.html
	/// </summary>
	public static class ScreenHelper
	{

		#region API

		public static Rect SafeArea
		{
			get
			{
				if (!IsSafeAreaCached())
				{
					CacheSafeArea();
				}

				return CachedSafeArea;
			}
		}

		public static bool IsAnyAdjustmentNeeded
		{
			get
			{
				if (!IsSafeAreaCached())
				{
					CacheSafeArea();
				}

				return NeedsToAdjust;
			}
		}

		#endregion


		// CACHE

		private static bool IsCached = false;
		private static ScreenOrientation CachedSafeAreaOrientation;
		private static Rect CachedSafeArea;
		private static bool NeedsToAdjust;

		private static bool IsSafeAreaCached()
		{
			return IsCached && CachedSafeAreaOrientation == Screen.orientation;
		}

		private static void CacheSafeArea()
		{
			int iLeft;
			int iRight;
			int iTop;
			int iBottom;

			SafeAreaHelper_GetSafeAreaInsets(out iLeft, out iRight, out iTop, out iBottom);

			// x and y hold the left and top insets, so a top inset of 80 and a bottom inset of 40
			// on a 1080x2340 screen give Rect(0, 80, 1080, 2220).
			CachedSafeArea = new Rect(iLeft, iTop, Screen.width - iLeft - iRight, Screen.height - iTop - iBottom);
			CachedSafeAreaOrientation = Screen.orientation;

			NeedsToAdjust = iLeft != 0 || iRight != 0 || iTop != 0 || iBottom != 0;

			IsCached = true;
		}

		/// <summary>
		/// Sets all four insets to zero, so NeedsToAdjust ends up false.
		/// </summary>
		private static void SafeAreaHelper_GetSafeAreaInsets(out int left, out int right, out int top, out int bottom)
		{
			left = 0;
			right = 0;
			top = 0;
			bottom = 0;
		}

	}

}
