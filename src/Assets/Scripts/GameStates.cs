/// <summary>
/// Enumerations naming each match state and each stage of a match's halves.
/// </summary>
public enum GameState { NotInGame, Menu, AllLinedUp, WaitingForKickOff, AwaitingKO, Gameplay, GoalScored, Penalty, Penalty_waitingForInput, Throwin, RedCard, AllPlayersRedCarded, HalfTime, FuckOffThePitch }

public enum HalfState { FirstHalf, SecondHalf, EndHalf, EarlyEnd }
