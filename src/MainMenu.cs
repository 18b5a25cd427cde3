/*
 * Main menu with play, music and sound buttons whose states are stored in PlayerPrefs, where 0
 * means on and 1 means off. On first launch, Start plays music and marks "first". On later
 * launches it applies the saved MusicON and Sound values to the audio source and the button
 * textures. Update toggles these values when a touch begins on a button, loads LevelSelection when
 * a touch ends over play, and on Android handles Back through level_to_load.
 */
using UnityEngine;
using System.Collections;


[System.Serializable]
public class MainMenu : MonoBehaviour {
	
	public GUITexture play;
	public GUITexture music;
	public GUITexture sound;
	public Texture2D[] playSelectors;
	public Texture2D[] musicSelectors;
	public Texture2D[] soundSelectors;
	public bool quit;
	public static bool menu_back_press;
	public AudioClip button_click;
	public virtual IEnumerator Start (){
		quit = false;
		Time.timeScale = 1;
		
		// GetInt returns 0 for a missing key, so a fresh install takes this branch.
		if(PlayerPrefs.GetInt("first") == 0)
		{
			PlayerPrefs.SetInt("first",1);
			audio.Play();
			music.texture = musicSelectors[0];
		}
		else if(PlayerPrefs.GetInt("first") == 1)
		{
			if(PlayerPrefs.GetInt("MusicON") == 0)
			{
				audio.Play();
				music.texture = musicSelectors[0];
			}
			else if(PlayerPrefs.GetInt("MusicON") == 1)
			{
				audio.Stop();
				music.texture = musicSelectors[1];
			}
			
			
			if(PlayerPrefs.GetInt("Sound") == 0)
				sound.texture = soundSelectors[0];
			else if(PlayerPrefs.GetInt("Sound") == 1)
				sound.texture = soundSelectors[1];
			
		}
		
		menu_back_press = false;
		
		Debug.Log(PlayerPrefs.GetInt("MusicON"));
		yield return new WaitForSeconds(1);
		
	}
	
	public virtual void Update (){
		if(Application.platform == RuntimePlatform.Android)
		{
			// GetKey stays true while Back is held, so a coroutine starts every held frame. The
			// app quits only once one of them has set quit after 0.4 seconds, by a long hold or a
			// later press.
			if( Input.GetKey(KeyCode.Escape) )
			{
				StartCoroutine(level_to_load());			
				
				if(quit == true)
					Application.Quit();				
			}
		}
		
		if(Input.touchCount > 0 )
		{
			foreach(Touch touch in Input.touches )
			{
				if( touch.phase == TouchPhase.Began )
				{   
					if(play.HitTest(touch.position))  																	
					{  
						// With music off, touching play stops the source instead of clicking.
						if(PlayerPrefs.GetInt("MusicON") == 0)
							audio.PlayOneShot(button_click);
						else if(PlayerPrefs.GetInt("MusicON") == 1)
							audio.Stop();
						
						play.texture = playSelectors[1];
					}
					else if(music.HitTest(touch.position)) 
					{ 	
						audio.PlayOneShot(button_click);
						if(PlayerPrefs.GetInt("MusicON") == 0)
						{
							PlayerPrefs.SetInt("MusicON",1);
							audio.Stop();
							music.texture = musicSelectors[1];
						}
						else if(PlayerPrefs.GetInt("MusicON") == 1)
						{
							PlayerPrefs.SetInt("MusicON",0);
							audio.Play();
							music.texture = musicSelectors[0];
						}
						
					}
					else if(sound.HitTest(touch.position)) 
					{ 	
						audio.PlayOneShot(button_click);
						// GameOver reads this value to decide whether to play music and button
						// clicks.
						if(PlayerPrefs.GetInt("Sound") == 0)
						{
							PlayerPrefs.SetInt("Sound",1);
							sound.texture = soundSelectors[1];
						}
						else if(PlayerPrefs.GetInt("Sound") == 1)
						{
							PlayerPrefs.SetInt("Sound",0);
							sound.texture = soundSelectors[0];
						}
						
					}
					
				} 
				else if(touch.phase == TouchPhase.Ended)
				{  
					if(play.HitTest(touch.position))																			
						Application.LoadLevel("LevelSelection");
					else if(music.HitTest(touch.position))
					{
					}
					
					// The play button's highlight is cleared on every touch end, including touches
					// that end elsewhere.
					play.texture = playSelectors[0];
					
				}
			}	
		}
		
	}
	
	
	/// <summary>
	/// Started by Back: 0.4 s later it arms quit and sets menu_back_press.
	/// </summary>
	public virtual IEnumerator level_to_load (){
		yield return new WaitForSeconds(0.4f);
		quit = true;
		menu_back_press = true;
	}
	
}
