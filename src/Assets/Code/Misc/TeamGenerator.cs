using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Builds, stores and reloads every league team profile through the ES2 file "TeamProfiles.txt".
/// Exactly one profile carries isPlayerTeam.
/// </summary>
public class TeamGenerator : MonoBehaviour
{
    public TheLeagues theLeagues;
    public List<TeamProfile> allTeamProfiles;
    public PlayerNameGenerator playerNameGenerator;
    public string PlayerTeamName;
    public AnimationCurve RandGenCurve;
    public List<string> allPotentialTeamNames;
    private string[] patterns = new string[] { "^placename United",  "^placename ^teamsuffix United" };
    private string[] placenames = new string[] { "Currantown","Scantlesbury","Byronville","Oneliff","Mansford","Emway","Wallorth","Amptmound","Alwick","Bugnor Rugis","Brexhill","Stoneyman","Sodbury","Collingtown","Chaffont","Fairfield","Farlow","Easingtown","Darlingtown","Frinkley Railway","Gillinghound","Harpendon","Fiddlefancy","Little Bottom","Football","Fancyville","Shoesborough","Wartown","Trumpeton","Littleville","Widdytown","Upper Bottom","Moundsford","Mumblesford","Charlesbury","Winnersville","Bumtown","Littleton","Shoesville","Rumpton","Braford","Upper Whittle","Ham","Hamperton","Hamptown","Beresford","Tyme","Gentleford","Pleasetown","Pleasantville","Manfield","Wobblesville","Wimple","Wamper","Hooton","Palton","Pelton","Humpingsville","Little England","Middle England","Upper England","Brillosville","Bumpington","Annusville","Rompington","Riddlesville","Honktown","Earwigo","Local Darby","Pelton Lions","Hangbury","Knockerton","Tiddleton","Tollertown","Pluntree","Holwall","Higgerstone","Magnumpy","Allertown","Hottersbury","Angletown","Lesser Wallington","Hythe","Hoppingsbury","Herringtown","Codsville","Dantown","Dansville","Village","Upperborough","Fuddersland","Arleyfield","Cowsfield","Upperfield","Lowerfield","Tasbury","Bishopsville","Taystone","Hortingburystone","Bingham Friary","Withamstone","Upton Deverill","Upton","Shrewsville","Tilstone","Upbury","Downbury","Danington","Buckland Horton","Upheston","Fiddlemanger","Popping Bisbury","Hooglestown","Ingerland","Warsbury","Collingbury","Little Down","Little Upbourne","Howling Shrewsbury","Lovelyville","South Swanston","Upparish","Littleparish","Rangersville","Wanderstown","Netheravestone","Kumpton","St. Eve's","St. Daniel's","St. Ian's","Goodwood","Charldown","Uppingbury","Facehampton","Lovehampton","Upper Rude Bottom","Wasptown","Flyton","Igglesbury","Hootbottom","Angleton","Snelton Cottage","Harrowfield","Compsville","Hungerfield","Brightsville","Lower Basilton","Boring","Dullington","Tombe","Upper Flume","Ianstown St. Ian","Farleigh Bottom","Borting","North Elmsley","Kingsclaire","Badley","Kickington","Olde Footballton","Bushley Warren","Underton","Happingstone","Cuddlestone","Long Furrow","Long Furleigh","Long Forest","Kingsforest Burley","Wheatley","Big Hill","Little Hill","Thome","Prince Sadborough","Warminghall","Marshton","Balvert","Leighton Brassiere","Sunton","Hex","Clipclop Hill","Millbrook Spurs","Big End","Furleigh End","Wallow End","Wallop End","Strotford","Pelford","Bigger Chishill","Balderhot","Chalketon","Winbourne","West Parton","Great Bingford","Great Hopstown","Witches' Stone","Choderton","Little Hitteler","Axeford","Pogbourne St Ian","Oldbourne","Yatestone","New Ville","Bottlestone","Royal Upton","Royal Button Hopston","Goalstone","Tuscot"};
    private string[] teamsuffixes = new string[] { "Rangers",  "Town",  "Town Reserves",   "Rovers",  "City",  "Recreational",  "Borough",   "Athletic",   "Wanderers",  "South",  "North"  };

