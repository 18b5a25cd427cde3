/*
 * Drives a computer-controlled car along a chain of waypoints using Unity physics. While offRoute
 * is clear, each FixedUpdate asks the active WayPoint for a target point. UpdateWithTargetPosition
 * turns that point into a front-wheel steer angle, and adds forward force only if OnCollisionStay
 * has reported wheel contact since the last step. OnTriggerEnter moves on to the next waypoint
 * when its trigger is entered, and Update casts two forward rays that can toggle offRoute once per
 * waypoint. Below a speed of 4, ResetCar may turn the car toward the active waypoint after three
 * seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class AI_Script : MonoBehaviour{
	public Transform frontLeftWheel;
	public Transform frontRightWheel;
	public Transform backLeftWheel;
	public Transform backRightWheel;
	public GameObject PlayerCar;
	public float wheelForce = 120f;
	
	private bool hasWheelContact = false;
	/// <summary>
	/// Steering limit in degrees; the computed steer angle is clamped to the range -25 to 25.
	/// </summary>
	private float steerMaxAngle = 25f;
	private WayPoint activeWayPoint;
	private Transform TempPosition;
	private bool gameFinished;
	public static int carPosition = 0;
	public static int position;
	private bool collision = false;
	private float _originalRotX;
	private float _originalRotZ;
	private bool offRoute;
	private bool reset;
	private int path;
	private int route = 1;
	private bool slow;
	[HideInInspector]
	public int layerMask = 256;
	private int time;
	private float timeCount;
	/// <summary>
	/// Static and so shared by every car; Start resets it to 0 and FinishTime copies timeCount into
	/// it.
	/// </summary>
	public static float RaceFinishTime;

	
	// Use this for initialization
	public virtual void Start () {
		RaceFinishTime = 0;
		position= 0;
		activeWayPoint = WayPoint.start;
		rigidbody.centerOfMass = Vector3.zero;
		rigidbody.inertiaTensorRotation = Quaternion.identity;
		// The z entry is twice the x and y entries, so the body resists turning about its local z
		// axis twice as much; all three scale with mass.
		rigidbody.inertiaTensor =  new Vector3(1,1,2) * rigidbody.mass;
		_originalRotX = transform.rotation.x;
		_originalRotZ = transform.rotation.z;
	}
	
	/// <summary>
	/// The target is moved into local space, and Atan2(x, z) gives its angle from the car's forward
	/// axis. For example, local (1, 0, 1) gives 45 degrees, which is clamped to 25. Drag is set
	/// back to 0 on every call and is raised to 4 only when there is contact, the steer angle is
	/// over 18 degrees and the speed is over 10.
	/// </summary>
	public virtual void UpdateWithTargetPosition(Vector3 target){
		if(!gameFinished){
			Vector3 relativeVector = transform.InverseTransformPoint(target);
			float newSteer = Mathf.Atan2(relativeVector.x, relativeVector.z);
			newSteer *= Mathf.Rad2Deg;
			newSteer = Mathf.Clamp(newSteer, -steerMaxAngle, steerMaxAngle);
			frontLeftWheel.localEulerAngles = new Vector3(0,newSteer,0);
			frontRightWheel.localEulerAngles = new Vector3(0,newSteer,0);
			rigidbody.drag = 0;

			if(hasWheelContact == true){
				rigidbody.AddRelativeForce(0, 0, wheelForce);
				if(Mathf.Abs(newSteer) > 18 )
					if(rigidbody.velocity.magnitude > 10)
						rigidbody.drag = 4;
			}

			Debug.DrawLine(transform.position, target);
			// The flag is cleared after each use, so force is applied only after a fresh
			// OnCollisionStay report from the physics step that follows FixedUpdate.
			hasWheelContact = false;
		}
	}


	public virtual void FixedUpdate (){

		// Elapsed game time less time and one second; for example, Time.time 61 with time 0 gives
		// 60.
		timeCount = Time.time - time-1;

		// When offRoute is set, the target stays at the zero vector.
		Vector3 target = new Vector3();

		if(!offRoute){
		target = activeWayPoint.CalculateTargetPosition(transform.position);
		// ResetCar rotates the car only while route is 1.
		route = 1;

		}

		UpdateWithTargetPosition(target);
	}
	
	public virtual void OnTriggerEnter(Collider triggerWaypoint){

		// Only the active waypoint's own trigger advances the chain; other triggers, and any
		// trigger once gameFinished is set, are ignored. Setting reset arms ResetCar.
		if(activeWayPoint.collider == triggerWaypoint && !gameFinished){
			reset = true;
			activeWayPoint = activeWayPoint.next;
			// Setting path back to 0 lets the raycasts flip offRoute once more for the new waypoint.
			path = 0;

		}
	}

	public virtual void Update(){
		// Serves only as the ray direction; the 40 passed as maxDistance limits the ray length.
		Vector3 ahead = transform.forward * 40f;


		RaycastHit hit;
		
		if(Physics.Raycast(new Vector3(frontLeftWheel.transform.position.x,frontLeftWheel.transform.position.y+0.6f,frontLeftWheel.transform.position.z),ahead, out hit, 40f, layerMask)){ 
			// A hit on an object named "Body" flips offRoute. Setting path to 1 blocks further flips
			// until the next waypoint.
			if(hit.collider.gameObject.name == "Body" && path == 0 )
			{
				if(offRoute)
					offRoute = false;
				else 
					offRoute = true;

				path = 1;
				
			}
		}

		if(Physics.Raycast(new Vector3(frontRightWheel.transform.position.x,frontRightWheel.transform.position.y+0.6f,frontRightWheel.transform.position.z),ahead, out hit, 40f, layerMask)){ 
			if(hit.collider.gameObject.name == "Body" && path == 0 )
			{
				if(offRoute)
					offRoute = false;
				else 
					offRoute = true;

				path = 1;
				
			}
		}

		// ResetCar does nothing until reset has been set by passing a waypoint.
		if(rigidbody.velocity.magnitude < 4){
			StartCoroutine(ResetCar());
		}
	}



	/// <summary>
	/// A contact on any of the four wheel transforms lets the next UpdateWithTargetPosition apply
	/// force.
	/// </summary>
	public virtual void OnCollisionStay(Collision collision){
		foreach (ContactPoint contact in collision.contacts) {
			if(contact.thisCollider.transform == frontLeftWheel){
				hasWheelContact = true;
			}
			if(contact.thisCollider.transform == frontRightWheel){
				hasWheelContact = true;
			}
			if(contact.thisCollider.transform == backLeftWheel){
				hasWheelContact = true;
			}
			if(contact.thisCollider.transform == backRightWheel){
				hasWheelContact = true;
			}
		}

	}



	/// <summary>
	/// When the collider named FL_Collider hits this car, the player car's velocity is replaced.
	/// Its x becomes 8 if the player is at or beyond this car's world x, and -10 if it is behind.
	/// Its y becomes 0, and its z is increased by 5.
	/// </summary>
	public virtual void OnCollisionEnter(Collision collision){
		if (collision.collider.name == "FL_Collider"){
			if(PlayerCar.rigidbody.position.x >= rigidbody.position.x){
				PlayerCar.rigidbody.velocity = new Vector3 (8,0,(PlayerCar.rigidbody.velocity.z +5));
			}
			if(PlayerCar.rigidbody.position.x < rigidbody.position.x ){
				PlayerCar.rigidbody.velocity = new Vector3 (-10,0,(PlayerCar.rigidbody.velocity.z +5));
			}
		}
	}

	/// <summary>
	/// The distance to the active waypoint is measured before the three-second wait. Within 10
	/// units, CalculateTargetRotation2 is used; otherwise CalculateTargetRotation is used.
	/// </summary>
	public virtual IEnumerator ResetCar(){

		if(reset){
			if(Vector3.Distance(transform.position,activeWayPoint.transform.position) < 10){
				yield return new WaitForSeconds(3);
				if(route == 1)
					rigidbody.MoveRotation(activeWayPoint.CalculateTargetRotation2(transform.position));
			}
			else{
				yield return new WaitForSeconds(3);
				if(route == 1)
					rigidbody.MoveRotation(activeWayPoint.CalculateTargetRotation(transform.position));
			}
		}
	}

	public virtual void FinishTime(){
		RaceFinishTime = timeCount;
	}

	/// <summary>
	/// Zeroes the velocity and turns off gravity for this body.
	/// </summary>
	public virtual void stopCar(){
		rigidbody.velocity = Vector3.zero;
		gameObject.rigidbody.useGravity = false;
	}

	public virtual void getPlayerCar(GameObject playerSelectedCar){
		PlayerCar =playerSelectedCar; 
	}
}
