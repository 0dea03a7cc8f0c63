/*
 * Serializable transaction records. The first is a plain transaction, and the second has the same
 * fields plus an id. SyncData also carries a resource list and a commited flag, and it holds
 * level, puzzle and resource as strings rather than ints.
 */
using System;
[Serializable]
public class TransactionJson  {
	public string reason;
	public string name;
	public int amount;
	public string timestamp;
	public int level;
	public int puzzle;
	public int resource;
	public string lang;


}

[Serializable]
public class TransactionWithIDJson  {
	public int id;
	public string reason;
	public string name;
	public int amount;
	public string timestamp;
	public int level;
	public int puzzle;
	public int resource;
	public string lang;


}

[Serializable]
public class SyncData{
	public int id;
	public string name;
	public int amount;
	public System.Collections.Generic.List<LoginResources> resources;
	public string reason;
	public string timestamp;
	public string level;
	public string puzzle;
	public string resource;
	public string lang;
	public bool commited;

}
