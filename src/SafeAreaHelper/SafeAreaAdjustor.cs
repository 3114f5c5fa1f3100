/*
 * Shifts or resizes a RectTransform once, at Awake, so that it clears the screen insets reported
 * by ScreenHelper. Awake reads the cached safe area and turns it into top/bottom and left/right
 * inset widths. It then hands each axis whose adjustment type is not None to that axis's method.
 * Each axis method decides whether the element sits nearer the low or the high screen edge. It
 * then moves, grows or shrinks the element by that side's inset, using the pivot to keep the
 * opposite edge in place.
 */
using UnityEngine;

namespace SafeAreaHelper
{

	/// <summary>
	/// Adjust this rectransfomr according to mobile safe areas (notches)
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class SafeAreaAdjustor : MonoBehaviour
	{
		/// <summary>
		/// How one axis reacts to its insets: Move shifts the element away from the nearer edge,
		/// Strech grows it by that edge's inset, ShrinkOneSide trims that inset, ShrinkBothSides
		/// trims both insets, and None leaves the axis alone.
		/// </summary>
		public enum AdjustmentType
		{
			None,
			Strech,
			ShrinkOneSide,
			ShrinkBothSides,
			Move
		}

		/// <summary>
		/// When set, both vertical insets are replaced by the larger one before adjusting, e.g. Top
		/// 80 and Bottom 30 both become 80.
		/// </summary>
		[SerializeField] bool ForceYSymetricalAdjustment;
		[SerializeField] AdjustmentType VerticalAdjustment;
		[SerializeField] bool ForceXSymetricalAdjustment;
		[SerializeField] AdjustmentType HorizontalAdjustment;

		/// <summary>
		/// Assigned in Awake only after insets are found, so the axis methods rely on Awake having
		/// set it first.
		/// </summary>
		RectTransform MyTransform;

		void Awake()
		{

			// With no insets there is nothing to adjust, and the RectTransform is not even looked
			// up.
			if (!ScreenHelper.IsAnyAdjustmentNeeded)
			{
				return;
			}

			MyTransform = GetComponent<RectTransform>();

			Rect rSafeArea = ScreenHelper.SafeArea;

			if (VerticalAdjustment != AdjustmentType.None)
			{
				if (rSafeArea.yMin > 0 || rSafeArea.yMax < Screen.height)
				{
					// ScreenHelper stores the top inset as the rect's y, so yMin is the top inset
					// and Screen.height - yMax is the bottom one.
					PerformVerticalAdjustment(rSafeArea.yMin, Screen.height - rSafeArea.yMax);
				}
			}

			if (HorizontalAdjustment != AdjustmentType.None)
			{
				if (rSafeArea.xMin > 0 || rSafeArea.xMax < Screen.width)
				{
					PerformHorizontalAdjustment(rSafeArea.xMin, Screen.width - rSafeArea.xMax);
				}
			}

		}

		private void PerformVerticalAdjustment(float Top, float Bottom)
		{
			if (ForceYSymetricalAdjustment)
			{
				Top = Bottom = Mathf.Max(Top, Bottom);
			}

			// These estimates only decide which edge is nearer: with bottom anchors,
			// anchoredPosition.y 20, sizeDelta.y 100 and a 1000-pixel screen they give 20 and 100,
			// and 20 < 900 picks the bottom edge.
			float fMinY = MyTransform.anchorMin.y * Screen.height + MyTransform.anchoredPosition.y;
			float fMaxY = MyTransform.anchorMax.y * Screen.height + MyTransform.sizeDelta.y;
			float pivot = MyTransform.pivot.y;

			if (VerticalAdjustment == AdjustmentType.Move)
			{

				if (fMinY < Screen.height - fMaxY)
				{
					MyTransform.anchoredPosition += new Vector2(0, Bottom);
				}
				else
				{
					MyTransform.anchoredPosition += new Vector2(0, -Top);
				}

			}
			else if (VerticalAdjustment == AdjustmentType.Strech)
			{
				Vector2 vSizeDelta = MyTransform.sizeDelta;

				if (fMinY < Screen.height - fMaxY)
				{
					vSizeDelta.y += Bottom;
					// The position shift is scaled by the pivot, so the edge away from the inset
					// stays put while the size changes.
					MyTransform.anchoredPosition += new Vector2(0, -Bottom * (1f - pivot));
				}
				else
				{
					vSizeDelta.y += Top;
					// Moving by Top * pivot while the height grows by Top keeps the bottom edge
					// fixed and pushes the top edge up by the full inset.
					MyTransform.anchoredPosition += new Vector2(0, Top * pivot);
				}

				MyTransform.sizeDelta = vSizeDelta;
			}
			else if (VerticalAdjustment == AdjustmentType.ShrinkOneSide)
			{
				Vector2 vSizeDelta = MyTransform.sizeDelta;

				if (fMinY < Screen.height - fMaxY)
				{
					vSizeDelta.y -= Bottom;
					// With pivot 0.5 and Bottom 40 the height drops 40 and the position rises 20,
					// so the bottom edge rises 40 and the top edge stays.
					MyTransform.anchoredPosition += new Vector2(0, Bottom * (1f - pivot));
				}
				else
				{
					vSizeDelta.y -= Top;
					MyTransform.anchoredPosition += new Vector2(0, -Top * pivot);
				}

				MyTransform.sizeDelta = vSizeDelta;
			}
			else if (VerticalAdjustment == AdjustmentType.ShrinkBothSides)
			{

				Vector2 vSizeDelta = MyTransform.sizeDelta;
				vSizeDelta.y -= (Top + Bottom);
				MyTransform.sizeDelta = vSizeDelta;

				// With pivot 0.5, Top 40 and Bottom 20 the height drops 60 and the position moves
				// down 10, leaving the bottom edge 20 higher and the top edge 40 lower.
				MyTransform.anchoredPosition += new Vector2(0, (Bottom - Top) * pivot);
			}

		}

		private void PerformHorizontalAdjustment(float Left, float Right)
		{
			if (ForceXSymetricalAdjustment)
			{
				Left = Right = Mathf.Max(Left, Right);
			}

			// fOffset shifts both horizontal estimates by the gap between the local and world x
			// position.
			float fOffset = MyTransform.localPosition.x - MyTransform.position.x;
			float fMinX = (MyTransform.anchorMin.x * Screen.width) + MyTransform.anchoredPosition.x + fOffset;
			float fMaxX = (MyTransform.anchorMax.x * Screen.width) + MyTransform.sizeDelta.x + fOffset;
			float pivot = MyTransform.pivot.x;

			if (HorizontalAdjustment == AdjustmentType.Move)
			{
				if (fMinX < Screen.width - fMaxX)
				{
					MyTransform.anchoredPosition += new Vector2(Left, 0);
				}
				else
				{
					MyTransform.anchoredPosition += new Vector2(-Right, 0);
				}

			}
			else if (HorizontalAdjustment == AdjustmentType.Strech)
			{
				Vector2 vSizeDelta = MyTransform.sizeDelta;

				if (fMinX < Screen.width - fMaxX)
				{
					vSizeDelta.x += Left;
					MyTransform.anchoredPosition += new Vector2(Left * pivot, 0);
				}
				else
				{
					vSizeDelta.x += Right;
					MyTransform.anchoredPosition += new Vector2(-Right * pivot, 0);
				}

				MyTransform.sizeDelta = vSizeDelta;
			}
			else if (HorizontalAdjustment == AdjustmentType.ShrinkOneSide)
			{
				Vector2 vSizeDelta = MyTransform.sizeDelta;

				if (fMinX < Screen.width - fMaxX)
				{
					vSizeDelta.x -= Left;
					MyTransform.anchoredPosition += new Vector2(Left * pivot, 0);
				}
				else
				{
					vSizeDelta.x -= Right;
					MyTransform.anchoredPosition += new Vector2(-Right * pivot, 0);
				}

				MyTransform.sizeDelta = vSizeDelta;

			}
			else if (HorizontalAdjustment == AdjustmentType.ShrinkBothSides)
			{
				Vector2 vSizeDelta = MyTransform.sizeDelta;
				vSizeDelta.x -= (Left + Right);
				// With pivot 0.5, Left 40 and Right 20 the position moves right 10 while the width
				// drops 60, so the left edge moves in 40 and the right edge 20.
				MyTransform.anchoredPosition += new Vector2((Left - Right) * pivot, 0);
				MyTransform.sizeDelta = vSizeDelta;
			}

		}

	}

}
