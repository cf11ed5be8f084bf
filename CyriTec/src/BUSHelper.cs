using UnityEngine;
using Vectrosity;
using System.Collections.Generic;
using System;

/// <summary>
/// Class containing some static methods that are not big enough to have a class of their own.
/// </summary>
public static class BUSHelper
{
    public const int NPC_VO_VARIATION_COUNT = 5;
    private const int npcDriverSkillLevelCount = 6;

    public static Dictionary<Character, int> npcVoiceDictionary = new Dictionary<Character, int>();


    /// <summary>
    /// Extracts the position where the player should put his or her butt on when seating on a vehicle. 
    /// </summary>
    /// <returns>The seat position.</returns>
    /// <param name="seatCenter">The center seat transform</param>
    public static Vector3 extractSeatPosition(Transform seatCenter)
	{
        // Fixed offset in seat space: 0.5 forward and 0.55 down from the seat centre, so it
        // follows the seat's rotation.
        return seatCenter.position + seatCenter.forward * 0.5f - seatCenter.up * 0.55f;
	}

	/// <summary>
	/// Gets the velocity of a collider, but in a very eccentric way. If a collider is a puppet, 
	/// we will use Puppet logic to determine its velocity. In all other cases we will just use its normal velocity attribute.
	/// </summary>
	/// <returns>The velocity.</returns>
	/// <param name="coll">The collider used.</param>
	public static Vector3 getColliderVelocity(Collider coll) {
		// A collider without a Rigidbody is treated as stationary.
		if(coll == null || coll.attachedRigidbody == null) {
			return Vector.Zero;
		}
		Puppet puppet = coll.attachedRigidbody.GetComponent<Puppet>();
		if(puppet != null) {
			return puppet.getVelocity();
		} else {
			return coll.attachedRigidbody.velocity;
		}
	}

    /// <summary>
    /// Returns a formatted time string with minutes:seconds as output. E.g. 2:05 for a duration of 125 seconds
    /// </summary>
    public static string getFormatedTime(float seconds) {
        // Rounds first, so 59.6 seconds becomes 60 and prints "1:00", not "0:60".
        int totalSeconds = Mathf.RoundToInt(seconds);
        int minutes = Mathf.FloorToInt(totalSeconds / 60f);
        return minutes + ":" + Mathf.RoundToInt(Mathf.Repeat(totalSeconds, 60)).ToString("00");
    }

    public static string getRandomLocaKey(string prefix) {
        int index = 0;
        // Counts keys prefix0, prefix1, ... until the first gap, so numbering must be contiguous
        // from 0. If prefix0 is missing, Range(0, 0) returns 0 and prefix0 is returned anyway.
        while(Language.Has(prefix + index)) {
            index++;
        }
        return prefix + UnityEngine.Random.Range(0, index);
    }

    public static int getLocaKeyCountByPrefix(string prefix) {
        int index = 0;
        while(Language.Has(prefix + index)) {
            index++;
        }
        return index;
    }
    
    public static string getSkillLevelDescFrom(float efficiency) {
        return Language.Get("ui_driverSkill_" + getSkillLevelFrom(efficiency));
    }

    /// <summary>
    /// Maps efficiency linearly onto levels 0..5 across the configured min/max. E.g. min 0.5, max
    /// 1.0, efficiency 0.8: 0.3 / 0.5 = 0.6, times 5 gives level 3. Requires max greater than min.
    /// </summary>
    public static int getSkillLevelFrom(float efficiency) {

        efficiency -= Config.data.minMaxNPCDriverEfficiency.x;
        efficiency /= (Config.data.minMaxNPCDriverEfficiency.y - Config.data.minMaxNPCDriverEfficiency.x);
        return Mathf.Clamp(Mathf.RoundToInt(efficiency * 5), 0, 5);
    }

    public static bool isMaxSkillLevel(float eff) {
        return getSkillLevelFrom(eff) >= 5;
    }

    public static float getEfficiencyLevelUp() {
        // Efficiency gained per skill level, e.g. (1.0 - 0.5) / 5 = 0.1.
        return (Config.data.minMaxNPCDriverEfficiency.y - Config.data.minMaxNPCDriverEfficiency.x) / 5;
    }

    /// <summary>
    /// Order matters: the same stops in a different sequence count as different routes.
    /// </summary>
    public static bool areRoutesSame(IList<int> routeA, IList<int> routeB) {
        if(routeA.Count != routeB.Count) {
            return false;
        }
        for(int i = 0; i < routeA.Count; i++) {
            if(routeA[i] != routeB[i]) {
                return false;
            }
        }
        return true;
    }
    
