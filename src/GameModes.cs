/// <summary>
/// Game modes and looks; each name given with = is an alias that shares an earlier value.
/// </summary>
public enum GameMode { Training, QuickPlay, LeaguePlay, DailyChallenge, PvP, Single, Campaign = LeaguePlay, Career = LeaguePlay, Story = LeaguePlay, Normal = LeaguePlay }

public enum SkinMode { Normal, DeathBall, Basic = Normal, Pixel = Normal, Robot = DeathBall, Action = DeathBall }
