/*
 * Holds two per-session flags, each false until a caller sets it.
 */
using System.Runtime.CompilerServices;

public class OneGameSession
{
	public bool SeenSmallLiveOffer { get; set; }

	public bool ReturnedToMenuAfterFailure { get; set; }
}
