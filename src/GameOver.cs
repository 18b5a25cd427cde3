/*
 * Game-over screen with replay and quit buttons. Start plays or stops audio based on the Sound
 * pref, and sends showAds to a scene object found by name. After 2.5 seconds it nearly freezes
 * time. While GameManager.is_game_over is set, Update highlights a button when a touch begins on
 * it. When a touch ends, it restores normal time and then reloads the current scene or opens
 * LevelSelection.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class GameOver : MonoBehaviour {

	public GUITexture rePlay;
	public GUITexture quit;
	public Texture2D[] rePlaySelectors;
	public Texture2D[] quitSelectors;
	public AudioClip button_click;
	
	public virtual IEnumerator Start (){
		if(PlayerPrefs.GetInt("Sound") == 0)
			audio.Play();
		else if(PlayerPrefs.GetInt("Sound") == 1)
			audio.Stop ();
		
		GameObject.Find("LeadBoltAd").SendMessage("showAds");
		
		// This wait uses scaled time and runs before the slowdown, so it lasts 2.5 real seconds.
		yield return new WaitForSeconds(2.5f);
		
		Time.timeScale = 0.001f;
	}
	
	public virtual void Update (){
		if(GameManager.is_game_over){
			
			
			if(Input.touchCount > 0 )
			{
				foreach(Touch touch in Input.touches )
				{
					if( touch.phase == TouchPhase.Began )
					{   
						if(rePlay.HitTest(touch.position))  																	
						{  
							if(PlayerPrefs.GetInt("Sound") == 0)
								audio.PlayOneShot(button_click);
							rePlay.texture = rePlaySelectors[1];
						}
						else if(quit.HitTest(touch.position)) 
						{ 	
							if(PlayerPrefs.GetInt("Sound") == 0)
								audio.PlayOneShot(button_click);
							quit.texture = quitSelectors[1];														
						}
					} 
					else if(touch.phase == TouchPhase.Ended)
					{  
						if(rePlay.HitTest(touch.position))	
						{																				
							
							// timeScale carries across scene loads, so it is restored before
							// loading.
							Time.timeScale = 1;																 
							Application.LoadLevel(Application.loadedLevel); 																																																		
						}
						
						else if(quit.HitTest(touch.position))	
						{																				
							
							Time.timeScale = 1;
							Application.LoadLevel("LevelSelection");																																																				
						}
						
						// Both textures return to normal on every touch end, wherever the touch
						// ended.
						rePlay.texture = rePlaySelectors[0];
						quit.texture = quitSelectors[0];
					}
				}	
			}
		} // end of is game over
	} // end of update
	
} // end of game over class
