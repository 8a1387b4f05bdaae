/*
 * Shows a tournament's translated name as the title and passes map names to the LoadLevelMap
 * component on the same object, which Awake fetches.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentInfoHandler : MonoBehaviour
{

	[SerializeField]
	private Text tournamentInfoTitle;

	private LoadLevelMap mapLoader;

	private void Awake()
	{
		mapLoader = GetComponent<LoadLevelMap>();
	}

    public void LoadTournament(Tournament tournament)
    {
        tournamentInfoTitle.text = tournament.Name;
    }

	public void LoadMap(string map)
	{
		mapLoader.LoadMapImage (map);
	}
}
