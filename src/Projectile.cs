using UnityEngine;

public class Projectile : Unit
{
	public int damage = 1;
	public Unit owner = null;
	public bool hitsPlayer = false;
	public bool hitsEnemies = false;
	public Vector3 direction = new Vector3();
	public float shotVelocity = 2.0f;
	public float shotMinVelocity = 0.0f; // minimum speed while shot/decelerating
	public float shotMaxVelocity = 10000000.0f; // maximum speed while shot/accelerating
	public float shotAcceleration = 0.0f; // positive for acceleration, negative for deceleration
	public float speedMultiplier = 1.0f;
	public float angularVelocity = 0.0f; // for projectiles that spin
	public float lifeTime = 5.0f; // delete after this much time has passed
	/// <summary>
	/// Set in Start from the direction assigned by Shoot, which runs before Start.
	/// </summary>
	public bool initiallyFacingRight = false; // our direction at spawn time is facing right if this is true (which makes flipAngularVelocityWithDirection do something!)
	public float fadeOverDuration = 0.0f;
	public bool destroyOnTerrainCollision = true;
	public bool rotateWithDirection = false; // rotate to align with my velocity
	public bool flipAngularVelocityWithDirection = true; // reverse spin rotation if going left

	protected override void Awake()
	{
		base.Awake();
		ignoresGravity = true;
	}
	
	void Start()
	{
		initiallyFacingRight = direction.x >= 0.0f;	
	}
	
	public override void AdvanceFrame ()
	{
		// die if we've been alive for too long
		if (timeExisted >= lifeTime)
		{
			Die();
		}
		
		// when dead, emanate no juice
		if (alive == false)
		{
			foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
			{
				system.enableEmission = false;
			}
		
			foreach (tk2dSprite sprite in GetComponentsInChildren<tk2dSprite>())
			{
				sprite.color = Color.clear;
			}
		}
		
		// allow ourselves to point in the direction we're flying
		if (rotateWithDirection == true)
		{
			foreach (RotateWithProjectileVelocity rotate in GetComponentsInChildren<RotateWithProjectileVelocity>())
			{
				rotate.transform.localEulerAngles = new Vector3(0.0f, 0.0f, MechFairy.Vector2ToDegrees(new Vector2(direction.x, direction.y).normalized));
			}
		}
		
		// update our direction of travel with our angular velocity
		if (flipAngularVelocityWithDirection == false)
		{
			// Quaternion.EulerAngles takes radians, hence the degree conversion.
			direction = Quaternion.EulerAngles(0.0f, 0.0f, angularVelocity * Mathf.Deg2Rad * MechFairy.FrameTimestep) * direction;
		}
		else if (initiallyFacingRight == true)
		{
			direction = Quaternion.EulerAngles(0.0f, 0.0f, angularVelocity * Mathf.Deg2Rad * MechFairy.FrameTimestep) * direction;	
		}
		else
		{
			direction = Quaternion.EulerAngles(0.0f, 0.0f, -angularVelocity * Mathf.Deg2Rad * MechFairy.FrameTimestep) * direction;			
		}
				
		base.AdvanceFrame ();
	}

	/// <summary>
	/// Gravity and CharacterController movement of the base are skipped; only speed is changed, and
	/// PerformTranslation moves the transform directly.
	/// </summary>
	protected override void UpdateMovement ()
	{
		// increase or decrease projectile speed with time (but never leave clamp boundaries)
		shotVelocity = Mathf.Clamp(shotVelocity + shotAcceleration * MechFairy.FrameTimestep, shotMinVelocity, shotMaxVelocity);
	}
	
	protected override void PerformTranslation ()
	{
		transform.Translate(shotVelocity * speedMultiplier * direction * MechFairy.FrameTimestep);
	}
	
	public override void Die (float delay = 0.0f)
	{
		if (alive == true)
		{
			// remove cross-references between projectiles and their owners so we don't leak memory
			if (owner != null)
			{
				owner.UnlinkOwnedProjectile(this);
			}
		
			base.Die (delay);
		}
	}
	
	public virtual void OnUnitHit (Unit victim)
	{
		Die(0.5f);
	}
	
	// trigger stuff
	void OnTriggerEnter (Collider other)
	{
		OnHitEvents (other);
	}
	
	void OnTriggerExit (Collider other)
	{
		OnHitEvents (other);
	}
	
	void OnTriggerStay (Collider other)
	{
		OnHitEvents (other);
	}
	
	/// <summary>
	/// Any collider touched ends the shot, except that player-targeting shots pass through enemies
	/// and shots without destroyOnTerrainCollision pass through terrain; this runs on enter, stay
	/// and exit.
	/// </summary>
	void OnHitEvents (Collider other)
	{
		// damage the player if we hit them
		if (alive == true && hitsPlayer == true && other.GetComponent<PlayerMechanic>())
		{
			PlayerMechanic.singleton.TakeHit(this);
		}
		
		// damage an enemy if we hit them
		if (alive == true && hitsEnemies == true && other.GetComponent<Enemy>())
		{
			other.GetComponent<Enemy>().TakeHit(this);
		}
		
		// projectiles aimed at the player pass through enemies, and some pass through terrain
		if ((hitsPlayer == true && other.GetComponent<Enemy>()) || (destroyOnTerrainCollision == false && other.gameObject.layer == LayerMask.NameToLayer("Terrain")))
		{
			// do nothing
		}
		else
		{
			Die(0.5f);
		}
	}
}