    void Start ()
    {

    }


    void Update ()
    {

    }


    /// <summary>
    /// Both branches end in LoadInExistingTeams, because GenerateAllNewTeams saves and then
    /// reloads. The profile list therefore always comes from the file.
    /// </summary>
    public void GetTeams ()
    {
        if (ES2.Exists("TeamProfiles.txt"))
        {
            LoadInExistingTeams();
        }
        else
        {
            GenerateAllNewTeams();
        }
    }


    public void SaveTeams ()
    {
        Debug.Log("SAVING EXISTING TEAMS");
        using (ES2Writer _writer = ES2Writer.Create("TeamProfiles.txt"))
        {
            _writer.Write(allTeamProfiles, "TeamProfileList");
            _writer.Save();
        }
    }


    public void LoadInExistingTeams ()
    {
        Debug.Log("LOADING IN EXISTING TEAMS");
        using (var _reader = ES2Reader.Create("TeamProfiles.txt"))
        {
            // The stored list replaces allTeamProfiles wholesale, so anything added to it before
            // this call is lost.
            allTeamProfiles = _reader.ReadList<TeamProfile>("TeamProfileList");
        }

        // This runs on every load. It requires some loaded profile to have isPlayerTeam set, or
        // the lookup inside stays null.
        SetPlayerTeamSkillLevels();
    }


    public TeamProfile GetPerfectPlayerTeam()
    {
        // Position 0 maps to the top average of 0.9. incDifficulty is false, so no difficulty
        // floor lifts any skill.
        TeamProfile _teamProfile = GenerateTeamStats(0, theLeagues.teamsPerLeague * theLeagues.numberOfLeagues, false);

        // set name from save data
        string playerTeamName = "PlayerTeam United";

        if (ES2.Exists("SaveData.txt"))
        {
            using (ES2Reader reader = ES2Reader.Create("SaveData.txt"))
            {
                playerTeamName = reader.Read<string>("PlayerTeamName");
            }
        }
        
        // This uses 1, while teams built in GenerateAllNewTeams use 0-based positions.
        _teamProfile.currentPosInLeague = _teamProfile.prevPosInLeague = 1;
        _teamProfile.TeamName = playerTeamName;
        _teamProfile.TinyTeamName = GenerateTinyName(playerTeamName);

        _teamProfile.isPlayerTeam = true;
        return _teamProfile;
    }


	/// <summary>
	/// Sets every skill field to the same value. It leaves colour, names and formation offsets
	/// untouched. Below, 1 makes the strongest team and 0 the weakest.
	/// </summary>
	public void GenerateBespokeTeam(TeamProfile t, float val)
	{
		t.Aggression = val;
        t.Teamplay = val;
        t.Accuracy = val;
        t.Spread = val;
        t.Cool = val;
        t.TackleFear = val;
        t.Intimidation = val;
        t.StrikerResponse = val;
        t.BlockerResponse = val;
        t.GoalieResponse = val;
        t.GoalieRetrieveDist = val;
        t.GoalieSpeedMultiplier = val;
        t.BallInterceptionDelay = val;
        t.BaseMarkResponsiveness = val;
        t.GoalieBallFinderSkill = val;
        t.GoalieIneptitude = val;
        t.StandingPassDelay = val;
        t.TacklePossessionSkill = val;
        t.TacklePossessionEvade = val;
        t.Speed = val;
        t.KickStrength = val;
        t.GoalShotDistance = val;
        t.Aftertouch = val;
	}


