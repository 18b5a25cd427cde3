/*
 * Runs one timed mission. Start reads the "level" PlayerPrefs value, activates the matching
 * mission object and instruction text, and sets completionTime. It then shows the instructions for
 * five seconds before revealing the HUD. Update does nothing while instrution is true. After that,
 * the first tap starts the countdown, the timer text is redrawn every frame, and reaching zero
 * shows the fail panel and sets the static is_game_over. The static checkPoint counter, which this
 * class only reads and resets, is compared with the count each level needs; when it is reached
 * with time left, the success panel appears and MissionClear is saved.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityScript.Lang;

[System.Serializable]

public class GameManager : MonoBehaviour {
	/// <summary>
	/// Static, so it is shared with anything that reports checkpoints; it is reset to 0 in Start
	/// and after a clear.
	/// </summary>
	public static int checkPoint = 0;
	public float completionTime = 90;
	public GameObject taskComp;
	public GameObject taskFail;
	public GameObject[] missions;
	public GUIText timer;
	public static int i;
	
	int mission_Status;
	/// <summary>
	/// Stays true until the instruction wait ends, and keeps Update from doing anything.
	/// </summary>
	public bool instrution = true;
	/// <summary>
	/// Static and read by GameOver to decide whether its buttons respond.
	/// </summary>
	public static bool is_game_over = false;
	public GUIText[] Inst;
	public GUITexture tap;
	public GameObject texture1;
	public GameObject TextGUI;
	public GameObject pauseGUI;
	public GameObject miniMap;
	
	/// <summary>
	/// Set by the first tap after the instructions; the countdown runs only while it is true and
	/// the game is not over.
	/// </summary>
	public static bool ScrnTap = false;
	
	/// <summary>
	/// Values 0 to 9 index both missions and Inst. Any other value activates no mission and skips
	/// the wait, and instrution then stays true, so Update never runs the timer.
	/// </summary>
	public virtual IEnumerator Start (){
		is_game_over = false;
		ScrnTap = false;
		Debug.Log ("LEVELSELECET" + PlayerPrefs.GetInt("level"));
		checkPoint = 0;
		for (var i=0; i<missions.Length; i++)
		{
			missions[i].SetActive(false);
		}       
		for (var i = 0; i < Inst.Length; i++)
		{
			Inst[i].gameObject.SetActive(false);}
		
		
		// Restores normal speed, which GameOver lowers to 0.001.
		Time.timeScale = 1;
		
		taskFail.SetActive(false);
		taskComp.SetActive(false);
		mission_Status = PlayerPrefs.GetInt("level");
		Debug.Log (mission_Status);
		
		
		switch (mission_Status) {
		case 0 :    
			missions[0].SetActive(true);
			completionTime = 90;
			Inst[0].gameObject.SetActive(true);
			yield return new WaitForSeconds (5);
			Inst[0].gameObject.SetActive(false);	
			instrution = false;
			break;
		case 1 :    
			missions[1].SetActive(true);
			completionTime = 130;
			Inst[1].gameObject.SetActive(true);
			yield return new WaitForSeconds (5);
			Inst[1].gameObject.SetActive(false);       
			instrution = false; 
			break;
		case 2 :   
			missions[2].SetActive(true);
			completionTime = 120;
			Inst[2].gameObject.SetActive(true);
			yield return new WaitForSeconds (5);
			Inst[2].gameObject.SetActive(false);  
			instrution = false;
			break;
		case 3:    
			missions[3].SetActive(true);
			completionTime = 120;
			Inst[3].gameObject.SetActive(true);
			yield return new WaitForSeconds (5);
			Inst[3].gameObject.SetActive(false);   
			instrution = false;	
			break;
		case 4:    
			missions[4].SetActive(true);
			completionTime = 170;
			Inst[4].gameObject.SetActive(true);
			yield return new WaitForSeconds (5);
			Inst[4].gameObject.SetActive(false);   
			instrution = false;	
			break;
		case 5:    
			missions[5].SetActive(true);
			completionTime = 180;
			Inst[5].gameObject.SetActive(true);
			yield return new WaitForSeconds (5);
			Inst[5].gameObject.SetActive(false);   
			instrution = false;	
			break;
		case 6:    
			missions[6].SetActive(true);
			completionTime = 220;
			Inst[6].gameObject.SetActive(true);
			yield return new WaitForSeconds (5);
			Inst[6].gameObject.SetActive(false);   
			instrution = false;	
			break;
		case 7:    
			missions[7].SetActive(true);
			completionTime = 240;
			Inst[7].gameObject.SetActive(true);
			yield return new WaitForSeconds (5);
			Inst[7].gameObject.SetActive(false);   
			instrution = false;	
			break;
		case 8:    
			missions[8].SetActive(true);
			completionTime = 240;
			Inst[8].gameObject.SetActive(true);
			yield return new WaitForSeconds (5);
			Inst[8].gameObject.SetActive(false);   
			instrution = false;	
			break;
		case 9:    
			missions[9].SetActive(true);
			completionTime = 252;
			Inst[9].gameObject.SetActive(true);
			yield return new WaitForSeconds (5);
			Inst[9].gameObject.SetActive(false);   
			instrution = false;	
			break;
			
		}
		// These HUD objects appear only after the instruction wait has ended.
		tap.gameObject.SetActive(true);
		texture1.SetActive (true);
		TextGUI.SetActive (true);
		pauseGUI.SetActive (true);
		miniMap.SetActive (true);
	}
	
	public virtual void Update (){
		
		
		
		if(instrution == true)
			return;
		
		if(Input.GetMouseButtonDown(0)){ 
			// Hides the tap prompt once the player has tapped.
			tap.active = false;
			ScrnTap = true;
		}
		
		
		if(is_game_over == false){
			if(ScrnTap == true)
				completionTime -= Time.deltaTime;
		}
		// For example, 125.2 seconds gives 125.2 / 60 = 2.09, so 2, and 125.2 % 60 = 5.2, so 5,
		// shown as "TIME  02 : 05".
		timer.text = "TIME  " +  string.Format("{0:00} : {1:00}",UnityBuiltins.parseInt(completionTime/60),UnityBuiltins.parseInt(completionTime%60));
		// Clamping to 0 also makes the completionTime > 0 checks below fail, so a checkpoint
		// reached on the frame time runs out does not count.
		if(completionTime <= 0)
		{ 
			taskFail.SetActive(true);		
			completionTime = 0;
			is_game_over = true;
			ScrnTap = false;
		}   
		
		
		// Checkpoints needed: levels 0–1 need 2, 2–3 need 3, 4–5 need 5, 6–7 need 6, 8–9 need 7.
		// MissionClear is set to level + 1.
		if(mission_Status == 0)
		{ 
			// checkPoint must equal the target exactly for the clear to trigger.
			if(checkPoint == 2 && completionTime > 0)
			{
				taskComp.SetActive(true);
				PlayerPrefs.SetInt("MissionClear",1);
				// Without this reset, the branch would match again on every later frame and
				// rewrite MissionClear.
				checkPoint = 0;
				is_game_over = true; 
				ScrnTap = false;
			}
		}
		else if(mission_Status == 1)
		{ 
			if(checkPoint == 2 && completionTime > 0)
			{
				taskComp.SetActive(true);
				PlayerPrefs.SetInt("MissionClear",2);
				checkPoint = 0;
				is_game_over = true;
				ScrnTap = false;
			}
		}
		else if(mission_Status == 2)
		{  
			if(checkPoint == 3 && completionTime > 0)
			{
				taskComp.SetActive(true);
				PlayerPrefs.SetInt("MissionClear",3);
				checkPoint = 0;
				is_game_over = true;
				ScrnTap = false;
			}
		}
		else if(mission_Status == 3)
		{ 
			if(checkPoint == 3 && completionTime > 0)
			{
				taskComp.SetActive(true);
				PlayerPrefs.SetInt("MissionClear",4);
				checkPoint = 0;
				is_game_over = true;
				ScrnTap = false;
			}
		}
		else if(mission_Status == 4)
		{  
			if(checkPoint == 5 && completionTime > 0)
			{
				taskComp.SetActive(true);
				PlayerPrefs.SetInt("MissionClear",5);
				checkPoint = 0;
				is_game_over = true;
				ScrnTap = false;
			}
		}
		else if(mission_Status == 5)
		{  
			if(checkPoint == 5 && completionTime > 0)
			{
				taskComp.SetActive(true);
				PlayerPrefs.SetInt("MissionClear",6);
				checkPoint = 0;
				is_game_over = true;
				ScrnTap = false;
			}
		}
		else if(mission_Status == 6)
		{ 
			if(checkPoint == 6 && completionTime > 0)
			{
				taskComp.SetActive(true);
				PlayerPrefs.SetInt("MissionClear",7);
				checkPoint = 0;
				is_game_over = true;
				ScrnTap = false;
			}
		}
		else if(mission_Status == 7)
		{
			if(checkPoint == 6 && completionTime > 0)
			{
				taskComp.SetActive(true);
				PlayerPrefs.SetInt("MissionClear",8);
				checkPoint = 0;
				is_game_over = true;
				ScrnTap = false;
			}
		}
		else if(mission_Status == 8)
		{     
			if(checkPoint == 7 && completionTime > 0)
			{
				taskComp.SetActive(true);
				PlayerPrefs.SetInt("MissionClear",9);
				checkPoint = 0;
				is_game_over = true;  
				ScrnTap = false;
			}
		}
		else if(mission_Status == 9)
		{
			if(checkPoint == 7 && completionTime > 0)
			{
				taskComp.SetActive(true);
				// The last level stores 10, one past the highest mission index.
				PlayerPrefs.SetInt("MissionClear",10);
				checkPoint = 0;
				is_game_over = true; 
				ScrnTap = false;
			}
		}
		
	}
}
