/*
 * How a fish fight ended, with the numbers of PlayerFishingLogic's result constants. Struggle is
 * the fish too big for the hole (HOLE_TOO_SMALL).
 */
public enum FishingResult
{
	PulledUp = PlayerFishingLogic.NO_FISH,
	GotFish = PlayerFishingLogic.GOT_FISH,
	FishGotAway = PlayerFishingLogic.FISH_GOT_AWAY,
	Struggle = PlayerFishingLogic.HOLE_TOO_SMALL,
	LineBroke = PlayerFishingLogic.LINE_BROKE
}