    private void GenerateAllNewTeams()
    {
        // generate a lsit of all the potential placenames alld team names
        GenerateTeamNameList();

        Debug.Log("No TeamProfile save data found, Generating a new list of Teams");
        
        // 4 if all leagues present
        Array _leagues = System.Enum.GetValues(typeof(Leagues)); // nationals, conference, Premier, First, Second, Junior
        
        // the number of teams in a full league system
        int teamsTotal = theLeagues.teamsPerLeague * _leagues.Length;

        int currTeam = 0;

        // for every league
        for (int j = 0; j < _leagues.Length; j++)
        {
            // for every team in the league
            for (int i = 0; i < theLeagues.teamsPerLeague; i++)
            {
                // generate team based on what team we're on out of possible # teams
                TeamProfile _profile = GenerateTeamStats(currTeam, teamsTotal, true);

                // generate name
                _profile.TeamName = GenerateTeamName();
                _profile.TinyTeamName = GenerateTinyName(_profile.TeamName.ToString());

                // The position is the global 0-based slot index, not a rank within one league.
                _profile.currentPosInLeague = _profile.prevPosInLeague = currTeam;
                _profile.AllPlayerNames = new List<string>();

                allTeamProfiles.Add(_profile);

                currTeam++;
            }
            
        }


        // make Brazil the fastest team
        allTeamProfiles[0].TeamName = "Brazil United";
        allTeamProfiles[0].TinyTeamName = "BRA";
		GenerateBespokeTeam(allTeamProfiles[0], 1f);

		// make the players team the worst - this is done so all levels are unlocked from the get-go
		string playerTeamName = "PlayerTeam United";

        if (ES2.Exists("SaveData.txt"))
        {
            using (ES2Reader reader = ES2Reader.Create("SaveData.txt"))
            {
                playerTeamName = reader.Read<string>("PlayerTeamName");
            }
        }

        // The last slot is replaced, but it keeps the position of the profile it replaces. The
        // name drawn for the old profile is thrown away.
        int playerTeamPos = allTeamProfiles[teamsTotal - 1].currentPosInLeague;
        // Every skill rolled here is zeroed on the next line. Only the colour and formation
        // offsets from this call survive.
        allTeamProfiles[teamsTotal - 1] = GenerateTeamStats(playerTeamPos, teamsTotal, false);
		GenerateBespokeTeam(allTeamProfiles[teamsTotal - 1], 0f);

        allTeamProfiles[teamsTotal - 1].prevPosInLeague = allTeamProfiles[teamsTotal - 1].currentPosInLeague = playerTeamPos;
        allTeamProfiles[teamsTotal - 1].TeamName = playerTeamName;
        allTeamProfiles[teamsTotal - 1].TinyTeamName = GenerateTinyName(playerTeamName);
        allTeamProfiles[teamsTotal - 1].isPlayerTeam = true;
        allTeamProfiles[teamsTotal - 1].AllPlayerNames = new List<string>();

        // set player team player names

        for (int i = 0; i < theLeagues.mother.teamManager.playersPerTeam; i++)
        {
            string playerName = playerNameGenerator.GenerateName();
            allTeamProfiles[teamsTotal - 1].AllPlayerNames.Add(playerName);
        }

        // override the stars name with saved? (this seems a bit pointless)
        if (ES2.Exists("SaveData.txt?tag=StarStrikerName"))
        {
            allTeamProfiles[teamsTotal - 1].AllPlayerNames[0] = ES2.Load<string>("SaveData.txt?tag=StarStrikerName");
        }

        // make the second-to-last team weak as well
		GenerateBespokeTeam(allTeamProfiles[teamsTotal - 2], 0f);

		// save new team
		SaveTeams();

		// load new team
		LoadInExistingTeams();
    }


