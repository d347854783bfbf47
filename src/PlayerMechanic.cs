/*
 * Drives the player's mech each frame. It reads keyboard and mouse into held and just-pressed
 * flags, then, while alive, runs jumping, attacking and grabbing before the Unit frame step moves
 * and draws it. An attack charges for a startup period, then fires randomized projectiles at a
 * fixed interval. A recovery timer keeps the shots coming and stops walking for a moment after
 * release. Grabbing pulls the mech toward the PlayerFairy's position through UpdateMovement. After
 * a hit it stops acting and spins, and after half a second it asks the Level to fail.
 */
using UnityEngine;

public class PlayerMechanic : Unit 
{
	/// <summary>
	/// Set in Awake, so a later Awake replaces it; Projectile reaches the player through it when
	/// dealing hits.
	/// </summary>
	static public PlayerMechanic singleton = null;
	public Projectile prefabNormalProjectile = null;
	
	public bool holdingLeft = false;
	public bool holdingRight = false;
	public bool holdingUp = false;
	public bool holdingDown = false;
	public bool holdingJump = false;
	public bool holdingAttack = false;
	public bool holdingGrab = false;
	public bool justPressedJump = false;
	public bool justPressedAttack = false;
	public bool justPressedGrab = false;
	public float initialJumpSpeed;
	/// <summary>
	/// The attack timers drop by the frame step every frame and can go negative, so code compares
	/// them against zero instead of resetting them.
	/// </summary>
	public float attackDelayLeft = 0.0f;
	public float attackDelayAmount;
	public float attackRecoveryLeft = 0.0f;
	public float attackRecoveryAmount;	
	public bool startedAttacking = false;	
	public float attackStartupLeft = 0.0f;
	public float attackStartupAmount;
	public bool grabbing = false;
	public bool grabbingFromLeft = false;
	public float bounceVelocity;
	/// <summary>
	/// Counts down every frame, alive or not; another bounce is allowed once it reaches zero.
	/// </summary>
	public float timeUntilAbleToBounceAgain = 0.0f;
	public float timeBetweenBounces;
	public float timeDead = 0.0f;

	protected override void Awake()
	{
		singleton = this;
		// These replace any Inspector values. Shots are 1/30 s apart, the charge before the first
		// shot is 20/30 (about 0.67) s, and firing plus the walking lock last 0.25 s after
		// release.
		walkSpeed = 1.75f;
		initialJumpSpeed = 5.0f;
		attackDelayAmount = 1.0f / 30.0f;
		attackRecoveryAmount = 0.25f;
		attackStartupAmount = 20.0f / 30.0f;
		bounceVelocity = 15.0f;
		timeBetweenBounces = 0.25f;
		base.Awake();
	}
	
	public override void AdvanceFrame ()
	{
		// read our input
		if (Level.singleton != null)
		{
			// Input is skipped only on the first Active frame, where last frame's flags carry
			// over; outside Active mode ReadInput just clears them.
			if (Level.singleton.currentMode != LevelMode.Active || Level.singleton.firstActiveFrame == false)
			{
				ReadInput();
			}
		}
		
		// if alive, run our movement and actions
		if (alive == true)
		{
			// Order matters: a jump zeroes attackRecoveryLeft before UpdateAttacking tests it, and
			// all three run before base.AdvanceFrame applies velocity.
			UpdateJumping();
			UpdateAttacking();	
			UpdateGrabbing();
		}
		// accumulate death time
		else
		{
			timeDead += MechFairy.FrameTimestep;
			// Fail is called on every frame past 0.5 s, not just once.
			if (timeDead >= 0.5f)
			{
				if (Level.singleton != null)
				{
					Level.singleton.Fail();
				}
			}
		}
		
		// Mr. Mech's bouncing has its own cooldown timer
		timeUntilAbleToBounceAgain -= MechFairy.FrameTimestep;
		
		// base class frame advancement
		base.AdvanceFrame ();
	}
	
	/// <summary>
	/// Clears input and attack, grab, bounce and death timers before the base reset restores
	/// position, life and owned projectiles.
	/// </summary>
	public override void Reset ()
	{
		ClearInput();
		attackDelayLeft = 0.0f;
		attackRecoveryLeft = 0.0f;
		startedAttacking = false;	
		attackStartupLeft = 0.0f;
		grabbing = false;
		timeUntilAbleToBounceAgain = 0.0f;
		timeDead = 0.0f;
		
		base.Reset ();
	}
	
