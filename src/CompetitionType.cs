/*
 * The competition rules a game can be played by. The values index CompetitionSetup's translated
 * names; the first COMPETITION_TYPES_AMOUNT are offered in the game setup. Free (1) is free
 * fishing without a time limit; Team is not offered.
 */
public enum CompetitionType
{
	Total_Weight,
	Free,
	Total_Amount,
	Biggest_Fish,
	Three_Biggest,
	Most_Species,
	Only_Perch,
	Only_Perch_Quantity,
	Only_Pike,
	Only_Pike_Quantity,
	Only_Ruffe_Quantity,
	Only_Smelt,
	Total_Amount_Smelt,
	Only_Trout,
	Only_Perch_Bass,
	Only_Mormushka,
	Only_Balanced,
	Team
}
