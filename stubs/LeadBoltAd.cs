// A plain stand-in for the LeadBolt ad service's component (ad services are not rebuilt here):
// showAds only counts and logs the request.
using UnityEngine;

public class LeadBoltAd : MonoBehaviour {
	public int adsShown;

	public virtual void showAds (){
		adsShown++;
		Debug.Log("LeadBoltAd: showAds");
	}
}
