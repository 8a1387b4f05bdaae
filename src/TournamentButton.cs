/*
 * Sets up one tournament entry in a list. The image is looked up by the tournament ID with its '#'
 * characters trimmed, and the labels show the tournament's name and a number counted from 1. The
 * info button opens the tournament information popup and fills it from the same tournament. The
 * animator jumps to the end of its hide-to-right clip so the button starts hidden, and Play
 * restarts a named clip from its first frame.
 */
using UnityEngine;
using NorvaDex;
using UnityEngine.UI;

public class TournamentButton : MonoBehaviour
{
    public Text tournamentName, numberText;
    public Button bigButton, infoButton;
    public Image bigImage;

    Animator animator;

    public void InitButton(Tournament tournament, int index)
    {
        bigImage.sprite = EquipmentSprites.GetSprite(tournament.ID.Trim(new char[] {'#'}));
        tournamentName.text = tournament.Name;
        numberText.text = (index + 1).ToString();

        // Each call to InitButton adds one more listener to the info button.
        infoButton.onClick.AddListener(() =>
        {
            var p = (PopupTournamentInfo)ScreenManager.Instance.PushPopup("PopUpTournamentInformation", tournament.ID, tournament.ID + "_INFO", string.Empty);
            p.InitPopup(tournament);
        }
        );

        animator = GetComponent<Animator>();
        animator.Play("HideToRight", 0, 1);
    }


    public void Play(string clip)
    {
        animator.Play(clip, 0, 0);
    }
}
