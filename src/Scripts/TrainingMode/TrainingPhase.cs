/// <summary>
/// The training mode's phases; values count up from Start at 0.
/// </summary>
public enum TrainingPhase { Start, GetBall, BigKick, Passing, Tackling, Dashing, AOB }
