/*
 * Runs a scripted tutorial in the match scene: GoTraining hides and shows scene objects, spawns
 * the player and starts the StartTraining coroutine, which moves phase to GetBall. Each later
 * phase coroutine sets phase to the next one when it finishes. Update notices each change through
 * HandlePhases and starts the coroutine with the matching name. DoText pauses the game by setting
 * timeScale to 0 and shows a popup. Update unlocks closing after one real second, and Kick or
 * Tackle then closes it. Because WaitForSeconds counts scaled time, any wait that follows a DoText
 * call only runs after the player closes the popup. Update also decides every frame who is
 * controlled, who can dash and whether kicking is locked, based on the current phase and ball
 * ownership.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class TrainingManager : MonoBehaviour
{

  public Mother mother;
  public KickBar kickBar;
  public KickBar tackleBar;
  public ObjectController playerPrefab;
  /// <summary>
  /// Filled at runtime by Instantiate from playerPrefab: the player in GoTraining, the teammate in
  /// Passing and the enemy in Tackling.
  /// </summary>
  public ObjectController thePlayer;
  public ObjectController teammate;
  public ObjectController enemyMan;

  /// <summary>
  /// GoTraining deactivates every object in the first list and activates every object in the
  /// second.
  /// </summary>
  public List<GameObject> objectsToRemove;
  public List<GameObject> objectToActivate;

  public Color jerseyCol1;
  public Color skinCol1;
  public Color hairCol1;

  public TextMessage textMessage;
  public Transform parentCanvas;
  public Color StandardPopupColour;
  public Color bigRingColour;

  /// <summary>
  /// Recoloured to bigRingColour when training starts.
  /// </summary>
  public List<tk2dBaseSprite> pitchLines;

  /// <summary>
  /// HandlePhases compares these two values. Update copies phase into prevPhase at the end of every
  /// frame, so a phase change triggers exactly one coroutine start.
  /// </summary>
  TrainingPhase phase;
  TrainingPhase prevPhase;

  public FadeManager fadeManager;

  public EMOpenCloseMotion factListOpenClose;
  public TextMeshProUGUI factListText;
  /// <summary>
  /// Opened in order by ShowNextFactoid. A full run calls it nine times (once each in
  /// StartTraining, GetBall, BigKick and Passing, three times in Tackling, twice in Dashing), so
  /// the list needs at least nine entries.
  /// </summary>
  public List<EMOpenCloseMotion> factoidList;
  int factoidNumber;

  
  /// <summary>
  /// Popup state: TextUp is true while a popup is shown. closeWait counts real seconds since it
  /// opened, and TextCanBeClosed becomes true once that count reaches one second.
  /// </summary>
  public bool TextUp;
  public bool TextCanBeClosed;
  public float closeWait;

  bool fadeToggle;

  /// <summary>
  /// Update does nothing until GoTraining sets this.
  /// </summary>
  bool inTraining;

  /// <summary>
  /// Multiplier on most tutorial waits. At 1 the waits run at their written lengths; at 0.5, for
  /// example, the 4f * quickness opening wait would be 2 seconds.
  /// </summary>
  float quickness = 1f;
  bool usedAftertouch;

  /// <summary>
  /// Counts changes of ball owner between the player and the teammate, not completed passes as
  /// such.
  /// </summary>
  int passesReceived;

  /// <summary>
  /// Last owner seen by the Passing loop; stays unchanged while the ball is loose.
  /// </summary>
  ObjectController currentBallOwner;
  ObjectController prevBallOwner;

  /// <summary>
  /// Rounds completed in the Tackling and Dashing loops.
  /// </summary>
  int tackles;
  int dashes;

  /// <summary>
  /// Shows a popup and freezes game time. Coroutine waits that follow stall until CloseText
  /// restores timeScale, so popups queue up one after another.
  /// </summary>
  void DoText(string s)
  {
      textMessage.DoText(s, StandardPopupColour);

      Time.timeScale = 0;
      TextUp = true;
      TextCanBeClosed = false;
      closeWait = 0f;
  }
  /// <summary>
  /// Opens the next factoid panel and advances the index; there is no bounds check.
  /// </summary>
  void ShowNextFactoid()
  {
      factoidList[factoidNumber].Open(false);
      factoidNumber++;
  }
  /// <summary>
  /// Ignored until Update has allowed closing and while no popup is up. A close resumes time at
  /// once, but TextUp stays true for one more second through RemoveTextUp.
  /// </summary>
  public void CloseText()
  {
      if (!TextCanBeClosed)
      {
          return;
      }

      if (TextUp == false)
      {
          return;
      }

      textMessage.Close();
      Time.timeScale = 1f;

      TextCanBeClosed = false;
      closeWait = 0f;
      // Started by string name, so renaming RemoveTextUp would silently stop TextUp from clearing.
      StartCoroutine("RemoveTextUp");
  }

  IEnumerator RemoveTextUp()
  {

      yield return new WaitForSeconds(1f);

      TextUp = false;


  }

  /// <summary>
  /// Runs only during training. It advances the popup close timer, hands control to whichever of
  /// the player or teammate holds the ball, enforces per-phase locks, closes popups on Kick or
  /// Tackle, and then dispatches phase changes.
  /// </summary>
  void Update()
  {
      if (inTraining == false)
      {
          return;
      }

      if (TextUp == true)
      {
          // Uses unscaled time because DoText sets timeScale to 0, which would leave a scaled
          // delta at zero and keep the button hidden forever.
          if (closeWait < 1f)
          {
              closeWait += 1f * Time.unscaledDeltaTime;
          }
          else
          {
              TextCanBeClosed = true;
              textMessage.ShowButton();
          }
      }

      // Control follows the ball: while the teammate has it, the player is made kinematic and idle
      // and the camera follows the teammate. Otherwise control returns to the player.
      if (teammate != null && teammate.ballManager.ourBall != null)
      {
          mother.teamManager.currentControlledPlayer = teammate;

          teammate.UnderInputControl = true;
          thePlayer.UnderInputControl = false;
          thePlayer.ourRigidbody.isKinematic = true;
          teammate.ourRigidbody.isKinematic = false;
          mother.SetNewCameraTarget(teammate.ourTransform);

          thePlayer.SetObjectState(ObjectState.Idle);
      }
      else
      {
          mother.SetNewCameraTarget(thePlayer.ourTransform);
          mother.teamManager.currentControlledPlayer = thePlayer;

          thePlayer.UnderInputControl = true;

          // The teammate stays assigned after Passing deactivates it, so this branch keeps running
          // for the rest of training.
          if (teammate != null)
          {
              teammate.UnderInputControl = false;
              teammate.ourRigidbody.isKinematic = true;
              thePlayer.ourRigidbody.isKinematic = false;
              teammate.SetObjectState(ObjectState.Idle);
          }

      }

      
      // Applied after the control switch above so that a fade always overrides it, stopping the
      // player during teleports.
      if(fadeManager.inFade == true)
      {
          thePlayer.UnderInputControl = false;
          thePlayer.MoveVector = Vector2.zero;
      }


      // Dashing is switched off every frame outside the Dashing phase, so enabling it anywhere
      // else would not last.
      if (phase != TrainingPhase.Dashing)
      {
          thePlayer.objectDash.canDash = false;
          if (teammate != null) teammate.objectDash.canDash = false;
      }


      // Reapplied every frame while in GetBall, so GetBall's own unlock only holds because it sets
      // phase to BigKick in the same step.
      if(phase == TrainingPhase.GetBall)
      {
          thePlayer.ballManager.kickingLocked = true;
      }

      if (mother.inputManager.thisRewiredPlayer.GetButtonDown("Kick") || mother.inputManager.thisRewiredPlayer.GetButtonDown("Tackle"))
      {
          CloseText();
      }

      // HandlePhases must run before prevPhase is updated, or a change would never be seen.
      HandlePhases();

      prevPhase = phase;
  }

  /// <summary>
  /// Entry point: prepares the scene, spawns the player at the world origin with tackling locked,
  /// disables team AI and starts the tutorial from the Start phase.
  /// </summary>
  public void GoTraining()
  {
      inTraining = true;

      mother.ball.SetBallType(0);

      foreach(GameObject go in objectsToRemove)
      {
          go.SetActive(false);
      }

      foreach(GameObject go in objectToActivate)
      {
          go.SetActive(true);
      }

      mother.pitchManager.SetPitchValue(5);
      foreach(tk2dBaseSprite bs in pitchLines)
      {
          bs.color = bigRingColour;
      }

      thePlayer = Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
      thePlayer.Setup(mother, kickBar, tackleBar, 0, Color.red, PlayerType.Striker, mother.teamManager, mother.teamManager.skinTones[0], mother.teamManager.hairColours[0]);

      thePlayer.tackleController.tacklingLocked = true;
      
      thePlayer.GetComponentInChildren<GoalieSlider>().NotAGoalie();

      mother.SetNewCameraTarget(thePlayer.ourTransform);

      mother.teamManager.aiActive = false;

      FindObjectOfType<MusicManager>().PlayTrack("training");

      // Start has no case in HandlePhases, so StartTraining is started directly here.
      phase = TrainingPhase.Start;
      StartCoroutine("StartTraining");
  }

  /// <summary>
  /// Introduces movement, sprinting and the ball. It waits for real input before moving on, then
  /// hands off to the GetBall phase.
  /// </summary>
  IEnumerator StartTraining()
  {

      // Game time is not paused yet, so this is a plain scaled delay before input is enabled.
      yield return new WaitForSeconds(4f * quickness);
      thePlayer.UnderInputControl = true;
      mother.gameStateMgr.currentGameState = GameState.Gameplay;
      
      DoText("<u>欢迎来到训练：</u>\n感觉到了吗? 风吹拂你的头发，血脉喷张? 你现在是球员了。你来此处只有一个原因：认真踢球并演得像那么一回事。\n用[LeftStick]或[DirectionKeys]在足球场内四处移动。");

      // Polled every frame; waits until the popup is closed and the player actually moves.
      while (thePlayer.MoveVector.magnitude == 0)
      {
          yield return null;
      }

      factListOpenClose.Open(false);

      yield return new WaitForSeconds(2f * quickness);

      ShowNextFactoid();

      yield return new WaitForSeconds(4f * quickness);

      DoText("<u>哇哦，领跑者</u>\n跑步最棒了。它能让你感觉自己很重要，并帮你熟悉体育场，这样你才能进球。\n我们再试试吧，这次要按住" + InputManager.I.GetFriendlyInputString("Sprint"));

      yield return new WaitForSeconds(0.5f * quickness);

      factListText.text += "\n[R2]按住即可冲刺";

      // Continues only when the Sprint axis reads exactly 1, so a partially held analog trigger
      // does not count.
      while (mother.inputManager.thisRewiredPlayer.GetAxis("Sprint") != 1)
      {
          yield return null;
      }


      // Turns on physics for the ball so it can be picked up.
      mother.ball.ourRigidbody.isKinematic = false;

      yield return new WaitForSeconds(3f * quickness);

      DoText("<u>球：</u>\n在足球中，最重要的部分是“球”。没有球的话，足球就只是一帮人傻傻地跑来跑去。但你丢个球给他们，他们一下子都成神了。\n现在我就给你丢了只‘足球’，到场地中央去拿吧");
      
      // Picked up by HandlePhases on the next Update, which starts GetBall.
      phase = TrainingPhase.GetBall;

  }

  /// <summary>
  /// Starts the coroutine named after the new phase, only on the frame the phase changes. Start and
  /// any value without a case start nothing.
  /// </summary>
  void HandlePhases()
  {
      if (phase == prevPhase)
          return;

      switch (phase)
      {
          case TrainingPhase.GetBall:
              StartCoroutine("GetBall");
              break;
          case TrainingPhase.BigKick:
              StartCoroutine("BigKick");
              break;
          case TrainingPhase.Passing:
              StartCoroutine("Passing");
              break;
          case TrainingPhase.Tackling:
              StartCoroutine("Tackling");
              break;
          case TrainingPhase.Dashing:
              StartCoroutine("Dashing");
              break;
          case TrainingPhase.AOB:
              StartCoroutine("AOB");
              break;
      }

  }


  /// <summary>
  /// Waits until the player owns the ball, keeps kicking locked while dribbling is explained, then
  /// unlocks it and moves on to BigKick.
  /// </summary>
  IEnumerator GetBall()
  {
      while (thePlayer.ballManager.ourBall == null)
      {
          yield return null;
      }

      thePlayer.ballManager.kickingLocked = true;

      yield return new WaitForSeconds(1f * quickness);


      DoText("<u>有球技巧：</u>\n干得好。持球是进球的关键，你离全国最佳球员又近了一步。\n首先我们来看看应该做什么。先带一下球吧——跟奔跑差不多，但会慢一些，因为你得分一些精力来控球。试试看吧。先别把它踢掉，我们稍后会讲到踢球的。");

      yield return new WaitForSeconds(5f * quickness);

      ShowNextFactoid();

      yield return new WaitForSeconds(5f * quickness);

      DoText("<u>有球技巧：</u>\n就是这样！带得漂亮。带球是足球的关键部分——也许是最重要的部分。所以你表现真的很不错。");
      
      yield return new WaitForSeconds(3f * quickness);

      DoText("<u>踢球：</u>\n有点吓人对不对? 当然吓人了。用力踢球是足球里最重要的部分，想要赢球的话这可是需要经久练习的。\n按住" + (InputManager.I.usingMouseControls == false ? InputManager.I.GetFriendlyInputString("Kick") : "LeftMouse") + "。蓄力踢——按得越久，力道就越足，但准度也会越低。\n现在用力踢几脚吧！" + ((InputManager.I.usingMouseControls == false) ? string.Empty : "鼠标左右移动来毛准！"));


      yield return new WaitForSeconds(0.5f * quickness);

      // Phase is changed together with the unlock so that the next Update no longer relocks
      // kicking.
      phase = TrainingPhase.BigKick;
      thePlayer.ballManager.kickingLocked = false;
      factListText.text += "\n" + ((InputManager.I.usingMouseControls == false) ? InputManager.I.GetFriendlyInputString("Kick") : "LeftMouse") + "——按住再放开";
  }

  /// <summary>
  /// Waits for a kick, then teaches aftertouch. Passing only starts once the player has the ball
  /// again.
  /// </summary>
  IEnumerator BigKick()
  {

      mother.ball.ourRigidbody.isKinematic = false;

        
      // The player's ball becomes null once it is kicked away.
      while (thePlayer.ballManager.ourBall != null)
      {
          yield return null;
      }

      yield return new WaitForSeconds(10f * quickness);

      ShowNextFactoid();

      yield return new WaitForSeconds(5f * quickness);


      DoText("<u>踢球：</u>\n就这样！就这样！太赞啦。用力踢球真的是进球的关键，请一定要掌握它。\n同时，你也应该了解到：后触球可以触发曲线。\n要使用后触球，" + (InputManager.I.usingMouseControls == false ? "[RightStick]" : "再按住[KICK]并用[Direction Keys]") + "来引导足球。\n试试用力踢球然后加上点曲线吧。");


      thePlayer.ballManager.kickingLocked = false;
      yield return new WaitForSeconds(1f * quickness);

      factListText.text += "\n" + (InputManager.I.usingMouseControls == false ? "[RightStick]" : "[Direction Keys]") + " - Curve the ball";

      // Checked every frame so that even a brief aftertouch is caught.
      while (usedAftertouch == false)
      {
          if (mother.ball.isInAftertouch)
              usedAftertouch = true;
          yield return null;
      }

      // Waits for the curve to finish before continuing.
      while (mother.ball.isInAftertouch == true)
          yield return null;

      yield return new WaitForSeconds(5f * quickness);


      DoText("<u>KICKING:</u>\nNext up we should do some PASSING which is kind of like doing a Big Kick but it's smaller and more accurate and HOPEFULLY ends with the ball being with one of your teammates\n");

      // Not scaled by quickness. Since DoText froze time, this only elapses after the previous
      // popup is closed.
      yield return new WaitForSeconds(0.5f);
      // The prompt appears only if the ball is still loose after that popup.
      if(thePlayer.ballManager.ourBall == null)
      {
          DoText("<u>PASSING:</u>\nYou'll need the ball first. GO AND GET THE BALL");
      }




      yield return new WaitForSeconds(0.5f * quickness);

      while (thePlayer.ballManager.ourBall == null)
      {
          yield return null;
      }

      phase = TrainingPhase.Passing;
  }

  /// <summary>
  /// Hides a teleport of the player to the pitch centre behind a fade, spawns a passing partner and
  /// counts ball hand-offs until there are seven.
  /// </summary>
  IEnumerator Passing()
  {

      fadeManager.StartFade(10f);
      yield return new WaitForSeconds(0.5f);
      thePlayer.ourTransform.position = mother.pitchManager.CentrePoint.position;
      thePlayer.ballManager.kickingLocked = false;
      yield return new WaitForSeconds(1.5f);
      fadeManager.EndFade(10f);

      yield return new WaitForSeconds(1f);

      DoText("<u>PASSING:</u>\nTo PASS the ball, you'll need to be in range of a team mate. A line is drawn between you and your target - this is determined by the direction you're running.\nIf there's no one to pass to in the direction you're running, you can instead do a Quick Pass to anyone nearby, even if they're behind you!\nTO PASS THE BALL, just tap " + (InputManager.I.usingMouseControls==false ? InputManager.I.GetFriendlyInputString("Kick") : "LeftMouse") +" when the Passing Line is visible.");



      yield return new WaitForSeconds(0.5f * quickness);


      // Spawned 10 units along x and 2 along z from the player, set up like the player with the
      // same colour and skin, with coaching and tackling off.
      teammate = Instantiate(playerPrefab, thePlayer.transform.position + new Vector3(10f, 0f, 2f), Quaternion.identity);
      teammate.Setup(mother, kickBar, tackleBar, 0, Color.red, PlayerType.Striker, mother.teamManager, mother.teamManager.skinTones[0], mother.teamManager.hairColours[0]);


      teammate.aiControl.UseCoach = false;
      teammate.tackleController.tacklingLocked = true;
      teammate.GetComponentInChildren<GoalieSlider>().NotAGoalie();

      yield return new WaitForSeconds(2f * quickness);

      DoText("<u>PASSING:</u>\nOkay so let's increase your PASSING skill: keep doing passes, back and forth.\nDon't forget to pretend like it's fun!");



      yield return new WaitForSeconds(0.5f * quickness);

      factListText.text += "\n" + InputManager.I.GetFriendlyInputString("Kick") + " - Tap to Pass";

      // Both owners start as the player, so the first hand-off to the teammate counts as one.
      prevBallOwner = currentBallOwner = thePlayer;
      // A loose ball leaves currentBallOwner unchanged, so only an actual change of holder
      // increments the count. If both seem to hold the ball in one frame, the teammate check wins.
      // For example, player to teammate to player counts 2.
      while (passesReceived < 7)
      {
          if (thePlayer.ballManager.ourBall != null)
          {
              currentBallOwner = thePlayer;
          }
          if (teammate.ballManager.ourBall != null)
          {
              currentBallOwner = teammate;
          }

          if (currentBallOwner != prevBallOwner)
          {
              // The factoid opens on the second hand-off, when the count goes from 1 to 2.
              if (passesReceived == 1)
              {
                  ShowNextFactoid();
              }

              passesReceived++;
          }

          prevBallOwner = currentBallOwner;

          yield return null;
      }


      DoText("<u>PASSING:</u>\nThat's it! That's passing!\nPassing really is one of the key important parts of Football, so make sure you do it lots.\nNOTE how you always control the player with the ball? That's important, that's one of the most important bits, so do your best to remember that.");

      
      yield return new WaitForSeconds(3f * quickness);

      // The teammate is deactivated, not destroyed, after releasing the ball.
      teammate.ballManager.DisownBall();
      teammate.gameObject.SetActive(false);
      phase = TrainingPhase.Tackling;

  }



  /// <summary>
  /// Explains tackling, teleports the player to the centre under a fade, spawns an enemy on team 1
  /// holding the ball, then requires one tackle plus four more rounds before Dashing.
  /// </summary>
  IEnumerator Tackling()
  {

      DoText("<u>TACKLING:</u>\nOne of the most-important parts of football is that there's an Enemy Team, and sometimes they have possession of the ball and ideally the idea is that YOU want possession of the ball.\nThe main way to snag the ball from an enemy man is to do a TACKLING.\nHold down " + ((InputManager.I.usingMouseControls == false) ? InputManager.I.GetFriendlyInputString("Tackle") : "RightMouse") + " to charge, point yourself in the right direction with " + ((InputManager.I.usingMouseControls == false) ? "the Left Stick" : " the mouse") + ", and release to perform THE TACKLE" + ((InputManager.I.usingMouseControls == false) ? string.Empty : "\nRemember: you just move the mouse LEFT and RIGHT to aim around in a circle!"));
      yield return new WaitForSeconds(0.5f * quickness);

      // Queued behind the previous popup by the frozen 0.5 second wait.
      DoText("<u>TACKLING [ADDENDUM]:</u>\nBEWARE: a tackle will only be successful if you hit the BALL, not the enemy man's legs.\nFURTHERMORE it is ILLEGAL to tackle someone without the ball. Tackling someone without the ball will invoke a PENALTY which stops the game which makes things more boring, so don't do it.\nWe haven't got onto Goldkeepers yet, but they're the ones in yellow next to the goal. NEVER mess up a tackle on them, or you're in big trouble. They're special.");

      yield return new WaitForSeconds(0.5f * quickness);

      fadeManager.StartFade(10f);
      yield return new WaitForSeconds(0.5f * quickness);
      thePlayer.ourTransform.position = mother.pitchManager.CentrePoint.position;

      yield return new WaitForSeconds(2f * quickness);

      // Same spawn offset and setup as the teammate, but blue and with its team set to 1 below.
      enemyMan = Instantiate(playerPrefab, thePlayer.transform.position + new Vector3(10f, 0f, 2f), Quaternion.identity);
      enemyMan.Setup(mother, kickBar, tackleBar, 0, Color.blue, PlayerType.Striker, mother.teamManager, mother.teamManager.skinTones[0], mother.teamManager.hairColours[0]);


      enemyMan.aiControl.UseCoach = false;
      enemyMan.ourTeam = 1;
      enemyMan.GetComponentInChildren<GoalieSlider>().NotAGoalie();
      thePlayer.ballManager.DisownBall();

      // Moving the ball onto the enemy after the player releases it gives the enemy something to
      // tackle.
      mother.ball.ourTransform.position = enemyMan.ourTransform.position;

      yield return new WaitForSeconds(0.5f * quickness);
      fadeManager.EndFade(10f);

      yield return new WaitForSeconds(2.5f * quickness);
      ShowNextFactoid();
      yield return new WaitForSeconds(1.5f * quickness);


      DoText("<u>TACKLING:</u>\nTHE ENEMY MAN HAS THE BALL. This is the opposite of what we want, so do a tackle and get the ball.\nREMEMBER: it's " + ((InputManager.I.usingMouseControls == false) ? InputManager.I.GetFriendlyInputString("Tackle") : "RightMouse") + " to charge your tackle.");

      factListText.text += "\n" + InputManager.I.GetFriendlyInputString("Tackle") + " - Hold and release to TACKLE";

      // Tackling stays locked from GoTraining until this point.
      thePlayer.tackleController.tacklingLocked = false;

      while (thePlayer.ballManager.ourBall == null)
          yield return null;

      yield return new WaitForSeconds(0.5f * quickness);

      DoText("<u>TACKLING:</u>\nWHAT WAS THAT? That big circle. Did you see it? That was the Tackle Possession Identifier!\nWhen you tackle someone, you'll get the ball out from under them but you're committed to the tackle so it'll go just anywhere. If you press the TACKLE button again (" + ((InputManager.I.usingMouseControls == false) ? InputManager.I.GetFriendlyInputString("Tackle") : "RightMouse") + ") when the Tackle Possession Identifier is ORANGE you'll snap out of your slide and gain access to the ball. And access to the ball means GOALS which is what we want.");
      
      yield return new WaitForSeconds(0.5f * quickness);


      DoText("<u>TACKLING:</u>\nNow, let's do tackling some more times, just to make sure it wasn't all just some awful fluke.\nThis time, try to retain POSESSION by pressing TACKLE when the Tackle Possession Identifier is ORANGE!");

      yield return new WaitForSeconds(0.5f * quickness);

      // Each round takes the ball from the player, puts it back on the enemy and waits until the
      // player wins it again. Factoids open on the second and fourth rounds (tackles 1 and 3).
      while (tackles < 4)
      {
          thePlayer.ballManager.DisownBall();

          mother.ball.ourTransform.position = enemyMan.ourTransform.position;

          while (thePlayer.ballManager.ourBall == null)
              yield return null;

          if(tackles == 1 || tackles == 3)
          {
              ShowNextFactoid();
          }

          tackles++;
          yield return new WaitForSeconds(1f);
      }
      
      DoText("<u>TACKLING</u>\nOkay that's quite enough of that. While it's important for a KICKMAN to show off as much as possible so everyone knows how AMAZING he is, there are limits you know.\nTackling is an advanced technique for TOP KICKMEN only.");

      enemyMan.gameObject.SetActive(false);

      yield return new WaitForSeconds(0.5f * quickness);

      phase = TrainingPhase.Dashing;
  }


  /// <summary>
  /// Enables dashing (Update allows it only in this phase), waits for a first dash, then re-enables
  /// it for five more before moving to AOB.
  /// </summary>
  IEnumerator Dashing()
  {

      DoText("<u>DASHING:</u>\nOne of the most important parts of football is getting yourself out of a pickle. If you have the ball, your KICKMEN will be able to DASH left or right.\nYour kickman can only use this special power-up ONCE, but don't worry it resets if he loses posession of the ball.\nSo it's best to save it for special last-minute dives away from enemy men.\nLET'S GIVE IT A GO! When you have the ball, use " + InputManager.I.GetFriendlyInputString("DashLeft") + " or " + InputManager.I.GetFriendlyInputString("DashRight") + " to DASH");
      yield return new WaitForSeconds(0.5f * quickness);

      factListText.text += "\n[" + InputManager.I.GetFriendlyInputString("DashLeft") + " / " + InputManager.I.GetFriendlyInputString("DashRight") + "] - Dash";

      // Set again before each dash in the loop below, since a dash uses it up.
      thePlayer.objectDash.canDash = true;
      while (thePlayer.GetObjectState() != ObjectState.Dashing)
      {
          yield return null;
      }

      yield return new WaitForSeconds(0.5f * quickness);

      DoText("<u>DASHING:</u>\nThat's it! That's a DASH. Let's do some more of those because they're quite tricky, aren't they? Bit of a skill to master.\n(because Tutorials are boring, I'll reset the Dash every time for you, but in a Game that won't happen)");

      // Each round waits until the player's state becomes Dashing. The two-second pause lets the
      // dash end so the same dash is not counted twice. Factoids open on the second and fourth
      // rounds.
      while (dashes < 5)
      {
          thePlayer.objectDash.canDash = true;

          while (thePlayer.GetObjectState() != ObjectState.Dashing)
          {
              yield return null;
          }

          if(dashes == 1)
          {
              ShowNextFactoid();
          }

          if (dashes == 3)
          {
              ShowNextFactoid();
          }


          dashes++;
          yield return new WaitForSeconds(2f);
      }

      DoText("<u>DASHING:</u>\nMASTERFUL. Incredible, spot-on dashing. Don't forget to do it when you're on the real pitch facing an enemy team, because GET THIS: immediately after a DASH you're immune to being TACKLED for a short time. That's right! It's like a special move INSIDE a special move. Use it to your advantage.");
      yield return new WaitForSeconds(1f);
      phase = TrainingPhase.AOB;
  }

  /// <summary>
  /// Final phase: shows the closing popups, unlocks an achievement, records that the tutorial was
  /// played, then fades out and loads the title screen.
  /// </summary>
  IEnumerator AOB()
  {
      DoText("<u>OTHER BUSINESS:</u>\nThat's the basics of running around and interacting with the various objects and items in the Football Arena, so you've got a solid foundation.\nThe rest of Football I expect you'll already know, after all it's only football.\n");

      AchievementManager.UnlockAchievement("DevsFav");

      yield return new WaitForSeconds(2f);
    
      DoText("<u>THE END:</u>\nWell done for making it all the way through to the end of the tutorial. Hopefully we've all learned something about Football today.");
      
      // Saves true under the PlayedTutorial tag so that later code can check the tutorial was
      // completed.
      ES2.Save<bool>(true, "UserData.txt?tag=PlayedTutorial");

      yield return new WaitForSeconds(0.1f);

      fadeManager.StartFade(5f);

      // The wait matches the five-unit fade started just above, so the scene changes once it ends.
      yield return new WaitForSeconds(5f);

      Application.LoadLevel("TitleScreen");
  }

}
