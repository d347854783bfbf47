using UnityEngine;
using System.Collections.Generic;

public class Unit : MonoBehaviour
{
	public Vector3 originalPosition;
	public bool originalFacingRight;
	public float timeExisted = 0.0f;
	public bool alive = true;
	public float walkSpeed = 2.5f;
	public Vector2 velocity = new Vector2(0.0f, 0.0f);
	public float gravityAcceleration;
	public float maxFallSpeed;
	public bool ignoresGravity; // e.g. blimps float in the air without falling or jumping
	public float gravityMultiplier = 1.0f; // used to slow player when in baloon form, etc.
	public bool facingRight = true;
	public bool wasFacingRightLastFrame = true;
	public bool jumping = false;
	public bool grounded = false;
	public float timeFalling = 0.0f;
	public List<Projectile> ownedProjectiles = new List<Projectile>();
	
	public float DEFAULT_GRAVITY_ACCELERATION = 15.0f;
	public float DEFAULT_MAX_FALL_SPEED = 7.0f;

	public Vector2 Position
	{
		get
		{
			return new Vector2(transform.position.x, transform.position.y);
		}
		set
		{
			transform.position = new Vector3(value.x, value.y, transform.position.z);
		}
	}
	
	public float PositionX
	{
		get
		{
			return transform.position.x;
		}
		set
		{
			transform.position = new Vector3(value, transform.position.y, transform.position.z);
		}
	}
	
	public float PositionY
	{
		get
		{
			return transform.position.y;
		}
		set
		{
			transform.position = new Vector3(transform.position.x, value, transform.position.z);
		}
	}
	
	public float PositionZ
	{
		get
		{
			return transform.position.z;
		}
		set
		{
			transform.position = new Vector3(transform.position.x, transform.position.y, value);
		}
	}
	
	/// <summary>
	/// Records spawn position and facing so Reset can return the unit there.
	/// </summary>
	protected virtual void Awake()
	{
		originalPosition = transform.position;
		originalFacingRight = facingRight;
		gravityAcceleration = DEFAULT_GRAVITY_ACCELERATION;
		maxFallSpeed = DEFAULT_MAX_FALL_SPEED;
	}
	
	/// <summary>
	/// Order matters: velocity is updated before it is applied, and art reflects the resulting
	/// state.
	/// </summary>
	public virtual void AdvanceFrame()
	{
		UpdateMovement();
		PerformTranslation();
		UpdateArt();
		
		timeExisted += MechFairy.FrameTimestep;
	}
	
	public virtual void Reset ()
	{
		alive = true;
		timeExisted = 0.0f;
		transform.position = originalPosition;
		velocity = new Vector2(0.0f, 0.0f);
		jumping = false;
		grounded = false;
		timeFalling = 0.0f;
		facingRight = originalFacingRight;
		wasFacingRightLastFrame = true;
		
		DestroyOwnedProjectiles();
	}
	
	protected virtual void UpdateArt ()
	{
		// face the right way
		foreach (tk2dSprite sprite in GetComponentsInChildren<tk2dSprite>())
		{
			sprite.FlipX = !facingRight;
		}
		
		// play your animation from the beginning on direction change
		if (facingRight != wasFacingRightLastFrame)
		{
			foreach (tk2dSpriteAnimator animator in GetComponentsInChildren<tk2dSpriteAnimator>())
			{
				animator.Stop();
				animator.Play();
			}
		}
		
		// save direction change for next frame
		wasFacingRightLastFrame = facingRight;
	}
	
	protected virtual void UpdateMovement ()
	{
		// subject ourselves to gravity
		if (ignoresGravity == false)
		{
			// Downward speed is clamped at maxFallSpeed, 7 by default.
			velocity.y = Mathf.Max (velocity.y - gravityAcceleration * gravityMultiplier * MechFairy.FrameTimestep, -maxFallSpeed);
		}
	
		// if we're still falling, we're not grounded
		if (timeFalling > 0.0f)
		{
			grounded = false;
		}
		
		// accumulate fall time
		timeFalling += MechFairy.FrameTimestep;
	}
	
	protected virtual void PerformTranslation ()
	{
		// move each child character controller by our velocity
		foreach (CharacterController controller in GetComponentsInChildren<CharacterController>())
		{
			controller.Move(new Vector3(velocity.x * MechFairy.FrameTimestep, velocity.y * MechFairy.FrameTimestep, 0.0f));
		}
	}
	
