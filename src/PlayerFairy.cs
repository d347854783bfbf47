using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Parameter is a float duration for Wait, a Vector2 target for Move, and a FairyForm for
/// Transform; the casts fail if the types differ.
/// </summary>
public class FairyInstruction
{
	public FairyInstructionType type;
	public object parameter;
	/// <summary>
	/// Start point of a move; without it the move time estimate is zero.
	/// </summary>
	public Vector2? previousPosition;
	public Vector2? cometStartPosition;
	public Vector2? cometEndPosition;
	
	public FairyInstruction(FairyInstructionType type, object parameter, Vector2? previousPosition = null, Vector2? cometStartPosition = null, Vector2? cometEndPosition = null)
	{
		this.type = type;
		this.parameter = parameter;
		
		this.previousPosition = previousPosition;
		this.cometStartPosition = cometStartPosition;
		this.cometEndPosition = cometEndPosition;
	}
	
	/// <summary>
	/// Gets the time this instruction should take if started now
	/// </summary>
	/// <returns>A time estimate, in seconds</returns>
	public float GetTimeEstimate()
	{
		if (type == FairyInstructionType.Move)
		{
			return GetMoveTimeEstimate();
		}
		else if (type == FairyInstructionType.Wait)
		{
			// Unboxing needs the parameter stored as float; an int boxes and throws.
			return (float)parameter;
		}
		else if (type == FairyInstructionType.Transform)
		{
			return GetTransformEstimate();
		}
		
		return 0;
	}
	
	/// <summary>
	/// Returns the time, in seconds, that this instruction would take to complete if the player started now
	/// </summary>
	/// <returns></returns>
	public float GetMoveTimeEstimate()
	{
		if (previousPosition != null)
		{
			Vector2 distance = (Vector2)this.parameter - previousPosition.Value;
			float distanceTravel = distance.magnitude;
			
			// Uses the planned form at this move (at the program's end for a move not in it), not
			// the live form; a zero speed gives infinity.
			return distanceTravel / PlayerFairy.MovementSpeedInForm(Level.singleton.GetLastForm(this));
		}
		return 0;
	}
	
	/// <summary>
	/// Returns the time, in seconds, that this trnasform instruction would take to complete if the player started now
	/// </summary>
	/// <returns></returns>
	public float GetTransformEstimate()
	{
		// Comet estimates need both comet positions set, or Value throws.
		if (type == FairyInstructionType.Transform && (int)this.parameter == (int)FairyForm.Comet)
		{
			//Determine how far we would travel into a comet
			Vector2 distance = cometEndPosition.Value - cometStartPosition.Value;
			float distanceTravel = distance.magnitude;
			
			return distanceTravel / PlayerFairy.MovementSpeedInForm(FairyForm.Comet);
		}
		return PlayerFairy.TRANSFORM_TIME;
	}
}

public class PlayerFairy : Unit
{
	public static PlayerFairy singleton;
	
	public const float TRANSFORM_TIME = 0.25f;
	
	public Projectile prefabNormalProjectile;
	
	/// <summary>
	/// Static so it outlives the instance; Awake clears it, so reloading a scene wipes the plan.
	/// </summary>
	public static LinkedList<FairyInstruction> program;
	public LinkedListNode<FairyInstruction> currentProgramInstruction;
	
	public bool programStarted;
	public FairyForm currentForm;
	
	public float timeUntilInstructionFinishes;
	
	public bool waitForMoveInstruction;
	public Vector2 targetMoveLocation;
	
	public float timeToWaitForComet;
	
	public bool currentlyTransforming;
	public FairyForm nextForm;
	
	public float attackDelayLeft;
	public float attackDelayAmount;
	
	public bool startedAttacking;
	public float attackStartupLeft;
	public float attackStartupAmount;
	
	public float shieldWalkSpeed;
	public float cometWalkSpeed;
	public float brightWalkSpeed;
	
	protected override void Awake ()
	{
		// Assigned before base Awake so anything base Awake triggers can already reach it.
		singleton = this;
		
		base.Awake ();
		
		// Speeds are set after base Awake so they override anything it assigns.
		walkSpeed = 1.5f;
		shieldWalkSpeed = 0.75f;
		cometWalkSpeed = 10f;
		brightWalkSpeed = 0.75f;
		ignoresGravity = true;
		
		if (program == null)
			program = new LinkedList<FairyInstruction>();
		else
			program.Clear();
		
		currentProgramInstruction = null;
		
		programStarted = false;
		
		currentForm = FairyForm.Basic;
		
		timeUntilInstructionFinishes = 0;
		
		waitForMoveInstruction = false;
		
		timeToWaitForComet = 0;
		
		targetMoveLocation = new Vector2();
		
		currentlyTransforming = false;
		
		nextForm = FairyForm.Basic;
		
		// Roughly 30 shots per second after a two-thirds-second windup.
		attackDelayAmount = 1f / 30;
		attackStartupAmount = 20f / 30;
	}
	
