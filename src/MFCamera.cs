/*
 * Moves the camera each frame toward a focus point. The focus follows the player mechanic in
 * Active mode and the program's end location otherwise, where WASD also pans a separate offset.
 * The focus shifts only once the target leaves a dead-zone box around it, and is kept no lower
 * than a quarter of the native resolution in world units. The current position chases the focus at
 * a speed that grows with distance, and the transform position is truncated to hundredths.
 * LockInPlace freezes the focus until Unlock, which ignoreUnlockTriggers can block.
 */
using UnityEngine;

public class MFCamera : MonoBehaviour
{
	public static MFCamera singleton;

	void Start()
	{
		// singleton is assigned in Start, so another script reading it in its own Awake may find
		// it unset.
		singleton = this;
	}

	//How close to the edges of the screen the player can get before the camera moves
	protected float DEADZONE_WIDTH = .5f;
	protected float DEADZONE_HEIGHT = 1.25f;

	public float cameraChaseSpeed = 12.5f;
	public Vector2 focusPosition = new Vector2();
	public Vector2 currentPosition = new Vector2();
	
	public Vector2 targetPosition;

	bool locked = false;
	public bool ignoreUnlockTriggers = false;
	
	public bool allowHorizontalMovement = true;
	public bool allowVerticalMovement = true;
	
	/// <summary>
	/// The pan offset is static and persists across frames, is zeroed only while in Active mode,
	/// and is added to the final transform rather than the focus, so it bypasses both the dead zone
	/// and the lower bound.
	/// </summary>
	public static Vector2 planningModeOffset = Vector2.zero;

	void Update()
	{
		tk2dCamera camera = GetComponent<tk2dCamera>();

		if (!locked)
		{
			//Update target position
			//If we're in active mode, target our hero fairy
			if (Level.singleton.currentMode == LevelMode.Active)
			{
				PlayerMechanic mechanic = PlayerMechanic.singleton;
				
				targetPosition = mechanic.transform.localPosition;
				planningModeOffset = Vector2.zero;
			}
			//Otherwise, track the end of the program
			else
			{
				targetPosition = Level.singleton.GetProgramEndLocation();
			
				if (Input.GetKey("d") && allowHorizontalMovement)
					planningModeOffset.x += 6 * MechFairy.FrameTimestep;
				if (Input.GetKey("a") && allowHorizontalMovement)
					planningModeOffset.x -= 6 * MechFairy.FrameTimestep;
				if (Input.GetKey("w") && allowVerticalMovement)
					planningModeOffset.y += 6 * MechFairy.FrameTimestep;
				if (Input.GetKey("s") && allowVerticalMovement)
					planningModeOffset.y -= 6 * MechFairy.FrameTimestep;
			}
			
			//Stay in the center of the screen if the player barely moved
			if (allowHorizontalMovement)
			{
				// Example: with focus x 10 the bounds are 9.75 and 10.25; a target at 10.6 moves
				// the focus to 10.35, leaving the target exactly on the right edge.
				float rightBound = focusPosition[0] + (DEADZONE_WIDTH * .5f);
				float leftBound = focusPosition[0] - (DEADZONE_WIDTH * .5f);
				
				if (targetPosition.x >= rightBound)
				{
					focusPosition[0] = focusPosition[0] + (targetPosition.x - rightBound);
				}
				else if (targetPosition.x <= leftBound)
				{
					focusPosition[0] = focusPosition[0] - (leftBound - targetPosition.x);
				}
			}
			
			if (allowVerticalMovement)
			{
				float topBound = focusPosition[1] + (DEADZONE_HEIGHT * .5f);
				float bottomBound = focusPosition[1] - (DEADZONE_HEIGHT * .5f);
				
				if (targetPosition.y >= topBound)
				{
					focusPosition[1] = focusPosition[1] + (targetPosition.y - topBound);
				}
				else if (targetPosition.y <= bottomBound)
				{
					focusPosition[1] = focusPosition[1] - (bottomBound - targetPosition.y);
				}
			}
			
			//Stay within the bounds of the level
			focusPosition = ConstrainToBounds(focusPosition);
		}
		
		//Move towards the focus position at the fairy's natural movement speed
		float speed = cameraChaseSpeed;
		
		// At 15 units or more the speed becomes 12.5 * 2000, about 417 units per 1/60 s step, so
		// the camera reaches the focus in one frame; 10 or more multiplies by 10 and 3 or more by
		// 5. The clamps below stop each axis at the focus instead of overshooting.
		if ((focusPosition - currentPosition).magnitude >= 15)
			speed = speed * 2000;
		else if ((focusPosition - currentPosition).magnitude >= 10)
			speed = speed * 10;
		else if ((focusPosition - currentPosition).magnitude >= 3)
			speed = speed * 5;
		
		if (currentPosition[0] < focusPosition[0])
		{
			currentPosition[0] = Mathf.Clamp(currentPosition[0] + speed * MechFairy.FrameTimestep, currentPosition[0], focusPosition[0]);
		}
		else if (currentPosition[0] > focusPosition[0])
		{
			currentPosition[0] = Mathf.Clamp(currentPosition[0] - speed * MechFairy.FrameTimestep, focusPosition[0], currentPosition[0]);
		}
		
		if (currentPosition[1] < focusPosition[1])
		{
			currentPosition[1] = Mathf.Clamp(currentPosition[1] + speed * MechFairy.FrameTimestep, currentPosition[1], focusPosition[1]);
		}
		else if (currentPosition[1] > focusPosition[1])
		{
			currentPosition[1] = Mathf.Clamp(currentPosition[1] - speed * MechFairy.FrameTimestep, focusPosition[1], currentPosition[1]);
		}
		
		// The minimum is nativeResolutionWidth * 0.25 / 100, e.g. 3.2 for a width of 1280; the
		// same amount is subtracted when the transform is written, so the transform never goes
		// below the pan offset.
		currentPosition[0] = Mathf.Max(currentPosition[0], (camera.nativeResolutionWidth * .25f / 100f));
		currentPosition[1] = Mathf.Max(currentPosition[1], (camera.nativeResolutionHeight * .25f / 100f));
		
		//Teleport to that position
		camera.transform.localPosition = new Vector3(((int)((currentPosition[0] - (camera.nativeResolutionWidth * .25f / 100f) + MFCamera.planningModeOffset.x) * 100f) / 100f), ((int)((currentPosition[1] - (camera.nativeResolutionHeight * .25f / 100f) + MFCamera.planningModeOffset.y) * 100f) / 100f), camera.transform.localPosition.z);
	}
	
	public void LockInPlace(float x, float y)
	{
		// The locked focus is not passed through ConstrainToBounds, so only the Max calls in
		// Update bound the chasing position.
		locked = true;
		
		focusPosition[0] = x;
		focusPosition[1] = y;
		
		print("Locked camera.");
	}
	
	public void Unlock()
	{
		// With ignoreUnlockTriggers set, Unlock does nothing and the camera stays locked.
		if (!ignoreUnlockTriggers)
		{
			locked = false;
			print("Unlocked camera.");
		}
	}
	
	public Vector2 ConstrainToBounds(Vector2 position)
	{
		tk2dCamera camera = GetComponent<tk2dCamera>();
		Vector2 constrainedPosition = new Vector2(Mathf.Max(position[0], (camera.nativeResolutionWidth * .25f / 100f)), Mathf.Max(position[1], (camera.nativeResolutionHeight * .25f / 100f)));
		
		return constrainedPosition;
	}
}
