/*
 * Displays a league-change notice. SetInfoAndOpen fills the title and blurb for a league number
 * and opens the panel. The player closes it by pressing Kick, which calls PressButton.
 */
using UnityEngine.Networking;
using UnityEngine;
using TMPro;

public class TransferWindow : MonoBehaviour {

    public Mother mother;
    public CanvasGroup group; 
    public GameObject button; 

    public TextMeshProUGUI leagueTitle;
    public TextMeshProUGUI leagueInfo;

    /// <summary>
    /// Visibility, raycast blocking and interactivity all follow the one flag, and the button
    /// object is enabled or disabled along with them.
    /// </summary>
    public void Open(bool on) {
        group.alpha = on == true ? 1 : 0;
        button.SetActive(on);
        group.blocksRaycasts = on;
        group.interactable = on;
    }

    public void Update() {
        // Kick closes the panel whenever it goes down, whether or not the panel is open.
        if (mother.inputManager.thisRewiredPlayer.GetButtonDown("Kick")) {
            PressButton();
        }
    }

    public void PressButton() {
        Open(false);
    }

    /// <summary>
    /// The texts are set before Open, so for a known league the panel appears with its matching
    /// text.
    /// </summary>
    public void SetInfoAndOpen(int league) {
        // League numbers run from 4 down to 0; league 0 gets a title and an empty blurb.
        switch (league) {
            case 4:
                leagueTitle.text =  " the CHAMPION LEAGUE";
                leagueInfo.text = "This is it. Football doesn't get any bigger or more harrowing than this - you've reached the tippy-top of the Big Boring British Spreadsheet of Football. However, only at the peak will you find true enlightenment  when you defeat the unbeaten and almighty Brazil United, and take home that World Cup. Good luck, but there's no 'luck' in football, only skills and hard work and big kicking.";
                break;
            case 3:
                leagueTitle.text = "LEAGUE THREE";
                leagueInfo.text = "It's been a long, boring, tiresome slog getting this far up The Leagues, but it kind of seems silly to stop now after you spent all that time scrabbling around on those brown muddy pitches. Just a little bit more effort and you'll be in the top 'main' League where it's all about merchandising and selling aftershave. That's the dream. Keep dreaming. Dream big.";
                break;
            case 2:
                leagueTitle.text = "LEAGUE TWO";
                leagueInfo.text = "What schoolboy didn't dream of this? Of playing in League Two, the middle league in a long list of football team names? You're on the up- your meteroric rise through the ranks hasn't gone unnoticed by a shadowy and sinister force. They're watching with great anticipation, and secretly hoping you fail. Don't give them the satisfaction.";
                break;
            case 1:
                leagueTitle.text = "LEAGUE ONE";
                leagueInfo.text = "WOW. it's just unbelievable that a ragtag bunch of no-hoper idiots could even put together a football team that lasted this long, let alone one that got promoted to League One. No more muddy puddles for you (unless you get demoted), it's lush green pitches and nightclubs all the way, now. One tabloid newspaper has described you as 'middling', but don't worry about it too much, their business model and falling numbers mean they won't be around for long. Enough about them, this is your moment! Enjoy it!";
                break;
            case 0:
                leagueTitle.text = "PREMIERE LEAGUE";
                leagueInfo.text = string.Empty;
                break;
            // Any other number leaves both texts as they were after the last call, and the panel
            // still opens with them.
            default:
                break;
        }
        Open(true);
    }

}
