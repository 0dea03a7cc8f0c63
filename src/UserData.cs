/*
 * Serializable shapes for a user's account and game state. These are Facebook profile fields, an
 * order with resources and currency, and a UserState bundling profile, resources, progress and
 * hint dictionaries. Each hint record pairs a puzzle number with int letter hints or bool category
 * flags, kept in separate en, es and tr lists.
 */
using System.Collections.Generic;
using System; 
[Serializable]
public class FacebookData
{
	public string id;
	public string first_name;
	public string email;
}
[Serializable]
public class OrderData
{
	public List<LoginResources> resources;
	public string currency;
}

[Serializable]
public class UserState{
	public FacebookData fbData;
	public List<LoginResources> resources;
	public UserProgress progress;
	public HintDicts hintDictionaries;
}


[Serializable]
public class UserProgress{
	public int level;
	public int puzzle;
	public string lang;
	public string spent_resource;
	public int spent_amount;
	public int spent_time; 
	public ResourceUsage resource_usage;

}

[Serializable]
public class ResourceUsage{
	public int[] letters;
	public bool[] categories;
}

[Serializable]
public class HintDicts
{
	public List<HintLetterDict> hints_en; 
	public List<HintLetterDict> hints_es;
	public List<HintLetterDict> hints_tr;
	public List<HintCategoryDict> cat_en;
	public List<HintCategoryDict> cat_es;
	public List<HintCategoryDict> cat_tr;

}
[Serializable]
public class HintLetterDict
{
	public int puzzle;
	public int[] hints;
}
[Serializable]
public class HintCategoryDict
{
	public int puzzle;
	public bool[] hints;
}

[Serializable]
public class FacebookLogin {
	public int id;
	public string email;
	public string facebook_id;
	public string facebook_token; 
	public List<LoginResources> resources;
	public int level;
	/// <summary>
	/// Level, puzzle and language arrive as strings in each LoginState, unlike the int fields of
	/// UserProgress.
	/// </summary>
	public List<LoginState> states;
}
[Serializable]
public class LoginState{
	public string level;
	public string puzzle;
	public string lang;
}

[Serializable]
public class LoginStates{
	public List<LoginState> states;
}
[Serializable]
public class GetInvitationList{
	public List<string> invited_users;
	/// <summary>
	/// The list starts empty rather than null, so names can be added to a new instance right away.
	/// </summary>
	public GetInvitationList(){
		invited_users	= new List<string>();

	}
}
