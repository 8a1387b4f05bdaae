/// <summary>
/// Statistic identifiers with explicit values 1 to 15, so 0 matches no member and the numbers don't
/// depend on member order.
/// </summary>
public enum Statistics
{
	STAT_FISHES_CAUGHT = 1,
	STAT_COMPETITIONS_PLAYED = 2,
	STAT_COMPETITIONS_WON = 3,
	STAT_MONEY_EARNED  = 4,
	STAT_HOLES_DRILLED = 5,
	STAT_SPECIES_MASK = 6,
	STAT_GEAR_ACQUIRED = 7,
	STAT_BAITS_USED = 8,
	STAT_MONEY_FROM_SELLING = 9,
	STAT_LOST_FISH = 10,
	STAT_FISHES_IN_SINGLE_COMP = 11,
	STAT_SPECIES_COUNT = 12,
	STAT_FISHED_FROM_MAP = 13,
	STAT_NIGHT_WINS = 14,
	STAT_NIGHT_FISHES = 15,
}
