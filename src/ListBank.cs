/*
 * Serves the fixed numbers 1 to 10 as strings through a static Instance set in Awake.
 */
using UnityEngine;

public class ListBank : MonoBehaviour {
	public static ListBank Instance;
	
	void Awake(){
		Instance=this;
	}
	
	private int[] contents = {1,2,3,4,5,6,7,8,9,10};
	
	
	public string getListContent(int index){
		
		return contents[index]+"";
	}
	
	public int getListLength(){
		return contents.Length;
	}
}
