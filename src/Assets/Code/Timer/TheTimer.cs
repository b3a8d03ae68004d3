using UnityEngine;
using TMPro;


public class TheTimer : MonoBehaviour
{
    public Mother mother;
    private float timer;
    public float minutes;
    private float seconds;
    public TextMeshProUGUI theText;
    private bool timerIsGoing;
    public GameStateManager gameStateMgr;

    // advertise the change in time
    public CanvasGroup TimeHelperGroup;
    public TextMeshProUGUI TimeHelperHT;
    public TextMeshProUGUI TimeHelperText;

    /// <summary>
    /// timer counts display seconds. At 10, the 30-minute half needs 1800 / 10 = 180 real seconds.
    /// </summary>
    public float speedMultiplier = 10f; // 10 is 6 minute halves (60mins / minutes = speed)

    
    void Start ()
    {
        // Quick Play speed
        if (mother.GetGameMode()== GameMode.QuickPlay)
        {
            // Uses the same inverse 10 to 25 mapping as QuickPlayMenu. GoQuickPlay sets
            // speedMultiplier again afterwards.
            speedMultiplier = Maths.GetFloatAsBetween(mother.theLeagues.timerSpeed, 10f, 25f, 25f, 10f);
        }



    }
	

	void Update ()
    {
        // During training the clock display, half checks and helper all stop updating.
        if (mother.IsTraining()) return;

        if (timerIsGoing)
        {
            timer += Time.deltaTime * speedMultiplier;
        }

        // get 0-59 denoting nmumber of minutes / seconds
        minutes = Mathf.Floor( timer / 60f );
        seconds = timer % 60f;


        //update timer
        theText.text = minutes.ToString( "00" ) + ":" + Mathf.Floor( seconds ).ToString("00");


        // check for GAMES STATE CHANGES
        CheckForGameStateChange();

        // update timer helper
        DoHelper();
    }


    private void DoHelper ()
    {

        // show halftime in?
        if (minutes >= 25f && minutes < 30f)
        {
            // Eases 1% toward visible each frame.
            TimeHelperGroup.alpha = Mathf.Lerp(TimeHelperGroup.alpha, 1f, 0.01f);

            float timeLeft = 29f - minutes;
            float secondsLeft = 60f - seconds;
            TimeHelperHT.text = "HALF-TIME IN";
            TimeHelperText.text = timeLeft.ToString("00") + ":" + secondsLeft.ToString("00");

        }
        else if (minutes >= 55f && minutes < 60f)
        {
            TimeHelperGroup.alpha = Mathf.Lerp(TimeHelperGroup.alpha, 1f, 0.01f);

            float timeLeft = 59f - minutes;
            float secondsLeft = 60 - seconds;
            TimeHelperHT.text = "HOME-TIME IN";
            TimeHelperText.text = timeLeft.ToString("00") + ":" + secondsLeft.ToString("00");
        }
        else if (mother.gameStateMgr.currentGameState == GameState.HalfTime)
        {
            TimeHelperGroup.alpha = 0f;
        }
        else
        {
            TimeHelperGroup.alpha = 0f;
        }
    }

    /// <summary>
    /// Called every frame to change GameStates within the same session
    /// e.g. first half -> second half
    /// </summary>
    private void CheckForGameStateChange ()
    {

        // check conditions for game state stuff
        if (minutes >= 30 && gameStateMgr.halfState == HalfState.FirstHalf)
        {
            gameStateMgr.SetHalfState(HalfState.SecondHalf);
            StopTimer();
        }

        if (minutes >= 60 && gameStateMgr.halfState == HalfState.SecondHalf)
        {
            gameStateMgr.SetHalfState(HalfState.EndHalf);
            StopTimer();
        }


    }


    // called when entering matches
    public void StartTimer () { timerIsGoing = true; }
    public void StopTimer () { timerIsGoing = false; }


    /// <summary>
    /// reduces the elapsed time by t
    /// </summary>
    /// <param name="t"></param>
    public void AddTime (float t)
    {
        // A positive t rewinds the clock. Half states are never reverted, so rewinding across 30
        // leaves the second half in place.
        timer -= t;

        // never go below zero elapsed time
        if (timer < 0f)
        {
            timer = 0f;
        }
    }


    public void EndMatch ()
    {
        // called after end state
        gameStateMgr.SetHalfState(HalfState.EndHalf);
        StopTimer();
    }
    
}
