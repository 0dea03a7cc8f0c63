using UnityEngine;

/// <summary>
/// A switch of several looks (for the on/off buttons: 0 off, 1 on); Switch(i) shows option i only.
/// </summary>
public class ComboBox : MonoBehaviour
{
	public GameObject[] options;

	public int Selected { get; private set; }

	public void Switch (int index)
	{
		Selected = index;
		for (int i = 0; i < options.Length; i++)
			options [i].SetActive (i == index);
	}
}
