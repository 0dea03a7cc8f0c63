/*
 * Stores GameManager.instance.saveData as a single BinaryFormatter file under Unity's
 * persistentDataPath, and can read it back or delete it. Loading replaces the in-memory saveData
 * with the deserialized object. Each method returns true or false instead of throwing, and any
 * exception is written to the Unity log.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class SaveLoad {

	static string _gameSavePath = Application.persistentDataPath + "/wordcraft_savefile.dat";
	
	public static bool saveGameState() {
		Debug.Log ("Trying to save... "+Time.time);
		try {
				BinaryFormatter bf = new BinaryFormatter();
				using FileStream file = File.Create (_gameSavePath);
				bf.Serialize(file, GameManager.instance.saveData);
				file.Close(); 
		} catch(Exception ex){
				Debug.Log (ex);
				return false;
		}
		return true;
	}

	public static bool loadGameState(){
		if(File.Exists(_gameSavePath)){
			try {
				BinaryFormatter bf = new BinaryFormatter();
				using FileStream file = File.Open (_gameSavePath, FileMode.Open);
				GameManager.instance.saveData = (SaveData)bf.Deserialize (file);
				file.Close();
				Debug.Log ("Save File Loaded");
				return true;
			} catch(Exception ex){
				Debug.Log (ex);
				return false;
			}
		} else {
			// With no file on disk, saveData is left as it was and the caller gets false.
			return false;
		}
	}

	public static bool removeGameState(){
		if(File.Exists(_gameSavePath)){
			try {
				File.Delete (_gameSavePath);
				return true;
			} catch(Exception ex){
				Debug.Log (ex);
				return false;
			}
		}
		// A missing file counts as already removed, so this also returns true.
		return true;
	}

}