	protected override void UpdateArt()
	{
		base.UpdateArt();
	}
	
	public override void AdvanceFrame()
	{
		if (alive)
		{
			// Program first so a new instruction's state is in place before attacks and movement
			// use it.
			UpdateProgram();
			
			UpdateAttacking();
			UpdateFormAction();
		}
		
		base.AdvanceFrame();
	}
	
	protected override void UpdateMovement()
	{
		base.UpdateMovement();
		
		if (currentForm == FairyForm.Comet)
		{
			// A comet always runs at full speed horizontally, ignoring move targets.
			if (facingRight)
				velocity[0] = cometWalkSpeed;
			else
				velocity[0] = -cometWalkSpeed;
			
			velocity[1] = 0;
		}
		else if (waitForMoveInstruction)
		{
			//Determine direction to target
			Vector2 direction = targetMoveLocation - Position;
			float distance = direction.magnitude;
			Vector2 normalized = direction.normalized;
			
			float moveSpeed = 0;
			
			if (currentForm == FairyForm.Shield)
			{
				moveSpeed = shieldWalkSpeed;
			}
			else if (currentForm == FairyForm.Glow)
			{
				moveSpeed = brightWalkSpeed;
			}
			else
			{
				moveSpeed = walkSpeed;
			}
			
			//Move towards it as quickly as we can
			velocity = normalized * Mathf.Min(moveSpeed, distance / MechFairy.FrameTimestep);
			
			//Face towards that way
			if (direction.x < 0)
				Turn(false);
			else
				Turn(true);
		}
		else
		{
			velocity = Vector2.zero;
		}
	}
	
	private void UpdateFormAction()
	{
	}
	
	private void UpdateProgram()
	{
		//Decrease wait on instruction
		if (timeUntilInstructionFinishes > 0)
		{
			// Floored at zero so the finished check below is reliable.
			timeUntilInstructionFinishes = Mathf.Max(timeUntilInstructionFinishes - MechFairy.FrameTimestep, 0);
		}
		
		//See if we've reached our move target
		if (waitForMoveInstruction)
		{
			Vector2 target = targetMoveLocation - Position;
			
			// Within 0.01 units counts as arrived; velocity is capped so this is reached.
			if (target.magnitude <= 0.01f)
			{
				waitForMoveInstruction = false;
			}
		}
		
		//Wait for comet if needed
		timeToWaitForComet -= MechFairy.FrameTimestep;
		
		//Check if we're currently waiting on an instruction
		bool waitingOnInstruction = timeUntilInstructionFinishes <= 0 && !waitForMoveInstruction && timeToWaitForComet <= 0;
		if (waitingOnInstruction)
		{
			//Get the next instruction
			MoveToNextProgramInstruction();
			
			//If we have an instruction to do, do it, otherwise, terminate the program
			if (currentProgramInstruction != null)
				StartProgramInstruction(currentProgramInstruction.Value);
			else
				FinishProgram();
		}
	}
	
	private void UpdateAttacking()
	{
		//Progress attacking cooldown
		attackDelayLeft -= MechFairy.FrameTimestep;
		attackStartupLeft -= MechFairy.FrameTimestep;
		
		if (currentForm == FairyForm.Exterminate)
		{
			if (!startedAttacking)
			{
				startedAttacking = true;
				attackStartupLeft = attackStartupAmount;
			}
			
			if (attackDelayLeft <= 0 && attackStartupLeft <= 0)
			{
				// Aim tilts upward on average: y ranges from -0.125 to 0.375 before normalising.
				Vector3 shootRight = new Vector3(1f, ((-1f + UnityEngine.Random.value * 2) * 0.25f) + 0.125f, 0).normalized;
				Vector3 offsetRight = new Vector3(((-1f + UnityEngine.Random.value * 2) * 0.1f) + 0.25f, (-1f + UnityEngine.Random.value * 2) * 0.3f, 0);
				
				Vector3 shootLeft = new Vector3(-1f, ((-1f + UnityEngine.Random.value * 2) * 0.25f) + 0.125f, 0).normalized;
				Vector3 offsetLeft = new Vector3(((-1f + UnityEngine.Random.value * 2) * 0.1f) - 0.25f, (-1f + UnityEngine.Random.value * 2) * 0.3f, 0);
				
				Shoot(prefabNormalProjectile, offsetRight, shootRight, 8f + UnityEngine.Random.value * 4f);
				Shoot(prefabNormalProjectile, offsetLeft, shootLeft, 8f + UnityEngine.Random.value * 4f);
				
				Shaker.singleton.Shake(0.1f, 0.05f);
				
				attackDelayLeft = attackDelayAmount;
			}
			
			//Shake a little bit before we attack
			if (attackStartupLeft >= 0)
			{
				Shaker.singleton.Shake(0.01f, 0.05f);
			}
		}
		
		//Look for attacking/charging partilces
		AttackingParticles[] attackingParticles = transform.GetComponentsInChildren<AttackingParticles>();
		foreach (AttackingParticles particles in attackingParticles)
		{
			// Firing and charging particles are exclusive on the startup timer.
			particles.GetComponent<ParticleSystem>().enableEmission = (currentForm == FairyForm.Exterminate && attackStartupLeft <= 0);
		}
		
		ChargingParticles[] chargingParticles = transform.GetComponentsInChildren<ChargingParticles>();
		foreach (ChargingParticles particles in chargingParticles)
		{
			particles.GetComponent<ParticleSystem>().enableEmission = (currentForm == FairyForm.Exterminate && attackStartupLeft > 0);
		}
	}
	
