/*
 * Flashes muzzle particles on every shot. Awake activates both muzzle objects, stores their
 * ParticleSystems in an array indexed by MuzzleSide, and stops them. Each TriggerShot, received
 * through the LevelRoot broadcast, plays both muzzles and starts a coroutine per side that stops
 * the muzzle after muzzleTime. A per-side shot counter keeps rapid shots from cutting each other's
 * flash short. OnFinished blocks further shots and stops both muzzles.
 */
using System.Collections;
using SBS.Core;
using UnityEngine;

[AddComponentMenu("Zero Gravity/Weapons/PlayerMuzzles")]
public class PlayerMuzzles : MonoBehaviour
{
	public GameObject MuzzleRight;
	public GameObject MuzzleLeft;
	
	public float muzzleTime;

	protected bool canShoot = true;

	enum MuzzleSide
	{
		Right = 0,
		Left = 1
	}
	
	private ParticleSystem[] muzzleParticles;
	
	private MuzzleSide lastSide;
	
	private bool shouldAlternateSides;

	// Shots started per side, so only the latest shot's coroutine stops its muzzle.
	private int[] muzzleShots = new int[2];
	
	void Awake ()
	{
		canShoot = true;

		Asserts.Assert(MuzzleRight != null, "PlayerMuzzles - Could not find Right Muzzle GameObject.");
		Asserts.Assert(MuzzleLeft != null, "PlayerMuzzles - Could not find Left Muzzle GameObject.");

		if (!MuzzleRight.active)
		{
			MuzzleRight.SetActiveRecursively(true);
		}

		if (!MuzzleLeft.active)
		{
			MuzzleLeft.SetActiveRecursively(true);
		}
		
		ParticleSystem rightPS = MuzzleRight.GetComponent<ParticleSystem>();
		Asserts.Assert(rightPS != null, "PlayerMuzzles - Could not find ParticleSystem component on Right Muzzle GameObject.");
		ParticleSystem leftPS = MuzzleLeft.GetComponent<ParticleSystem>();
		Asserts.Assert(leftPS != null, "PlayerMuzzles - Could not find ParticleSystem component on Left Muzzle GameObject.");
		
		muzzleParticles = new ParticleSystem[2];
		// MuzzleSide values 0 and 1 index both two-element arrays, muzzleParticles and
		// muzzleShots.
		muzzleParticles[(int)MuzzleSide.Right] = rightPS;
		muzzleParticles[(int)MuzzleSide.Left] = leftPS;
		
		StopBothMuzzles();
		
		lastSide = MuzzleSide.Right;
		
		shouldAlternateSides = true;
	}
	
	void OnIngameStarted ()
	{
		canShoot = true;
	}
	
	void OnFinished ()
	{
		Debug.Log ("PlayerMuzzles.OnFinished");
		// Besides blocking new shots, flashes already playing are stopped. Their pending
		// coroutines may still call Stop later, which has no further effect.
		canShoot = false;
		StopBothMuzzles ();
	}

	void StopBothMuzzles()
	{
		muzzleParticles[0].Stop(true);
		muzzleParticles[1].Stop(true);
	}

	void TriggerShot ()
	{	
		if (!canShoot)
		{
			return;
		}
		
		StartCoroutine(MuzzleActivationCoroutine(MuzzleSide.Left));
		StartCoroutine(MuzzleActivationCoroutine(MuzzleSide.Right));
		
		if (shouldAlternateSides)
		{
			NextSide();
		}
	}
	
	IEnumerator MuzzleActivationCoroutine (MuzzleSide side)
	{
		int shot = ++muzzleShots[(int)side];
		muzzleParticles[(int)side].Play(true);
		// Each shot starts its own coroutine; an earlier one leaves the muzzle to a later shot that
		// came before muzzleTime was over.
		yield return new WaitForSeconds(muzzleTime);
		// With muzzleTime 0.1 and shots at 0 s and 0.05 s, the counter reaches 2. The first
		// coroutine wakes at 0.1 s, sees 1 ≠ 2 and leaves the muzzle on; the second stops it at
		// 0.15 s.
		if (shot == muzzleShots[(int)side])
			muzzleParticles[(int)side].Stop(true);
	}

	void NextSide ()
	{
		// Flips lastSide between Right and Left on each shot.
		if (lastSide == MuzzleSide.Right)
		{
			lastSide = MuzzleSide.Left;
		}
		else
		{
			lastSide = MuzzleSide.Right;
		}
	}
}
