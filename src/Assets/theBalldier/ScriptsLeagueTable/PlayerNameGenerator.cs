/*
 * Builds a pool of display names by pairing each first name with a random surname through a text
 * pattern, then hands names out at random without repeating one. The pool is built lazily on the
 * first GenerateName call and is never refilled, so it holds one entry per first name and shrinks
 * by one with each call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System;


public class PlayerNameGenerator : MonoBehaviour {

	/// <summary>
	/// GenerateNameList appends rather than replaces, so any entries already in the list stay in
	/// the pool alongside the generated ones.
	/// </summary>
	public List<string> allPotentialNames;
	/// <summary>
	/// Guards the lazy build in GenerateName; once true, the pool is not rebuilt even after it has
	/// been emptied.
	/// </summary>
	private bool nameListGenerated = false;

    /// <summary>
    /// GenerateNameList replaces the ^firstname and ^surname tokens by plain string substitution;
    /// with one pattern, every name is a first name, a space and a surname.
    /// </summary>
    private string[] patterns = new string[]
    {
        "^firstname ^surname"
    };

    private string[] firstnames = new string[] {
        "Chaz", "Chad", "Chopper", "Joey", "Bazzle", "Josh", "Cameron", "Bazza", "Todd", "Spit", "Hitler", "Shane", "Shay",
        "Vegas", "Dalton", "Maximum", "Hashtag", "Thrash", "Jizz", "Ronno", "Deano", "Dean", "Steveo", "Jake", "Jax",
        "Jaz", "Fizz", "Fox", "Solarium", "Teddy", "Gazzo", "Hazzo", "Hazzer", "Hax", "Baz", "Biz", "Tucker", "Shazzer",
        "Rex", "Raxx", "Kezza", "Drake", "Drax", "Draxx", "Drez", "Johnny", "Jonno", "Willo", "Whizzer", "Wazzer", "Ugz",
        "Hammo", "Duz", "Rian", "Dayniel", "Jymmi", "Fraza", "Jakk", "Jimmy", "Henro", "Lux", "Laz", "Lad", "Laddo", "Jumbo",
        "Jimbo", "Wayne", "Wazza", "Chase", "Dan", "Danny", "Denny", "Ace", "Red", "Joe", "Spuddo", "Horatio", "Luz", "Mongo",
        "Milton", "Mazza", "Frobert", "Diss", "Drake", "Kanya", "Kinzo", "Kinga", "Bozza", "Baggo", "Don", "Quinn",
        "Jakx", "J-Pop", "J-Man", "Justyn", "Clyve", "Clyde", "Bigwig", "Z", "Xan", "Zan", "J-Blo", "Jonster", "Doz", "Faff", "Fuzzo",
        "T", "Hurston", "Dwazz", "Skill", "Topper", "Fang", "Bang", "Z-dop", "Sazz", "Tazz", "Bigz", "Hitt", "Roldonio", "Trazz",
        "Fazz", "G-G", "Fest", "Bruv", "Xyvier", "Xavid", "Xaniel", "X-man", "X-Bibble", "The Z", "Gold", "Chainz", "Hyzz", "Popz", "Rood",
        "Rude", "Dude", "Jolyon", "Zolyon", "Zoltor", "Jwyl", "Juzztyn", "Frazzle", "Archie", "Vi-Vi"
    };

    private string[] surnames = new string[] {
        "Flashheart", "Dynamo", "Swift", "Roaster", "Humpington", "Madman", "Fizzle", "Frazzler", "Electron", "Zipper",
        "Wallop", "Bamboozle", "Basher", "Chops", "Hunter", "Scanters", "Sterling", "Sublime", "Showboater", "Dazzler",
        "Marshall", "Flash", "Jinx", "Raven", "Steele", "Scott", "Chaste", "Toronto", "Beckfield", "Swish", "DeLux",
        "Plush", "Gallant", "Swank", "Dapper", "Blaze", "Jet", "Flame", "Charisma", "Gallop", "Sprint", "Speed", "Sailboat",
        "Hurtle", "Scooter", "Spy", "Coolman", "English", "DeBriton", "Zing", "Napper", "Zapper", "Zappo", "Xav", "Freeman",
        "Blazer", "Trailblazer", "Blingo", "Zapp", "Biffy", "Killzone", "Chazman", "Dropzone", "Danger", "Slick", "Hoodwink",
        "Blade", "Rapier", "Maverick", "Jacknife", "Deadeye", "Kicker", "Xavier", "Wazwaz", "Bumbles", "Zazz", "Lehr",
        "Harrington", "Zooney", "Zole", "Bizzo", "Hangz", "Nyle", "Stone", "Rock", "Hardo"
    };

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Walks the first names in order so each appears exactly once in the pool, while the pattern
	/// and surname are drawn at random, so surnames may repeat. Integer Random.Range excludes its
	/// upper bound, so indexes stay inside each array.
	/// </summary>
	void GenerateNameList()
	{
		//ADD ALL TOGETHER HERE!!!
		for (int i = 0; i < firstnames.Length; i++)
		{
            string pattern = patterns[UnityEngine.Random.Range(0, patterns.Length)];
            pattern = pattern.Replace("^firstname", firstnames[i]);
            pattern = pattern.Replace("^surname", surnames[UnityEngine.Random.Range(0, surnames.Length)]);
            allPotentialNames.Add(pattern);
        }
	}

	public string GenerateName()
	{
		if (nameListGenerated == false)
		{
			GenerateNameList();
			nameListGenerated = true;
		}

		//RETURN NAME
			//GRAB ONE AT RANDOM CURRENTLY :/

		int nameIndex = UnityEngine.Random.Range(0, allPotentialNames.Count);
		// Random.Range(0, Count) excludes Count; on an empty pool it returns 0 and the indexer
		// throws, so callers must not ask for more names than there are first names.
		string returnedString = allPotentialNames[nameIndex];

		//SINCE ITS BEEN USED, KILL IT!
		allPotentialNames.RemoveAt(nameIndex);

		return returnedString;
	}
}