    public static float getRouteNetworkLength(IList<Company.CompanyData.RouteInfo> routes) {
        float ret = 0;
        foreach(Company.CompanyData.RouteInfo route in routes) {
            ret += BusRouteRuntime.calcRouteLength(route.route);
        }
        return ret;
    }


    public static AudioClip getNPCVoiceOver(GARRETRALocaKey key, Character npc) {
        Dictionary<LanguageCode, Dictionary<string, List<int>>> db = VoiceOverDB.Instance.voiceDatabase; 
        LanguageCode language = Language.CurrentLanguage();
        if(!db.ContainsKey(language)) {
            language = LanguageCode.EN;
        }
        if(db.ContainsKey(language)) {
            string loca = key.getKey() + getGenderSuffix(npc.gender);
            if(db[language].ContainsKey(loca)) {
                List<int> possibleIndizes = db[language][loca];
                // An NPC keeps its cached variation across keys while that index exists for the
                // current key. Otherwise a new one is picked and stored.
                if(!npcVoiceDictionary.ContainsKey(npc) || !possibleIndizes.Contains(npcVoiceDictionary[npc])) {
                    npcVoiceDictionary[npc] = possibleIndizes[(int) (UnityEngine.Random.value * possibleIndizes.Count)];
                }
                return getNPCVoiceOver(key, npc.gender, npcVoiceDictionary[npc]);
            } else {
                Debug.LogError("BUSHelper: The language " + language + " does not contain the given key " + loca);
                return null;
            }
        }  else {
            Debug.LogError("BUSHelper: There are no audio files for the given language " + language + " in the VO Database!");
            return null;
        }
    }
    

    public static AudioClip getNPCVoiceOver(GARRETRALocaKey key, Character.Gender gender, int index) {
        string genderSuffix = getGenderSuffix(gender);
        // Index 0 maps to the bare name with no "_0"; e.g. key "hi", female, index 2 loads
        // "hi_F_2".
        AudioClip ret = getVoiceOver(key.getKey() + genderSuffix + (index > 0 ? "_" + index : String.Empty));
        return ret;
    }

    private static string getGenderSuffix(Character.Gender gender) {
        return (gender == Character.Gender.Female ? "_F" : "_M");
    }

    public static AudioClip getVoiceOver(GARRETRALocaKey key) {
        return getVoiceOver(key.getKey());
    }

    private static AudioClip getVoiceOver(string locaKey) {
        // first try to find it the current language and then in english
        AudioClip ret = getVoiceOver(Language.CurrentLanguage(), locaKey);

        // Falls back to English only when the current language has no clip, and skips a second
        // lookup when already English.
        if(ret == null && Language.CurrentLanguage() != LanguageCode.EN) {
          ret =  getVoiceOver(LanguageCode.EN, locaKey);
        }
        return ret;
    }

    private static AudioClip getVoiceOver(LanguageCode language, string key) {
        string path = "VoiceOver/" + language + "/";
        AudioClip toReturn = Resources.Load(path + key) as AudioClip;
        // With no plain clip, the first indexed female variant is tried, then the male one. Both
        // need an entry in the voice database for that language.
        if(toReturn == null) { // search for gender versions
            var db = VoiceOverDB.Instance.voiceDatabase;
            if(db.ContainsKey(language)) {
                string female = key + getGenderSuffix(Character.Gender.Female);
                if(db[language].ContainsKey(female)) {
                    toReturn = Resources.Load(path + female + "_" + db[language][female][0]) as AudioClip;
                }
                string male = key + getGenderSuffix(Character.Gender.Male);
                if(toReturn == null && db[language].ContainsKey(male)) {
                    toReturn = Resources.Load(path + male + "_" + db[language][male][0]) as AudioClip;
                }
            }
           
        }
        return toReturn;
    }

    /// <summary>
    /// Packs two ints in one single int. In this case we ignore everything that is above 65535 for either value
    /// </summary>
    /// <param name="a">The value stored in the lower 16 bits.</param>
    /// <param name="b">The value stored in the upper bits.</param>
    public static int packInts(int a, int b) {
        int c = a;
        // Example: packInts(3, 2) = 2 * 65536 + 3 = 131075.
        c |= (b << 16);
        return c;
    }

    public static void unpackInts(int data, out int a, out int b) {
        // Arithmetic shift, so a negative b is restored with its sign.
        b = (data >> 16);
        a = (data & 65535);
    }

}
