/*
 * Edits the player's profile: name, character model, colour, handedness and hat. Start loads each
 * value from Configure and UserPlayerConfigure into local fields, and each change is previewed
 * right away on the model through modelChanger. Nothing is written back until Back is pressed. If
 * any field differs, a confirmation popup appears; OK fires the name-change event, stores all
 * values and saves through DataManager, while Cancel drops the edits. Either way the screen then
 * closes. A records panel, shown and hidden by animation, is rebuilt by the Populate methods,
 * which clear recordListContent and add category headers with rows beneath them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using NorvaDex;

public class PlayerSettingsScene : GameScreen
{
    public delegate void PlayerNameChange(string oldName, string newName);
    /// <summary>
    /// Raised only when a changed name is confirmed. It gets the old name and then the new one, and
    /// runs before UserPlayerConfigure.UserName is overwritten.
    /// </summary>
    public static PlayerNameChange onPlayerNameChange;
    
    public InputField input;

    public Text labelHandedness;
    public Text labelHatName;
    public Scrollbar scrollBar;

    public GameObject listObjectPrefab;
    public GameObject subCategoryPrefab;
    public Transform recordListContent;

    [SerializeField]
    Transform fishermansHead; // helmet goes here

    /// <summary>
    /// The hat instance currently attached to the head; SelectHat destroys it before creating the
    /// next one.
    /// </summary>
    GameObject hat;
    int hatIndex;

    [Header( "Mobile" )]
    public GameObject standaloneHatSelector;
    public GameObject standaloneHandSelector;
    public GameObject mobileHatSelector;
    public GameObject mobileHandSelector;
    public Text mobileHandedness;
    public Text mobileHat;

    // MODEL
    int selectedCharacterIndex;
    bool leftHanded;
    bool showingRecords;
    Color currentColor;

    public FishermanSkinChange modelChanger;
    public Button backButton;

    public override void OnActivate()
    {
        base.OnActivate();
        this.SetVRTKRaycaster( true );
    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();
        this.SetVRTKRaycaster( false );
    }

    void Awake()
    {
        bool mobile = Configure.Instance.VR;
        // note: forced to be mobile.
        mobile = true;

        // The label fields are rebound to the mobile Text objects here. Awake runs before Start,
        // so every later write to labelHandedness and labelHatName goes to the mobile selectors.
        if (mobile)
        {
            standaloneHandSelector.SetActive( false );
            standaloneHatSelector.SetActive( false );
            mobileHandSelector.SetActive( true );
            mobileHatSelector.SetActive( true );
            labelHandedness = mobileHandedness;
            labelHatName = mobileHat;
        }
    }

    public override void Start()
    {
        base.Start();
        // Trivial data fills the records list by default, so the panel has content before any
        // category is picked.
        PopulateTrivialData();

        string userName = UserPlayerConfigure.UserName;

        // An empty stored name falls back to the translated "#PLAYER". That default then counts as
        // a change when Back is pressed, because the input no longer matches the empty stored
        // name.
        if (string.IsNullOrEmpty( userName ))
            userName = Translate.String( "#PLAYER" );
        
        input.text = userName;
        selectedCharacterIndex = Configure.Instance.ActiveCharacterIndex;
        currentColor = Configure.Instance.CharacterColorHex.HexToColor();
        leftHanded = UserPlayerConfigure.Instance.LeftHanded;
        hatIndex = Configure.Instance.CharacterHatIndex;

        modelChanger.SetModel( selectedCharacterIndex );
        modelChanger.SetColor( currentColor );
        modelChanger.SetRodActive( leftHanded );
        // A direction of 0 leaves the loaded hatIndex unchanged; it only sets the label and
        // attaches that hat to the head.
        SelectHat( 0 );

        backButton.onClick.AddListener(() => OnBackButton());

        labelHandedness.text = Translate.String( leftHanded ? "#LEFT_HANDED" : "#RIGHT_HANDED" );
    }

    public override void OnBackButton()
    {
        // While the records panel is open, Back only closes it and the screen stays open.
        if ( showingRecords )
        {
            ToggleRecords();
            return;
        }

        if ( UserPlayerConfigure.UserName != input.text
            || Configure.Instance.ActiveCharacterIndex != selectedCharacterIndex
            || currentColor.ToHex() != Configure.Instance.CharacterColorHex 
            || leftHanded != UserPlayerConfigure.Instance.LeftHanded
            || hatIndex != Configure.Instance.CharacterHatIndex )
        {
            PopupScreen popup = ScreenManager.Instance.PushPopup( "PopupOkCancel", "#POPUP_TITLE_CONFIRM_CHANGES", "#POPUP_CONFIRM_CHANGES", string.Empty );
            this.SetVRPopupAsDialog( popup );

            popup.OnClose += (ok) =>
                {
                    if ( ok )
                    {
                        if ( UserPlayerConfigure.UserName != input.text)
                        {
                            if( onPlayerNameChange != null )
                                onPlayerNameChange( UserPlayerConfigure.UserName, input.text );
                            UserPlayerConfigure.UserName = input.text;
                        }
                        Configure.Instance.ActiveCharacterIndex = selectedCharacterIndex;
                        Configure.Instance.CharacterHatIndex = hatIndex;
                        Configure.Instance.CharacterColorHex= currentColor.ToHex();
                        UserPlayerConfigure.Instance.LeftHanded = leftHanded;
                        DataManager.Instance.Save();
                    }

                    // Runs after both OK and Cancel, so the screen always closes; on Cancel the
                    // local edits are simply discarded.
                    base.OnBackButton();
                };
        }
        else
        {
            base.OnBackButton();
        }
    }

    public void ToggleRecords()
    {
        // The flag and the animation must stay in step, because OnBackButton uses the flag to
        // decide whether Back closes the panel.
        showingRecords = !showingRecords;
        if ( !showingRecords)
            transitionAnimator.Play( "HidePlayerRecords" );
        else
            transitionAnimator.Play( "ShowPlayerRecords" );        
    }

    public void ToggleHandedness()
    {
        leftHanded = !leftHanded;
        modelChanger.SetRodActive( leftHanded );
        labelHandedness.text = Translate.String( leftHanded ? "#LEFT_HANDED" : "#RIGHT_HANDED" );
    }

    public void SelectCharacter( int index )
    {
        selectedCharacterIndex = index;

        modelChanger.SetModel( selectedCharacterIndex );
    }

    public void SelectHat( int direction )
    {
        if ( hat != null )
            Destroy( hat );

        // Wraps at both ends. With HatCount 5: index 0 and direction -1 gives -1, which becomes 4;
        // index 4 and direction +1 gives 5, which becomes 0.
        hatIndex += direction;
        if ( hatIndex < 0 )
            hatIndex = CharacterSetup.Instance.HatCount - 1;
        else if ( hatIndex >= CharacterSetup.Instance.HatCount )
            hatIndex = 0;

        // The last index is labelled "#NONE"; every other index is shown as "#HAT_" plus its
        // number.
        labelHatName.text = Translate.String( hatIndex == CharacterSetup.Instance.HatCount - 1 ? "#NONE" : ( "#HAT_" + hatIndex ) );

        hat = CharacterSetup.Instance.GetHat( hatIndex );
        // GetHat may return null, and then no hat is attached. The reparented hat is given unit
        // scale and the shared hat position and rotation relative to the head.
        if ( hat != null )
        {
            hat.transform.parent = fishermansHead;
            hat.transform.localScale = Vector3.one;
            hat.transform.localPosition = CharacterSetup.HatPosition;
            hat.transform.localRotation = CharacterSetup.HatRotation;
        }
    }

    public void SelectColor( int index )
    {
        currentColor = Game.characterSetup.GetColor( index );

        modelChanger.SetColor( currentColor );
    }

    void ClearList()
    {
        // Destroy takes effect at the end of the frame, so childCount does not shrink during this
        // loop. New rows added in the same frame go after the rows being removed.
        for ( int i = 0; i < recordListContent.childCount; ++i )
        {
            Destroy(recordListContent.GetChild(i).gameObject);
        }
        scrollBar.value = 1.0f;
    }

    public void PopulateCompetitionResults()
    {
        ClearList();

        Transform category = AddSubCategory(Translate.String( "#COMPETITION_RECORDS" ));

        int competitionCount = AchievementManager.Instance.CompetitionsCompleted;
        int competitionWins = AchievementManager.Instance.CompetitionsWon;

        GenerateLine( Translate.String( "#COMPETITIONS" ), competitionCount.ToString(), category );
        GenerateLine( Translate.String( "#COMPETITIONS_WON" ), competitionWins.ToString(), category );

        // The percentage is skipped when no competitions are completed, which avoids dividing by
        // zero. For example, 8 completed and 3 won gives 0.375, shown as "37.50 %".
        if ( competitionCount > 0 )
        {
            float ratio = ( float )(competitionWins) / competitionCount;
            GenerateLine( Translate.String( "#WIN_PERCENTAGE" ), ( 100.0f * ratio ).ToString( "F2" ) + " %", category );
        }

        Tournament[] tournaments = TournamentSetup.Instance.GetTournaments();
        category = AddSubCategory( Translate.String( "#TOURNAMENT_RANKS" ) );
        for ( int i = 0; i < tournaments.Length; ++i )
        {
            string tournamentName = tournaments[i].Name;

            int tournamentRank = tournaments[i].record;

            // A record of zero or below is shown as " - " instead of a rank.
            if ( tournamentRank <= 0 )
                GenerateLine( tournamentName, " - ", category );
            else
                GenerateLine( tournamentName, tournamentRank.ToString(), category );
        }
    }

    Transform AddSubCategory( string title )
    {
        var go = Instantiate( subCategoryPrefab );
        go.transform.SetParent( recordListContent.transform, false );
        go.GetComponent<LabelWithDetails>().Title = title;
        return go.transform;
    }

    void GenerateLine( string title, string label, Transform parent = null )
    {
        var record = Instantiate( listObjectPrefab );
        Transform recordTransform = record.transform;

        LabelWithDetails objText = recordTransform.GetComponent<LabelWithDetails>();
        objText.Title = title;
        objText.Label = label;

        // Rows without a parent go directly under recordListContent. Passing false keeps the
        // prefab's local layout instead of its world position.
        if ( parent == null )
            recordTransform.SetParent( recordListContent, false );
        else
            recordTransform.SetParent( parent, false );

    }

    public void PopulateTrivialData()
    {
        ClearList();

        var category = AddSubCategory( Translate.String( "#MONEY" ) );
        GenerateLine( Translate.String( "#MONEY_EARNED" ), AchievementManager.Instance.MoneyEarned.ToString(), category );
        GenerateLine( Translate.String( "#MONEY_SPENT" ), AchievementManager.Instance.MoneyUsed.ToString(), category );

        category = AddSubCategory( Translate.String( "#ADVENTURE" ) );
        GenerateLine( Translate.String( "#DISTANCE_WALKED" ), Formatter.Distance(AchievementManager.Instance.DistanceWalked), category );
        GenerateLine( Translate.String( "#PLAYTIME" ), Formatter.PlayTime( AchievementManager.Instance.TotalPlayTime), category );
        GenerateLine( Translate.String( "#HOLES_DRILLED" ), AchievementManager.Instance.HolesDrilled.ToString(), category );
    }

    public void PopulateFishRecords()
    {
        ClearList();

        var category = AddSubCategory( Translate.String( "#ALL" ) );

        GenerateLine( Translate.String( "#FISH_AMOUNT" ), CaughtFishManager.Instance.FishesTotalAmount.ToString(), category );
        GenerateLine( Translate.String( "#FISH_WEIGHT" ), CaughtFishManager.Instance.FishTotalWeight_string, category );

        for ( int i = 0; i < FishStats.FISH_TYPE_COUNT; ++i )
        {
            // Fishes is used as bit flags: type i maps to 1 << i, so i = 0 gives 1 and i = 3 gives
            // 8.
            var fish = (Fishes)(1 << i);

            float fishWeight = CaughtFishManager.Instance.GetFishWeightTotal( fish );
            // Fish types with zero total weight get no header or rows at all.
            if ( fishWeight == 0)
                continue;

            string fishName = FishStats.GetFishName( fish );
            int fishCount = CaughtFishManager.Instance.GetFishCount( fish );
            float fishRecord = CaughtFishManager.Instance.GetFishWeightRecord( fish );

            category = AddSubCategory( fishName );

            GenerateLine(Translate.String( "#WEIGHT" ), String.Format( Formatter.FishWeight(fishWeight) ), category );
            GenerateLine(Translate.String( "#RECORD" ), Formatter.FishWeight(fishRecord), category );
            GenerateLine(Translate.String( "#AMOUNT" ), fishCount.ToString(), category );
        }
    }
}
