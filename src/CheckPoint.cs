using UnityEngine;
using System.Collections;

/// <summary>
/// A mission checkpoint trigger. The player's car (tagged "Player") entering it adds one to
/// GameManager.checkPoint, and the checkpoint hides itself so that it counts once.
/// </summary>
[System.Serializable]
public class CheckPoint : MonoBehaviour {
	
	public virtual void OnTriggerEnter (Collider other){
		if(other.gameObject.tag == "Player")
		{
			GameManager.checkPoint++;
			gameObject.SetActive(false);
		}
	}
}
