/// <summary>
/// Player enumerations; Blocker equals Defender, GoalKeeper equals Goalie, and Healthy equals
/// Normal.
/// </summary>
public enum PlayerType { Striker, Defender, Goalie, Blocker = Defender, GoalKeeper = Goalie }

public enum ObjectDir { Up, Down, Left, Right, UpLeft, UpRight, DownLeft, DownRight }

public enum HealthState { Normal, Damaged, Healthy = Normal }

public enum ConfusionState { NotConfused, Confused }
