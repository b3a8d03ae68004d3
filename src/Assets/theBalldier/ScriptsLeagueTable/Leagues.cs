// Bottom league first: TheLeagues lists the last one on top of the table.
public enum Leagues { Premiere, LeagueOne, LeagueTwo, LeagueThree, ChampionLeague }
