using UnityEngine;

public class TurretEnemy : Enemy 
{	
	public Projectile prefabNormalProjectile;
	
	public Vector3 shotOffset;
	public Vector3 shotDirection;
	public float shotVelocity;
	public float timeBetweenAttacks;
	public float timeUntilAttack;
	/// <summary>
	/// Zero or negative keeps the prefab's own lifetime.
	/// </summary>
	public float forceProjectileLifetime; // set to non-zero to override the lifetime of the projectile specified in the prefab
	public float initialWaitTimeBeforeAttack; // time to wait before first attack

	protected override void Awake()
	{
		// Set before base.Awake, which does not reset ignoresGravity.
		ignoresGravity = true;
		
		base.Awake();	
		
		timeUntilAttack = initialWaitTimeBeforeAttack;
	}
	
	public override void AdvanceFrame()
	{
		// attack only when alive
		if (alive == true)
		{
			UpdateAttacking();
		}
		
		// frame advance in base class
		base.AdvanceFrame();
	}
	
	public override void Reset ()
	{
		timeUntilAttack = initialWaitTimeBeforeAttack;
		base.Reset ();
	}
	
	protected void UpdateAttacking ()
	{		
		timeUntilAttack -= MechFairy.FrameTimestep;
		
		// fire a shot each time our attack timer expires
		if (timeUntilAttack <= 0.0f)
		{
			Projectile projectile = Shoot(prefabNormalProjectile, shotOffset, shotDirection, shotVelocity);
			timeUntilAttack = timeBetweenAttacks;
			
			// Shoot returns null when no prefab is set; assigning the lifetime would then throw.
			if (forceProjectileLifetime > 0.0f)
			{
				projectile.lifeTime = forceProjectileLifetime;
			}
		}
	}
}
