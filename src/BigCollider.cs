/*
 * Keeps a trigger volume beside the player and turns near misses into feedback. Each frame it
 * follows the player. When another collider enters, it shakes the main camera and, until
 * OnFinished, plays the player's avoid-obstacle sound.
 */
using UnityEngine;

public class BigCollider : MonoBehaviour {
    
    protected GameObject playerRef = null;
    protected GameObject mainCamera = null;

    protected bool isFinished = false;
    public bool isLeft;

    void OnFinished() {
        isFinished = true;
    }

    void OnReset() {
        isFinished = false;
    }

    void Awake() {
        playerRef = GameObject.FindGameObjectWithTag("Player");
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
    }

    void OnTriggerEnter(Collider other) {    
        // Filtering is by name substring, not tag, so any collider whose name contains Bonus,
        // Player or Bullet causes no shake and no sound.
        if(other.name.Contains("Bonus") || other.name.Contains("Player"))
            return;

        if(other.name.Contains("Bullet"))
            return;

        FollowCharacter.ShakeData sd = new FollowCharacter.ShakeData(0.46f, 0.069f, 0.0f);
        mainCamera.SendMessage("StartShakeCamera", sd);


        if(!isFinished) {
            playerRef.SendMessage("PlayPlayerSound", PlayerSounds.PlayerSoundType.AvoidObstacle);
        }
    }

    void Start() {

    }

    void Update() {
        // isLeft picks the side: x offset -1.6 or +1.6, and always 1.5 behind on z.
        if(isLeft) {
            transform.position = playerRef.transform.position + new Vector3(-1.6f,0.0f,-1.5f);
        } else {
            transform.position = playerRef.transform.position + new Vector3(1.6f,0.0f,-1.5f);
        }
    }
}
