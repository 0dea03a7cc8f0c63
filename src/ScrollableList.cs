using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class ScrollableList : MonoBehaviour {

	public GameObject itemPrefab;
	public int itemCount = 10;
	public int columnCount = 1;
	/// <summary>
	/// columnCount must be at least 1, because the integer division and modulo below throw on zero.
	/// </summary>
	void Start () {
		RectTransform rowRectTransform = itemPrefab.GetComponent<RectTransform>();
		RectTransform containerRectTransform = gameObject.GetComponent<RectTransform>();
		//calculate the width and height of each child item.
		float width = containerRectTransform.rect.width/columnCount;
		// Items are scaled to the column width and keep the prefab's aspect ratio: a 100x50 prefab
		// in a 300-wide single column becomes 300x150.
		float ratio = width/rowRectTransform.rect.width;
		float height = rowRectTransform.rect.height*ratio;
		// Ceiling division: 10 items in 3 columns give 3 full rows plus one partial row, so 4.
		int rowCount = itemCount/columnCount;
		if(itemCount%columnCount>0)
			rowCount++;
		//adjust the height of the container so that it will just barely fit all its children
		float scrollHeight = height*rowCount;
		containerRectTransform.offsetMin = new Vector2(containerRectTransform.offsetMin.x, -scrollHeight/2);
		containerRectTransform.offsetMax = new Vector2(containerRectTransform.offsetMax.x, scrollHeight/2);
		// Rows count from 1 because y is an item's bottom edge: row 1 spans from the container top
		// minus one height up to the top.
		int j=0;
		for(int i=0; i < itemCount; i++) {
			//this is used instead of a double for loop because itemCount may not fit perfectly into the rows/columns
			if(i%columnCount==0)
				j++;
			
			//create a new item, name it, and set the parent
			GameObject newItem = Instantiate(itemPrefab) as GameObject;
			newItem.name = gameObject.name + " item at (" + i + "," + j + ")";
			newItem.transform.SetParent(transform);
			
			RectTransform rectTransform = newItem.GetComponent<RectTransform>();
			
			//x and y are calculated such that every item fits exactly into the content area, without any excess space on the sides.
			//(0,0) is the upper left corner of the Content area
			float x = -containerRectTransform.rect.width/2 + width*(i%columnCount);
			float y = containerRectTransform.rect.height/2 - height*j;
			rectTransform.offsetMin = new Vector2(x, y);
			x = rectTransform.offsetMin.x + width;
			y = rectTransform.offsetMin.y + height;
			rectTransform.offsetMax = new Vector2(x, y);
			 		 
			
		}
	}
}
