/*
 * Serializable request and reply shapes for login. UserJson nests a device description and a user
 * name, both created with the object so neither starts null. LoginData is the reply, carrying
 * user, device, resources, store products, configuration entries and daily reward data.
 */
using System.Collections.Generic;
using System;
[Serializable]
public class UserJson {
	public device device = new device();
	public user user = new user ();
}


[Serializable]
public class device {
	public string brand_model;
	public string brand_name;
	public string platform_name;
	public string platform_version;
	public string token;
	public string language;
}


[Serializable]
public class user {
	public string first_name;
	public string last_name;
}
 

[Serializable]
public class LoginData {
	public int id;
	public LoginUser user;
	public LoginDevice device;
	public List<LoginResources> resources;
	public List<LoginProducts> products;
	public List<LoginConfiguration> configuration;
	public List<DailyRewardData> daily;


}

[Serializable]
public class LoginUser{
	public int id;
	public string email;
	public string facebook_id;
	public List<LoginState> states;

}

[Serializable]
public class LoginDevice{
	public int id;
	public string token; 
	public string secret;
	public string language;
}

[Serializable]
public class LoginResources{
	public string name;
	public int amount;
}

[Serializable]
public class LoginProducts{
	public string name;
	public string label;
	/// <summary>
	/// One text per language code, plus an id field.
	/// </summary>
	public Labels labels;
	public int amount;
	public bool consumable;
	public string category;
	public int product_order;
	public string image;
	public string attribution_key;
	public int bonus_amount;
	public bool most_popular;
	/// <summary>
	/// most_popular and best_deal are separate flags, so a product may carry both or neither.
	/// </summary>
	public bool best_deal;	
}

[Serializable]
public class Labels{
	public string id;
	public string pl;
	public string it;
	public string es;
	public string en;
	public string tr;
	public string de;
	public string ru;
	public string fr;
	public string az;
	public string fi;
	public string pt;
}

[Serializable]
public class LoginConfiguration {
	public string name;
	/// <summary>
	/// Each configuration value is kept as a string with a name and a group, whatever type it
	/// stands for.
	/// </summary>
	public string value;
	public string group;
}

[Serializable]
public class DailyRewardData{
	public int remaining;
	public int step;
	public int amount;
	public string name;
}
