/*
 * Plays the player's pass-by sound whenever a collider tagged Player enters this trigger. Start
 * must find PlayerSounds first.
 */
using UnityEngine;

public class PassingByBehaviour : MonoBehaviour {

    protected PlayerSounds pSounds = null;

    void Start() {
        pSounds = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerSounds>();
    }

    void OnTriggerEnter(Collider other) {
        if(other.tag != "Player")
            return;

        pSounds.SendMessage("PlayPlayerSound", PlayerSounds.PlayerSoundType.PassBy);
    }
}
