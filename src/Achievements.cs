/*
 * The achievements, named as the store's achievement API names them. Each value equals its index.
 */
public enum Achievements
{
	ACH_DRILL_1000,
	ACH_COMPETITION_BIGGEST,
	ACH_THE_LAST_STAND,
	ACH_MARATHON_FISHING,
	ACH_GEAR_PCS,
	ACH_CATCH_FIRST,
	ACH_2KG_WHITEFISH,
	ACH_EPIC_FISH,
	ACH_PERFECT_TOURNAMENT,
	ACH_FISH_MACHINA
}
