/// <summary>
/// Music playback states, and the two kinds of music: menu and in-game.
/// </summary>
public enum MusicState { Stopped, Playing }

public enum MusicType { Menu, InGame }