	void ClearInput ()
	{
		holdingLeft = false;
		holdingRight = false;
		holdingUp = false;
		holdingDown = false;
		holdingJump = false;
		holdingAttack = false;
		holdingGrab = false;
		justPressedJump = false;
		justPressedAttack = false;
		justPressedGrab = false;
	}
	
	void ReadInput ()
	{
		if (Level.singleton.currentMode != LevelMode.Active)
		{
			ClearInput();
			return;	
		}
		
		// horizontal motion
		if (Input.GetAxis("Horizontal") == 1.0f)
		{
			holdingRight = true;
			Turn (true, true);
		}
		else
		{
			holdingRight = false;
		}
		
		if (Input.GetAxis("Horizontal") == -1.0f)
		{
			holdingLeft = true;
			Turn (false, true);
		}
		else
		{
			holdingLeft = false;
		}
				
		// vertical motion
		if (Input.GetAxis("Vertical") == 1.0f)
		{
			holdingUp = true;
		}
		else
		{
			holdingUp = false;
		}
		
		if (Input.GetAxis("Vertical") == -1.0f)
		{
			holdingDown = true;
		}
		else
		{
			holdingDown = false;
		}
		
		// attacking + jumping
		justPressedJump = false;
		if (Input.GetKeyDown(KeyCode.Z) || Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.Space))
		{
			holdingJump = true;
			justPressedJump = true;
		}
		else if (Input.GetKeyUp(KeyCode.Z) || Input.GetKeyUp(KeyCode.W) || Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.Space))
		{
			holdingJump = false;
		}
		
		justPressedAttack = false;
		// The right mouse button is also in the grab check below, so one press sets both the
		// attack and grab flags.
		if (Input.GetKeyDown(KeyCode.X) || Input.GetMouseButtonDown(1))
		{
			holdingAttack = true;
			justPressedAttack = true;
		}
		else if (Input.GetKeyUp(KeyCode.X) || Input.GetMouseButtonUp(1))
		{
			holdingAttack = false;
		}

		justPressedGrab = false;
		if (Input.GetKeyDown(KeyCode.C) || Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
		{
			holdingGrab = true;
			justPressedGrab = true;
		}
		else if (Input.GetKeyUp(KeyCode.C) || Input.GetKeyUp(KeyCode.DownArrow) || Input.GetMouseButtonUp(0))
		{
			holdingGrab = false;
		}
	}
	
	protected override void UpdateArt()
	{
		base.UpdateArt();
		tk2dSpriteAnimator animator = GetComponent<tk2dSpriteAnimator>();
		
		if (alive == false)
		{
			animator.Play("Jump");
		}
		// running
		else if (grounded == true && velocity.x != 0.0f)
		{
			animator.Play("Walk");
		}
		// idle on the ground
		else if (grounded == true)
		{
			animator.Play("Stand");
		}
		// rising
		else if (grounded == false && velocity.y > 0.0f)
		{
			animator.Play("Jump");
		}
		// falling
		else
		{
			animator.Play("Jump");
		}
		
		if (alive == false)
		{
			// Spins at 720 degrees per second, e.g. 12 degrees per frame at a 1/60 s step.
			transform.localEulerAngles = new Vector3(0.0f, 0.0f, transform.localEulerAngles.z + 720.0f * MechFairy.FrameTimestep);
		}
	}
	
	void UpdateJumping ()
	{
		// if jump is released while still rising, end our jump early
		if (jumping == true && holdingJump == false && velocity.y > 0.0f)
		{
			// Clearing jumping makes the halving happen once, e.g. 4 units/s rising drops to 2.
			jumping = false;
			velocity.y *= 0.5f;
		}
		
		if (justPressedJump == true && AbleToJump() == true)
		{
			jumping = true;
			velocity.y = initialJumpSpeed;
			grounded = false;
			attackRecoveryLeft = 0.0f; // jumping and turning around speed up our attacks
		}
	}
	
	void UpdateGrabbing ()
	{
		if (grabbing == false)
		{
			// Starting and releasing are in separate branches, so one press never both grabs and
			// lets go.
			if (justPressedGrab == true && AbleToGrab() == true && Level.singleton.canPlayerGrab == true)
			{
				BeginGrab();
			}
		}
		else
		{
			// let go when the fairy's current form can't be grabbed
			if (PlayerFairy.CanBeGrabbedInForm (PlayerFairy.singleton.currentForm) == false)
			{
				EndGrab();
			}
			// let go if grab is tapped again
			else if (justPressedGrab == true)
			{
				EndGrab();
			}
		}
	}
	
	void BeginGrab ()
	{
		grabbing = true;
		// A tie counts as from the left. While grabbing, AbleToTurn is false, so input can't turn
		// the mech away from the fairy.
		grabbingFromLeft = transform.position.x <= PlayerFairy.singleton.Position.x;
		Turn (grabbingFromLeft);
	}
	
	void EndGrab ()
	{
		grabbing = false;
	}
	
	void UpdateAttacking ()
	{
		attackDelayLeft -= MechFairy.FrameTimestep;
		attackRecoveryLeft -= MechFairy.FrameTimestep;
		attackStartupLeft -= MechFairy.FrameTimestep;
		

		if (AbleToAttack() == true)
		{
			// After release, shots continue while attackRecoveryLeft, refilled on the last held
			// frame, stays positive.
			if (holdingAttack == true || attackRecoveryLeft > 0.0f)
			{
				// just started an attack, initiate our startup timing and
				// allow our projectile animation to be started
				if (startedAttacking == false)
				{
					// This is set once per attack and cleared on release after recovery, or by
					// Turn on a change of direction, which restarts the 20/30 s charge.
					startedAttacking = true;
					attackStartupLeft = attackStartupAmount;
				}
	
				// At most one shot per frame, spaced by attackDelayAmount.
				if (attackDelayLeft <= 0.0f && attackStartupLeft <= 0.0f)
				{
					Vector3 offset, dir;
					
					if (facingRight == true)
					{
						// The aim's y part is 0.125 ± 0.25 (from -0.125 to 0.375) before
						// normalizing. The spawn point is 0.25 ± 0.1 ahead and ±0.3 vertically,
						// and the speed multiplier is 8 to 12.
						dir = new Vector3(1.0f, (-1.0f + Random.value * 2.0f) * 0.25f + 0.125f, 0.0f).normalized;
						offset = new Vector3((-1.0f + Random.value * 2.0f) * 0.1f + 0.25f, (-1.0f + Random.value * 2.0f) * 0.3f, 0.0f);
					}
					else
					{
						dir = new Vector3(-1.0f, (-1.0f + Random.value * 2.0f) * 0.25f + 0.125f, 0.0f).normalized;
						offset = new Vector3((-1.0f + Random.value * 2.0f) * 0.1f - 0.25f, (-1.0f + Random.value * 2.0f) * 0.3f, 0.0f);
					}
					
					
					
					Shoot(prefabNormalProjectile, offset, dir, 8.0f + Random.value * 4.0f);
					Shaker.singleton.Shake(0.1f, 0.05f);
					attackDelayLeft = attackDelayAmount;
				}
				
				if (attackStartupLeft >= 0.0f && holdingAttack == true)
				{
					Shaker.singleton.Shake(0.01f, 0.05f);	
				}
				
			}
		}
		
		// if the player wants to, reset attack recovery timer
		if (AbleToAttack() == true && holdingAttack == true)
		{
			// Refilled on every held frame, so the 0.25 s recovery only starts counting after
			// release.
			attackRecoveryLeft = attackRecoveryAmount;
		}

		// allow us to begin a new attack later
		if (holdingAttack == false && attackRecoveryLeft <= 0.0f)
		{
			startedAttacking = false;
		}
		
		// Firing particles show only after the charge and charging particles only during it; both
		// are placed 0.4 ahead on the facing side.
		foreach (AttackingParticles particles in transform.GetComponentsInChildren<AttackingParticles>())
		{
			particles.GetComponent<ParticleSystem>().enableEmission = AbleToAttack() && holdingAttack && attackStartupLeft <= 0.0f;
			
			if (facingRight == true)
			{
				particles.transform.localPosition = new Vector3(0.4f, 0.0f, particles.transform.localPosition.z);
			}
			else
			{
				particles.transform.localPosition = new Vector3(-0.4f, 0.0f, particles.transform.localPosition.z);
			}
		}
		
		foreach (ChargingParticles particles in transform.GetComponentsInChildren<ChargingParticles>())
		{
			particles.GetComponent<ParticleSystem>().enableEmission = AbleToAttack() && attackStartupLeft > 0.0f && holdingAttack;
			
			if (facingRight == true)
			{
				particles.transform.localPosition = new Vector3(0.4f, 0.0f, particles.transform.localPosition.z);
			}
			else
			{
				particles.transform.localPosition = new Vector3(-0.4f, 0.0f, particles.transform.localPosition.z);
			}
		}
	}
	
	protected override void UpdateMovement ()
	{
		base.UpdateMovement ();
		
		// While grabbing, this replaces the velocity from base gravity with a pull toward a point
		// just beside the fairy.
		if (grabbing == true)
		{
			float tx;
			
			if (grabbingFromLeft == true)
			{
				tx = -0.1f;
			}
			else
			{
				tx = 0.1f;
			}
			
			float ty = 0.01f;
			
			Vector3 target = new Vector3(PlayerFairy.singleton.transform.position.x + tx, PlayerFairy.singleton.transform.position.y + ty, transform.position.z);
			Vector3 diff = target - transform.position;
			float dist = diff.magnitude;
			
			float maximumSpeed = 11.0f;
			
			// Capped at 11, otherwise sized to close the gap in one frame; e.g. 0.05 away at a
			// 1/60 s step gives 3 units/s.
			velocity = diff.normalized * Mathf.Min(maximumSpeed, dist / MechFairy.FrameTimestep);
		}
		else if (alive == true)
		{
			// Holding both directions or neither stops the mech, as does a lock from attack
			// recovery. A dead mech skips this block and keeps its knockback.
			if (AbleToMove() == true && holdingRight == true && holdingLeft == false)
			{
				velocity.x = walkSpeed;
			}
			else if (AbleToMove() == true && holdingLeft == true && holdingRight == false)
			{
				velocity.x = -walkSpeed;
			}
			else if (AbleToMove() == false && grounded == false)
			{
				if (attackRecoveryAmount > 0.0f)
				{
					velocity.x = 0.0f;
				}
			}
			else
			{
				velocity.x = 0.0f;
			}
		}
	}
	
	public void Turn (bool faceRight, bool onlyIfAbleToTurn = false)
	{
		// Measured before the able check, so a refused turn still clears startedAttacking.
		bool turnNow = facingRight != faceRight;
	
		if (onlyIfAbleToTurn == false || AbleToTurn() == true)
		{
			facingRight = faceRight;
		}
		
		if (turnNow == true)
		{
			startedAttacking = false;
		}
	}
	
	public void TakeHit (Projectile source)
	{
		if (alive == true && Level.singleton.currentMode == LevelMode.Active)
		{
			// With no source, the hit counts as coming from the facing side.
			bool hitFromRight = facingRight;
			
			if (source != null)
			{
				hitFromRight = source.transform.position.x > transform.position.x;
			}
			
			// Die is never called, so the object stays in the scene, spinning, until the death
			// timer fails the level.
			TakeDeathKnockback(hitFromRight);
			alive = false;
			
			// let go of whatever we were grabbing
			if (grabbing == true)
			{
				EndGrab();
			}
		}
	}
	
	protected override void MarkAsGrounded ()
	{
		base.MarkAsGrounded ();
	}
	
	public void TakeTrampolineBounce ()
	{
		// don't bounce if we're already bouncing
		// lets you bounce off of more than one trampoline without
		// having your velocity reduced
		if (timeUntilAbleToBounceAgain <= 0.0f && velocity.y <= 0.0f)
		{
			// Only a falling or still mech with the cooldown expired bounces; clearing jumping
			// keeps a jump release from halving the bounce.
			velocity.y = bounceVelocity;
			timeUntilAbleToBounceAgain = timeBetweenBounces;
			jumping = false;
		}
	}
	
	public override bool AbleToTurn ()
	{
		return alive == true && grabbing == false;
	}
	
	public bool AbleToAttack ()
	{
		return alive == true && Level.singleton.canPlayerAttack == true;
	}
	
	public override bool AbleToMove ()
	{
		return alive == true && attackRecoveryLeft <= 0.0f;
	}
	
	public override bool AbleToJump ()
	{
		return alive == true && grounded == true;
	}
	
	public bool AbleToGrab ()
	{
		// Distance includes z.
		float dist = (PlayerFairy.singleton.transform.position - transform.position).magnitude;
		return alive == true && grabbing == false && dist <= 1.0f && PlayerFairy.CanBeGrabbedInForm (PlayerFairy.singleton.currentForm);
	}
}