	// fire a shot, and make ourselves or someone else the owner of the projectile
	// if you want negative y or x velocity, flip the _sign_ of your direction vector, not the offset vector!
	public virtual Projectile Shoot (Projectile prototype, Vector3 offset, Vector3 direction, float speedMultiplier, Unit differentOwner = null)
	{
		if (prototype != null)
		{
			// Direction is normalized, so speedMultiplier alone sets the speed scale.
			MonoBehaviour projectile = (MonoBehaviour)Instantiate(prototype, transform.position + offset, Quaternion.identity);
		
			if (differentOwner != null)
			{
				projectile.GetComponent<Projectile>().owner = differentOwner;
				differentOwner.ownedProjectiles.Add(projectile.GetComponent<Projectile>());
			}
			else
			{
				projectile.GetComponent<Projectile>().owner = this;
				ownedProjectiles.Add(projectile.GetComponent<Projectile>());
			}
			
			projectile.GetComponent<Projectile>().direction = direction.normalized;
			projectile.GetComponent<Projectile>().speedMultiplier = speedMultiplier;
			
			return projectile.GetComponent<Projectile>();
		}
		
		return null;
	}
	
	// kill this unit, and all the projectiles it currently owns
	public virtual void Die (float delay = 0.0f)
	{
		if (alive == true)
		{
			alive = false;
			
			// mark projectiles we own as having a dead owner
			foreach (Projectile p in ownedProjectiles)
			{
				p.owner = null;
			}
			
			// destroy us and all our children
			if (gameObject != null)
			{
				Destroy(gameObject, delay);
			}
		}
	}
	
	public virtual void TakeDeathKnockback (bool hitFromRight)
	{
		// hit away from attacker
		ignoresGravity = false;
		if (hitFromRight == false)
		{
			velocity.x = 2.0f + Random.value * 2.0f;
		}
		else
		{
			velocity.x = -2.0f + Random.value * -2.0f;	
		}
		velocity.y = 5.0f + Random.value * 2.0f;
	
		// fall through ground
		gameObject.layer = LayerMask.NameToLayer("Ignore All");
		
		// stop all child colliders from acting as triggers
		foreach (Collider collider in GetComponentsInChildren<Collider>())
		{
			collider.isTrigger = false;
		}
		
		// if you have a character controller, disable it's collision detection too
		CharacterController controller = GetComponent<CharacterController>();
		if (controller != null)
		{
			controller.detectCollisions = false;
		}
	}
	
	public void DestroyOwnedProjectiles ()
	{
		// destroy owned projectiles (make a copy of the list, since it will be modified as the projectiles die)
		List<Projectile> projs = new List<Projectile>();
		foreach (Projectile proj in ownedProjectiles)
		{
			projs.Add(proj);
		}
		
		// kill each one
		foreach (Projectile proj in projs)
		{
			if (proj != null)
			{
				proj.Die();
			}
		}
		
		ownedProjectiles.Clear();
	}
	
	public void UnlinkOwnedProjectile (Projectile proj)
	{
		ownedProjectiles.Remove(proj);
	}
	
	// collision stuff
	virtual protected void OnControllerColliderHit (ControllerColliderHit hit)
	{
		if (alive == true)
		{
			// we hit someone else from the top
			if (hit.normal.y > 0.9f)
			{
				MarkAsGrounded();
				velocity.y = Mathf.Max (velocity.y, 0.0f);
			}
			// we hit someone else from the bottom
			else if (hit.normal.y < -0.9f)
			{
				velocity.y = Mathf.Min (velocity.y, 0.0f);
			}
		}
	}
	
	virtual protected void MarkAsGrounded ()
	{
		jumping = false;
		grounded = true;
		timeFalling = 0.0f;
	}
	
	// pretend to be able to do stuff
	virtual public bool AbleToJump ()
	{
		return alive == true && grounded == true;
	}
	
	virtual public bool AbleToTurn ()
	{
		return alive == true;
	}
	
	virtual public bool AbleToMove ()
	{
		return alive == true;
	}
	
	// turn to face another unit
	public void FaceUnit (Unit other)
	{
		if (other != null)
		{
			// Equal x leaves facing unchanged.
			if (other.transform.position.x < transform.position.x)
			{
				facingRight = false;
			}
			else if (other.transform.position.x > transform.position.x)
			{
				facingRight = true;
			}
		}
	}
}

public enum FairyForm
{
	Basic,
	Exterminate,
	Shield,
	Comet,
	Bouncy,
	Glow
}