    /// <summary>
    /// The name is read from SaveData.txt on every load, so a renamed player team replaces the
    /// stored name. Every skill is reset to 0, the same fields GenerateBespokeTeam sets.
    /// </summary>
    private void SetPlayerTeamSkillLevels()
    {
        PlayerTeamName = "PlayerTeam United";

        if (ES2.Exists("SaveData.txt"))
        {
            using (ES2Reader reader = ES2Reader.Create("SaveData.txt"))
            {
                PlayerTeamName = reader.Read<string>("PlayerTeamName");
            }
        }

        // find player team
        TeamProfile playerTeamProfile = null;
        // Only the first profile flagged isPlayerTeam is used.
        var _profiles = allTeamProfiles.ToArray();
        foreach (TeamProfile p in _profiles)
        {
            if (p.isPlayerTeam)
            {
                playerTeamProfile = p;
                break;
            }
        }
        
        // set name
        playerTeamProfile.TeamName = PlayerTeamName;
        playerTeamProfile.TinyTeamName = GenerateTinyName(PlayerTeamName);
        
        // set up skill levels wherease all will become 0
        playerTeamProfile.Aggression = 0f;
        playerTeamProfile.Teamplay = 0f;
        playerTeamProfile.Accuracy = 0f;
        playerTeamProfile.Cool = 0f;
        playerTeamProfile.Spread = 0f;
        playerTeamProfile.TackleFear = 0f;
        playerTeamProfile.Intimidation = 0f;
        playerTeamProfile.GoalShotDistance = 0f;
        playerTeamProfile.StrikerResponse = 0f;
        playerTeamProfile.BlockerResponse = 0f;
        playerTeamProfile.GoalieResponse = 0f;
        playerTeamProfile.GoalieRetrieveDist = 0f;
        playerTeamProfile.GoalieSpeedMultiplier = 0f;
        playerTeamProfile.GoalieIneptitude = 0f;
        playerTeamProfile.BallInterceptionDelay = 0f;
        playerTeamProfile.BaseMarkResponsiveness = 0f;
        playerTeamProfile.GoalieBallFinderSkill = 0f;
        playerTeamProfile.StandingPassDelay = 0f;
        playerTeamProfile.TacklePossessionSkill = 0f;
        playerTeamProfile.TacklePossessionEvade = 0f;
        playerTeamProfile.Aftertouch = 0f;
        playerTeamProfile.KickStrength = 0f;
        playerTeamProfile.Speed = 0f;

        // Force save our fixed team profiles
        SaveTeams();

    }

    




    public List<TeamProfile> GetAllTeams ()
    {
        // Returns the live list, so changes made by callers reach the next SaveTeams.
        return allTeamProfiles;
    }


    // generate skill levelts based on a float between 0 and 1
    // we use this to generate Quickplay difficulty levels directly
    public TeamProfile GenerateByFloat (float f)
    {
        // convert float into a number
        float lowSkillEnd = f * 100f; // 0 is bad
        // f runs from 0 (strongest) to 1 (weakest) as a position out of 100. The cast truncates: f
        // = 0.999 gives position 99.
        return GenerateTeamStats((int)lowSkillEnd, 100, true);
    }