	private void MoveToNextProgramInstruction()
	{
		//Finalize whatever we just finished
		FinalizeCurrentProgramInstruction();
		
		//Check if we have something to do, restart the program if not
		if (!programStarted)
		{
			programStarted = true;
			currentProgramInstruction = program.First;
		}
		else
		{
			if (currentProgramInstruction != null)
				currentProgramInstruction = currentProgramInstruction.Next;
		}
	}
	
	private void StartProgramInstruction(FairyInstruction instruction)
	{
		if (instruction != null)
		{
			switch (instruction.type)
			{
			case FairyInstructionType.Wait:
				StartWaitInstruction((float)instruction.parameter);
				break;
			
			case FairyInstructionType.Move:
				StartMoveInstruction((Vector2)instruction.parameter);
				break;
			
			case FairyInstructionType.Transform:
				StartTransformInstruction((FairyForm)instruction.parameter);
				break;
			}
			
			// Throws if the parameter is null.
			print("Started instruction [" + instruction.type.ToString() + ":" + instruction.parameter.ToString() + "]");
		}
	}
	
	private void FinalizeCurrentProgramInstruction()
	{
		if (currentProgramInstruction != null)
		{
			if (currentlyTransforming)
			{
				// The form change takes effect only when its instruction completes, after
				// TRANSFORM_TIME.
				currentForm = nextForm;
			}
			
			FairyInstruction instruction = currentProgramInstruction.Value;
			print("Completed instruction [" + instruction.type.ToString() + ":" + instruction.parameter.ToString() + "]");
			
			if (instruction.type == FairyInstructionType.Transform && (int)instruction.parameter == (int)FairyForm.Comet)
			{
				// Pauses the program one second after a comet transform while the comet flies.
				timeToWaitForComet = 1;
			}
			
			// Resetting here makes the next Exterminate form start with a new windup.
			startedAttacking = false;
		}
		
		// Cleared even for a null current so a new program starts from a clean state.
		timeUntilInstructionFinishes = 0;
		waitForMoveInstruction = false;
		
		currentlyTransforming = false;
		nextForm = FairyForm.Basic;
	}
	
	private void StartWaitInstruction(float duration)
	{
		timeUntilInstructionFinishes = duration;
	}
	
	private void StartMoveInstruction(Vector2 targetLocation)
	{
		waitForMoveInstruction = true;
		targetMoveLocation = targetLocation;
	}
	
	private void StartTransformInstruction(FairyForm newForm)
	{
		timeUntilInstructionFinishes = TRANSFORM_TIME;
		
		currentlyTransforming = true;
		nextForm = newForm;
	}
	
	private void FinishProgram()
	{
	}
	
	/// <summary>
	/// With onlyIfAbleToTurn false, the turn always happens.
	/// </summary>
	public void Turn(bool faceRight, bool onlyIfAbleToTurn = false)
	{
		//Check if we're allowed to turn
		if (!onlyIfAbleToTurn || AbleToTurn())
		{
			facingRight = faceRight;
		}
	}
	
	public static bool CanMoveInForm(FairyForm form)
	{
		return (form == FairyForm.Basic || form == FairyForm.Shield || form == FairyForm.Glow);
	}
	
	public static bool CanBeGrabbedInForm(FairyForm form)
	{
		return (form == FairyForm.Basic || form == FairyForm.Exterminate || form == FairyForm.Comet || form == FairyForm.Bouncy || form == FairyForm.Glow);
	}
	
	/// <summary>
	/// Reads the live singleton, so it needs a PlayerFairy instance to exist; every form other than
	/// Shield, Glow and Comet returns walkSpeed.
	/// </summary>
	public static float MovementSpeedInForm(FairyForm form)
	{
		if (form == FairyForm.Shield)
		{
			return singleton.shieldWalkSpeed;
		}
		else if (form == FairyForm.Glow)
		{
			return singleton.brightWalkSpeed;
		}
		else if (form == FairyForm.Comet)
		{
			return singleton.cometWalkSpeed;
		}
		else
		{
			return singleton.walkSpeed;
		}
	}

}
