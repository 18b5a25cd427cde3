using UnityEngine;
using System.Collections;

/// <summary>
/// One point of a closed car route. Entering its trigger sends a car on to next; the waypoint
/// marked isStart is where every car's route begins.
/// </summary>
[System.Serializable]
public class WayPoint : MonoBehaviour {
	public static WayPoint start;
	public bool isStart;
	public WayPoint next;
	
	// Awake runs before any Start, so the cars find WayPoint.start set.
	public virtual void Awake (){
		if(isStart)
			start = this;
	}
	
	// Within 10 of this waypoint (the distance AI_Script.ResetCar uses) the car aims at the next.
	public virtual Vector3 CalculateTargetPosition (Vector3 position){
		if(Vector3.Distance(position, transform.position) < 10)
			return next.transform.position;
		return transform.position;
	}
	
	public virtual Quaternion CalculateTargetRotation (Vector3 position){
		return Quaternion.LookRotation(transform.position - position);
	}
	
	public virtual Quaternion CalculateTargetRotation2 (Vector3 position){
		return Quaternion.LookRotation(next.transform.position - position);
	}
}