    // return team profile skill levels, TRUE for difficulty effect
    public TeamProfile GenerateTeamStats(int position, int maxPositions, bool incDifficulty)
    {
        // this is a value through a curve which indicates hard worked average
        // we run the randomised values through a curve also defining overall averages
        // to ensure that lower leagues are still mostly inferior
        // teams can occasionally be exceptional
        float leagueHardWorkedAverage = Maths.GetFloatAsBetween(position, 0f, maxPositions, 0.9f, 0f);

        // start generating
        TeamProfile profile = new TeamProfile();

        // Every skill is rolled independently around the same league average, so one team can mix
        // strong and weak stats.
        profile.Aggression = RollSkill(leagueHardWorkedAverage, incDifficulty);
        profile.Teamplay = RollSkill(leagueHardWorkedAverage, incDifficulty);
        profile.Accuracy = RollSkill(leagueHardWorkedAverage, incDifficulty);
        profile.Cool = RollSkill(leagueHardWorkedAverage, incDifficulty);
        profile.Spread = RollSkill(leagueHardWorkedAverage, incDifficulty);
        profile.TackleFear = RollSkill(leagueHardWorkedAverage, incDifficulty);
        profile.Intimidation = RollSkill(leagueHardWorkedAverage, incDifficulty);
        profile.GoalShotDistance = RollSkill(leagueHardWorkedAverage, incDifficulty);

        profile.StrikerResponse = RollSkill(leagueHardWorkedAverage, incDifficulty);
        profile.BlockerResponse = RollSkill(leagueHardWorkedAverage, incDifficulty);
        profile.GoalieResponse = RollSkill(leagueHardWorkedAverage, incDifficulty);
        profile.GoalieRetrieveDist = RollSkill(leagueHardWorkedAverage, incDifficulty);
        profile.GoalieSpeedMultiplier = RollSkill(leagueHardWorkedAverage, incDifficulty);
        profile.GoalieIneptitude = RollSkill(leagueHardWorkedAverage, incDifficulty);

        profile.BallInterceptionDelay = RollSkill(leagueHardWorkedAverage, incDifficulty);
        profile.BaseMarkResponsiveness = RollSkill(leagueHardWorkedAverage, incDifficulty);
        profile.GoalieBallFinderSkill = RollSkill(leagueHardWorkedAverage, incDifficulty);
        profile.StandingPassDelay = RollSkill(leagueHardWorkedAverage, incDifficulty);
        profile.TacklePossessionSkill = RollSkill(leagueHardWorkedAverage, incDifficulty);
        profile.TacklePossessionEvade = RollSkill(leagueHardWorkedAverage, incDifficulty);

        profile.Aftertouch = RollSkill(leagueHardWorkedAverage, incDifficulty);
        profile.KickStrength = RollSkill(leagueHardWorkedAverage, incDifficulty);
        profile.Speed = RollSkill(leagueHardWorkedAverage, incDifficulty);

        // ASSIGN A RANDOM COLOUR AND CHECK SIMILARITIES
        Color randomColour = ColorHelper.RandomBrightColor();
        // avoid yellow and the player team colour
        while (randomColour.HowSimilar(Color.yellow) < 0.2f || randomColour.HowSimilar(theLeagues.PlayerTeamColour) < 0.2f)
        {
            randomColour = ColorHelper.RandomBrightColor();
        }
        profile.teamColour = randomColour;

        // set position
        profile.PlayerPosOffsets = new List<Vector3>();

        int playersPerTeam = theLeagues.mother.teamManager.playersPerTeam;


        // make offsets based on number of players if in qucik play
        if (theLeagues.mother.GetGameMode() == GameMode.QuickPlay)
        {
            // In QuickPlay the slider value decides the formation size. The cast truncates any
            // fraction.
            playersPerTeam = (int)theLeagues.mother.qpMenu.TeamSize.value;
        }


        // make line formation
        for (int j = 0; j < playersPerTeam; j++)
        {
            Vector3 newPos = Vector3.zero;
            // Integer halves. With 5 players, split is 2, so 2 form the line and 3 scatter. With 1
            // player, split is 0 and nobody forms the line.
            int split = playersPerTeam/2;
            // first half of the team forms a line near the goal
            if (j < split)
            {
                // Centres the line on x = 0 using integer maths. split 4 gives -15, -5, 5, 15.
                // split 3 gives -10, 0, 10.
                float x = j * 10 - ((split-1) * 10/ 2);
                // The int overload of Random.Range excludes its max, so z is only 20 or 21.
                newPos = new Vector3((x) + UnityEngine.Random.Range(-2f, 2f), 0f, UnityEngine.Random.Range(20,22));
            }
            else
            {
                // far pos in front of goal
                newPos = new Vector3(UnityEngine.Random.Range(-60, 60), 0f, UnityEngine.Random.Range(30,60));
            } 

            profile.PlayerPosOffsets.Add( newPos );
        }

        return profile;
    }


