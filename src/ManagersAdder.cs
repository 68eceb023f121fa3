/*
 * Awake sends InitFade to the object tagged Interface. Once sendLevelStartedMsg is true, Update
 * sends OnLevelStarted_Managers to the object tagged GameManagers exactly once, on that same first
 * frame, since firstFrame sets secondFrame just before it is checked.
 */
using UnityEngine;

public class ManagersAdder : MonoBehaviour {
	
	protected bool secondFrame = false;
	
	protected bool sendLevelStartedMsg = false;
	
	protected bool firstFrame = true;
	
	void Awake () {
		GameObject interfaceObject = GameObject.FindGameObjectWithTag("Interface");
		
		interfaceObject.SendMessage("InitFade");
	}
	
	void Start () {
	
	}
	
	void Update () {
		if(sendLevelStartedMsg) {
			
			if(firstFrame) {
				firstFrame = false;
				secondFrame = true;
			}
			
			if(secondFrame) {
				GameObject.FindGameObjectWithTag("GameManagers").SendMessage("OnLevelStarted_Managers", new ZG_Interface.StartLevelMessage(0,false));
				secondFrame = false;
			}
			
			
		}
	}
	
	
}
