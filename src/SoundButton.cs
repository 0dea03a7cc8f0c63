/*
 * Toggles the sound setting kept in PlayerPrefs under "sound" (1 on, 0 off) and shows it through
 * comboBox.Switch. A missing key counts as on and is written as 1. Turning sound on plays sound 0,
 * and every click calls User.RefreshData.
 */
using UnityEngine;

public class SoundButton : MonoBehaviour {

	public bool isSoundOn;
	public ComboBox comboBox;

	// Use this for initialization
	void Start () {
		if(!PlayerPrefs.HasKey("sound") || PlayerPrefs.GetInt("sound")==1){
			PlayerPrefs.SetInt("sound",1);
			comboBox.Switch(1);
			isSoundOn = true;
		} else {
			comboBox.Switch(0);
			isSoundOn = false;
		}
	}
	
	public void OnPointerClick(){

		if(isSoundOn){
			isSoundOn = false;
			PlayerPrefs.SetInt("sound",0);
			comboBox.Switch(0);
		} else {
			isSoundOn = true;
			PlayerPrefs.SetInt("sound",1);
			comboBox.Switch(1);
			AudioManager.instance.PlaySound(0);
		}
		User.RefreshData();
	}
}
