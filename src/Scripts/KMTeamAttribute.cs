/// <summary>
/// Team attributes; AttributeSlider shows an attribute's name in upper case.
/// </summary>
public enum KMTeamAttribute { TeamSkill, Stamina, BallSkills, TackleSkill, GoldkeeperSkill }