    // roll a skill
    public float RollSkill (float SkillLevel, bool incDifficulty)
    {
        // first, the base skill of the new team, based on its ranking/league level
        // using a cruve
        float leagueAverage = RandGenCurve.Evaluate(SkillLevel);
        // generate a number based on how much we want to modify us by
        float levelMod = SkillLevel + UnityEngine.Random.Range(-0.2f, 0.2f);

        // levelMod is kept in 0..1 after the ±0.2 jitter.
        if (levelMod < 0f)
        {
            levelMod = 0f;
        }

        if (levelMod > 1f)
        {
            levelMod = 1f;
        }

        // make our new skill between the modifier and the league average on a curve
        float theSkill = UnityEngine.Random.Range(levelMod, leagueAverage);


        // set a 10% chance that this matter doesn't matter, i.e. it's a bit of a surprise
        if (UnityEngine.Random.value < 0.1f)
        {
            // This can push a skill above 1, and the final clamp caps it.
            theSkill *= UnityEngine.Random.Range(0.6f, 3.5f);
        }

        
        // set a floor of our difficulty - basically the skill of the easiest team
        if (theSkill < theLeagues.difficulty)
        {
            // overall difficulty setting Quick Play - set everything to around here
            if (incDifficulty) // turned off for player team
            {
                // The lifted value is difficulty ±0.1, so it can still land just under difficulty.
                theSkill = theLeagues.difficulty + (UnityEngine.Random.Range(-0.1f, 0.1f));
            }
            
        }

        // final sanity check
        if (theSkill > 1f)
        {
            theSkill = 1f;
        }

        if (theSkill < 0f)
        {
            theSkill = 0f;
        }
        
        return theSkill;
    }


    // gets a float between 0 and max modifier
    public float GetModifier (float maxMod)
    {
        return UnityEngine.Random.Range(0f, maxMod);
    }

    // gets a random float between the skill mapped into the range and max range
    public float GetRangedMod(float skill, float minRange, float maxRange)
    {
        // convert skill to our range
        float bestResult = Maths.GetFloatAsBetween(skill, 0f, 1f, minRange, maxRange);

        // The result falls between the mapped skill and maxRange. A higher skill narrows the
        // spread toward maxRange.
        return UnityEngine.Random.Range(bestResult, maxRange);
    }


    public float GetStrictMod(float skill, float minRange, float maxRange)
    {
        // convert skill to our range
        float bestResult = Maths.GetFloatAsBetween(skill, 0f, 1f, minRange, maxRange);

        return bestResult;
    }
    

    /// <summary>
    /// Appends without clearing. Each placename gets one name, and a pattern and suffix are drawn
    /// per name.
    /// </summary>
    private void GenerateTeamNameList ()
    {
        Debug.Log("length is " + theLeagues.teamsPerLeague + " and placenames length is " + placenames.Length);
        for (int i = 0; i < placenames.Length; i++)
        {
            string _pattern = patterns[UnityEngine.Random.Range(0, patterns.Length)];

            _pattern = _pattern.Replace("^placename", placenames[i]);
            _pattern = _pattern.Replace("^teamsuffix", teamsuffixes[UnityEngine.Random.Range(0, teamsuffixes.Length)]);

            allPotentialTeamNames.Add(_pattern);
        }

    }


    // gets one and then removes it from the list of remaining entries
    private string GenerateTeamName ()
    {
        // When the pool is empty, Range(0, 0) returns 0 and the next line throws.
        int nameIndex = UnityEngine.Random.Range(0, allPotentialTeamNames.Count);

        string _name = allPotentialTeamNames[nameIndex];
        allPotentialTeamNames.RemoveAt(nameIndex);

        return _name;
    }


    // generate a tiny name based on string of their first big name, e.g. ANFC for Arsenal FC
    private string GenerateTinyName (string bigName)
    {
        // split string on spaces to form array of words
        string[] nameArr = bigName.Split(' ');
        
        string finalName = String.Empty;

        // with every word...
        foreach (string s in nameArr)
        {
            // Consecutive spaces produce empty entries, and Substring on those would throw.
            if (s.Length == 0) continue;

            // grab the first character and append to our final
            finalName += s.Substring(0, 1);
        }

        // check min length requirements, if just United, make it one shorter
        if (finalName.Length <= 2)
        {
            finalName = bigName.Truncate(2);
        }
        else
        {
            finalName = finalName.Truncate(2);
        }

        finalName += "U";

        return finalName;
    }

	
}
