/*
 * Drives one row of the league table. Each frame it reads the assigned TeamProfile and writes its
 * position, name, played/won/drawn/lost tallies, a movement arrow and skin-dependent colours into
 * the row's UI. TheLeagues calls Setup to hand over itself and its Mother, and it reassigns
 * ourTeamProfile every frame as it re-sorts the table. Pointer events on the row feed TheLeagues'
 * shared hover panel.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TeamInfo : MonoBehaviour {

	public TextMeshProUGUI Position;
	public TextMeshProUGUI Name;

	public TextMeshProUGUI PWLD;

	public Image UpDownArrow;

	public TeamProfile ourTeamProfile;

	public TheLeagues theLeagues;

	public Sprite Arrow;
	public Sprite Circle;

	public Button theButton;

	public Color UpColour;
	public Color DownColour;
	public Color NonMoverColour;

    public Color BasicTeamBGColour;
    public Color BasicTeamTextColour;
    public Color PlayerTeamBGColour;
    public Color PlayerTeamTextColour;
    public Color PlayerTeamHighlightedColour;

    public Color BasicTeamBGColourDB;
    public Color BasicTeamTextColourDB;
    public Color PlayerTeamBGColourDB;
    public Color PlayerTeamTextColourDB;
    public Color PlayerTeamHighlightedColourDB;

    public Image bg;

    private Mother mother;

    /// <summary>
    /// Must run before the first Update, since HandleColour reads the skin mode through mother.
    /// </summary>
    public void Setup(TheLeagues l)
	{
        theLeagues = l;
        mother = theLeagues.mother;
    }

    void Update ()
    {
		// Everything is recomputed each frame because TheLeagues may swap which profile this row
		// shows whenever positions change.
		HandlePos();
		HandleUpDownArrow();
		HandleName();
		HandlePWDL();

        HandleColour();
	}

	void HandlePos()
	{
		// currentPosInLeague is zero-based, so position 0 shows as "1.".
		Position.text = (ourTeamProfile.currentPosInLeague + 1) + ".";
	}

	/// <summary>
	/// Anything other than "Drew" or "Lost", including "Won" or a value never set, falls through to
	/// the up arrow.
	/// </summary>
	void HandleUpDownArrow()
	{
		if (ourTeamProfile.LastMatchWinState == "Drew")
		{
			SetArrow(0);

			return;
		}

		if (ourTeamProfile.LastMatchWinState == "Lost")
		{
			SetArrow(-1);

			return;
		}

		SetArrow(1);
	}

	/// <summary>
	/// Takes -1, 0 or 1; any other value leaves the image as it was.
	/// </summary>
	void SetArrow(int type)
	{
		switch (type)
		{
			case -1:
				UpDownArrow.sprite = Arrow;
                UpDownArrow.color = DownColour;
				// The same arrow sprite serves for down by mirroring it vertically with a negative
				// Y scale.
				UpDownArrow.transform.localScale = new Vector3(1, -1, 1);
				break;
			
			case 0:
				UpDownArrow.sprite = Circle;
                UpDownArrow.color = NonMoverColour;
				UpDownArrow.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
				break;

			case 1:
				UpDownArrow.sprite = Arrow;
                UpDownArrow.color = UpColour;
				UpDownArrow.transform.localScale = Vector3.one;
				break;
		}
	}

	void HandleName()
	{
		Name.text = ourTeamProfile.TeamName.ToUpper();
	}

	void HandlePWDL()
	{
		// Played is derived, not stored: with Won 3, Lost 2 and Drawn 1 the text reads "P6 | W3 D1
		// L2".
		int numbPlayed = ourTeamProfile.Won + ourTeamProfile.Lost + ourTeamProfile.Drawn;

		PWLD.text = "P" + numbPlayed + " | W" + ourTeamProfile.Won +  " D" + ourTeamProfile.Drawn + " L" + ourTeamProfile.Lost;
	}

    /// <summary>
    /// The ternaries treat Basic as one skin and every other mode as the DB variant. The player's
    /// row has both button colours replaced; other rows have the highlight replaced only in
    /// DeathBall mode, so in Basic it keeps whatever the button already had. ColorBlock is a struct
    /// copy, so it must be assigned back to take effect.
    /// </summary>
    void HandleColour()
    {
        if (ourTeamProfile.isPlayerTeam == true)
        {
            ColorBlock ColBlock = theButton.colors;

            ColBlock.normalColor = (mother.skinMgr.ourSkinMode == SkinMode.Basic) ? PlayerTeamBGColour : PlayerTeamBGColourDB;
            ColBlock.highlightedColor = (mother.skinMgr.ourSkinMode == SkinMode.Basic) ? PlayerTeamHighlightedColour : PlayerTeamHighlightedColourDB;

            theButton.colors = ColBlock;

            Name.color = (mother.skinMgr.ourSkinMode == SkinMode.Basic) ? PlayerTeamTextColour : PlayerTeamTextColourDB;
            PWLD.color = (mother.skinMgr.ourSkinMode == SkinMode.Basic) ? PlayerTeamTextColour : PlayerTeamTextColourDB;
            Position.color = (mother.skinMgr.ourSkinMode == SkinMode.Basic) ? PlayerTeamTextColour : PlayerTeamTextColourDB;
        }
        else
        {

            ColorBlock ColBlock = theButton.colors;

            ColBlock.normalColor = (mother.skinMgr.ourSkinMode == SkinMode.Basic) ? BasicTeamBGColour : BasicTeamBGColourDB;

            if (mother.skinMgr.ourSkinMode == SkinMode.DeathBall)
            {
                ColBlock.highlightedColor = PlayerTeamHighlightedColourDB;
            }

            theButton.colors = ColBlock;

            Name.color = (mother.skinMgr.ourSkinMode == SkinMode.Basic) ? BasicTeamTextColour : BasicTeamTextColourDB;
            PWLD.color = (mother.skinMgr.ourSkinMode == SkinMode.Basic) ? BasicTeamTextColour : BasicTeamTextColourDB;
            Position.color = (mother.skinMgr.ourSkinMode == SkinMode.Basic) ? BasicTeamTextColour : BasicTeamTextColourDB;
        }
    }

    public void PointerOver()
    {
        // TheLeagues' hover panel shows this profile while it is set, and fades out once
        // PointerOff clears it back to null.
        if (ourTeamProfile == null) { return; }

        theLeagues.hoverTeamProfile.currentTeamProfile = ourTeamProfile;
    }

    public void PointerOff()
    {
        theLeagues.hoverTeamProfile.currentTeamProfile = null;
    }

}
