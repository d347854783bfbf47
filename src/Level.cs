/*
 * Runs a level's planning loop. In Planning mode it turns clicks and keys into a linked list of
 * fairy instructions (move, wait, form change) in PlayerFairy.program. It draws a marker diagram
 * of that list and fast-forwards the non-player units by the plan's estimated time, so the scene
 * shows the state at the plan's end. Preview steps non-player units one frame per Update, and
 * Active steps every unit. Completion or failure starts a frame-counted timer that loads the next
 * scene or reloads this one. A reload saves the program in a static list that outlives the load,
 * and the first Planning Update that finds the program empty puts it back.
 */
using UnityEngine;
using System.Collections.Generic;

public class Level : MonoBehaviour 
{
	#region Public Variables
	/// <summary>
	/// Prefabs that ConstructProgramDiagram instantiates once per Move, path, Wait and Transform
	/// instruction.
	/// </summary>
	public DiagramMarker moveDiagramMarker;
	public PathDiagramMarker movePathDiagramMarker;
	public DiagramMarker waitDiagramMarker;
	public DiagramMarker transformDiagramMarker;
	public PlanningMarker planningMarker;
	public PlanningButton waitButton;
	public PlanningButton undoButton;
	
	/// <summary>
	/// Buttons 1 to 6 match keys Alpha1 to Alpha6 and the forms Basic, Bouncy, Glow, Exterminate,
	/// Shield and Comet, in that order, in UpdatePlanning.
	/// </summary>
	public PlanningButton form1Button;
	public PlanningButton form2Button;
	public PlanningButton form3Button;
	public PlanningButton form4Button;
	public PlanningButton form5Button;
	public PlanningButton form6Button;
	
	public PlanningButton startButton;
	public PlanningButton previewButton;
	public PlanningButton planButton;
	public PlanningButton restartButton;
	
	/// <summary>
	/// These flags gate the actions in Update and UpdatePlanning and decide which buttons are
	/// drawn. Hiding a button alone does not block its click.
	/// </summary>
	public bool canMove = true;
	public bool canWait = true;
	public bool canUndo = true;
	public bool canPreview = true;
	public bool canPlan = true;
	public bool canStart = true;
	
	/// <summary>
	/// Only a form whose flag is true can be chosen by its key or button.
	/// </summary>
	public bool canBasic = true;
	public bool canBouncy = false;
	public bool canGlow = false;
	public bool canExterminate = false;
	public bool canShield = false;
	public bool canComet = false;
	
	public bool canPlayerAttack = false;
	public bool canPlayerGrab = false;
	
	public string nextScene = string.Empty;
	/// <summary>
	/// When true, Start enters Active directly, without the Reset that the Start button performs.
	/// </summary>
	public bool skipPlanMode = false;
	public LevelMode currentMode = LevelMode.Planning;
	/// <summary>
	/// Applied to RenderSettings in Start.
	/// </summary>
	public Color ambientLight;
	
	/// <summary>
	/// Set once by Complete or Fail; after that neither call changes the outcome.
	/// </summary>
	public bool levelCompleted = false;
	/// <summary>
	/// Decides whether GoToNextLevel reloads this scene or loads the next.
	/// </summary>
	public bool completionIsFailure = false;
	/// <summary>
	/// Grows by MechFairy.FrameTimestep each Update once levelCompleted is set.
	/// </summary>
	public float timeLevelCompleted = 0;
	/// <summary>
	/// Awake sets this to 1.0, so any value set in the inspector is replaced.
	/// </summary>
	public float timeUntilNextLevel;
	/// <summary>
	/// Set by Restart(true) just before the reload, so objects in the new scene can read it in
	/// Awake. The first Update then clears it.
	/// </summary>
	public static bool restartQuickly = false;
	
	/// <summary>
	/// True only during the Update in which Active mode begins (or the first Update after Start
	/// when skipPlanMode is set). Cleared at the end of Update.
	/// </summary>
	public bool firstActiveFrame = false;
	#endregion
	
	#region Private Variables
	/// <summary>
	/// Points at the live level. Restart nulls it before reloading, and the next scene's Awake sets
	/// it again.
	/// </summary>
	public static Level singleton = null;
	/// <summary>
	/// Awake sets this, so the first Planning Update rebuilds the whole diagram and fast-forwards
	/// through the restored program.
	/// </summary>
	public bool programDiagramDirty = false;
	/// <summary>
	/// Holds every marker object the diagram creates, so they can all be destroyed on wipe, restart
	/// or scene change.
	/// </summary>
	public List<DiagramMarker> diagramMarkers;
	/// <summary>
	/// Static so it survives Application.LoadLevel. It holds the program in reverse order between
	/// Restart and the restore in Update.
	/// </summary>
	private static LinkedList<FairyInstruction> oldProgram = null;
	#endregion
	
	#region Awake Function
	void Awake()
	{
		// Set in Awake so the level is reachable before any Start or Update runs.
		singleton = this;
		programDiagramDirty = true;
		timeUntilNextLevel = 1.0f;
	}
	#endregion
	
	#region Start Function
	void Start () 
	{
		if (skipPlanMode)
		{
			currentMode = LevelMode.Active;
			HidePlanningStuff();
			firstActiveFrame = true;
		}
		else
			currentMode = LevelMode.Planning;
		
		// Created here, so code that runs before Start sees null; GoToNextLevel and Restart check
		// for that.
		diagramMarkers = new List<DiagramMarker>();
		RenderSettings.ambientLight = this.ambientLight;
	}
	#endregion
	
	#region Complete/GoToNextLevel Functions
	public void Complete()
	{
		// The first of Complete or Fail wins. A later Fail cannot turn a success into a failure.
		if(!levelCompleted)
		{
			levelCompleted = true;
		}
	}
	
	public void GoToNextLevel()
	{
		// Markers are destroyed explicitly before the scene changes.
		if (diagramMarkers != null)
		{
			foreach (DiagramMarker marker in diagramMarkers)
			{
				Destroy(marker.gameObject);
			}
		}
		
		// A failed level reloads through Restart, which saves the current program for the restore.
		if (completionIsFailure)
		{
			Restart();
			return;
		}
		
		// Wraps to scene 0 past the last scene. With 5 scenes, finishing scene 4 gives 5, which
		// becomes 0.
		int nextLevel = Application.loadedLevel + 1;
		if(nextLevel >= Application.levelCount)
		{
			nextLevel = 0;
		}
		// The next level starts with no saved program to restore.
		oldProgram = null;
		Application.LoadLevel(nextLevel);
	}
	#endregion
	
	public void Fail()
	{
		if (!levelCompleted)
		{
			levelCompleted = true;
			completionIsFailure = true;
		}
	}
	
	void Update()
	{
		// Restart stored the program with AddFirst, reversing it, and AddFirst here reverses it
		// again. A saved A,B,C was stored as C,B,A and comes back as A,B,C.
		if (currentMode == LevelMode.Planning && oldProgram != null && PlayerFairy.program.Count == 0)
		{
			PlayerFairy.program.Clear();
			foreach (FairyInstruction i in oldProgram)
				PlayerFairy.program.AddFirst(i);
			oldProgram = null;
		}
		
		// Once the program holds any instruction, Start stays allowed even after undoing back to
		// empty.
		if (currentMode == LevelMode.Planning && !canStart && PlayerFairy.program.Count > 0)
		{
			canStart = true;
		}
		
		// F1 forces a success and loads the next scene at once, skipping the completion delay.
		if (Input.GetKeyDown (KeyCode.F1))
		{
			levelCompleted = true;
			completionIsFailure = false;
			GoToNextLevel();
		}
		
		// Cleared every frame; objects in the reloaded scene read it in Awake, which runs before
		// this Update.
		restartQuickly = false;
		if (levelCompleted)
		{
			// This counts fixed frame steps rather than real time. With timeUntilNextLevel = 1.0
			// and a 1/60 step, the level advances after 61 frames, as the float sum falls short
			// of 1.0 at 60.
			timeLevelCompleted += MechFairy.FrameTimestep;
			if (timeLevelCompleted >= timeUntilNextLevel)
			{
				GoToNextLevel();
			}
		}
		
		// Button visibility is reapplied every frame for the current mode.
		if (currentMode == LevelMode.Planning) ShowPlanningModeButtons();
		if (currentMode == LevelMode.Preview) ShowPreviewModeButtons();
		if (currentMode == LevelMode.Active) ShowActiveModeButtons();
		
		// Check for Active mode
		bool alreadyDidMouseInput = false;
		// Clicks are tested against the button collider's bounds at the mouse position given by
		// MechFairy.GetMousePosition.
		bool startPressed = (Input.GetMouseButtonDown(0) && startButton.GetComponent<BoxCollider>().bounds.Contains(MechFairy.GetMousePosition()));
		// Start works from Planning or Preview. Reset first returns units to their initial state,
		// because Planning and Preview have already fast-forwarded them.
		if (canStart && !alreadyDidMouseInput && currentMode != LevelMode.Active)
		{
			if (startPressed || Input.GetKeyDown(KeyCode.Space))
			{
				currentMode = LevelMode.Active;
				Reset();
				HidePlanningStuff();
				firstActiveFrame = true;
				alreadyDidMouseInput = true;
			}
		}
		
		// Check for Preview mode
		bool previewPressed = (Input.GetMouseButtonDown(0) && previewButton.GetComponent<BoxCollider>().bounds.Contains(MechFairy.GetMousePosition()));
		// Q is the key for both Preview and Plan. alreadyDidMouseInput stops the Plan check below
		// from undoing in the same frame a Preview just entered.
		if (canPreview && !alreadyDidMouseInput && currentMode == LevelMode.Planning)
		{
			if (previewPressed || Input.GetKeyDown(KeyCode.Q))
			{
				currentMode = LevelMode.Preview;
				HidePlanningStuff();
				alreadyDidMouseInput = true;
			}
		}
		
		// Check for Planning mode
		bool planPressed = (Input.GetMouseButtonDown(0) && planButton.GetComponent<BoxCollider>().bounds.Contains(MechFairy.GetMousePosition()));
		// Leaving Preview resets the units and marks the diagram dirty. The next Planning Update
		// then rebuilds it and replays the whole program from the start.
		if (canPlan && !alreadyDidMouseInput && currentMode == LevelMode.Preview)
		{
			if (planPressed || Input.GetKeyDown(KeyCode.Q))
			{
				currentMode = LevelMode.Planning;
				Reset();
				programDiagramDirty = true;
				ShowPlanningStuff();
				alreadyDidMouseInput = true;
			}
		}
		
		// Check for restart
		bool restartPressed = (Input.GetMouseButtonDown(0) && restartButton.GetComponent<BoxCollider>().bounds.Contains(MechFairy.GetMousePosition()));
		// Restart is available in every mode.
		if (!alreadyDidMouseInput)
		{
			if (restartPressed || Input.GetKeyDown(KeyCode.R))
			{
				// The program is cleared before Restart saves it, so this restart brings back an
				// empty plan.
				PlayerFairy.program.Clear();
				// Restart nulls singleton, which stops Active stepping below for the rest of this
				// frame.
				Restart(true);
				alreadyDidMouseInput = true;
			}
		}
		
		// The click or key that changed the mode is not planned as well.
		if (currentMode == LevelMode.Planning && !alreadyDidMouseInput)
		{
			UpdatePlanning();
		}
		// A level that restarted this frame advances nothing more.
		else if (currentMode == LevelMode.Active && singleton == this)
		{
			AdvanceFrames(1, true);
		}
		else if (currentMode == LevelMode.Preview)
		{
			// Preview steps the world without the player fairy and mechanic.
			AdvanceFrames(1, false);
		}
		
		firstActiveFrame = false;
	}
	
	/// <summary>
	/// Needs a live singleton; both Update and GoToNextLevel call this only on the current level.
	/// </summary>
	public static void Restart(bool quickRestart = false)
	{
		if (singleton.diagramMarkers != null)
		{
			foreach (DiagramMarker marker in singleton.diagramMarkers)
			{
				Destroy(marker.gameObject);
			}
		}
		
		if (quickRestart)
		{
			restartQuickly = true;
		}
		
		// AddFirst stores the program reversed; Update reverses it back on restore.
		oldProgram = new LinkedList<FairyInstruction>();
		foreach (FairyInstruction i in PlayerFairy.program)
			oldProgram.AddFirst(i);
		
		// Nulled so this Level's Update stops stepping units; the reloaded scene's Awake sets it
		// again.
		singleton = null;
		Application.LoadLevel(Application.loadedLevel);
	}
	
	/// <summary>
	/// Units are found again for each frame, so units created during one step are stepped in the
	/// next. A count of 0 or less does nothing.
	/// </summary>
	public void AdvanceFrames(int framesToAdvance, bool advancePlayer)
	{
		for (int i = 0; i < framesToAdvance; i++)
		{
			Unit[] units = FindObjectsOfType<Unit>();
			foreach (Unit unit in units)
			{
				// With advancePlayer false, only the world moves, so the planned end state can be
				// shown while the player stays at the start.
				if (!advancePlayer && (unit is PlayerFairy || unit is PlayerMechanic)) continue;
				unit.AdvanceFrame();
			}
		}
	}
	
	/// <summary>
	/// Returns every unit except projectiles to its reset state before a run or a full replay.
	/// </summary>
	public void Reset()
	{
		Unit[] units = FindObjectsOfType<Unit>();
		foreach (Unit unit in units)
		{
			if (unit is Projectile) continue;
			unit.Reset();
		}
	}
	
	private void UpdatePlanning()
	{
		LinkedList<FairyInstruction> program = PlayerFairy.program;
		bool wasInstructionAdded = false;
		bool wasWaitIntensified = false;
		
		// Find out what the last form is.
		FairyForm lastForm = GetLastForm();
		
		// Check for form change instructions through PlanningButtons or keyboard input
		bool formChangeBegun = false;
		// Read only when formChangeBegun is true.
		FairyForm newForm = FairyForm.Basic;
		
		bool button1Pressed = (Input.GetMouseButtonDown(0) && form1Button.GetComponent<BoxCollider>().bounds.Contains(MechFairy.GetMousePosition()));
		bool button2Pressed = (Input.GetMouseButtonDown(0) && form2Button.GetComponent<BoxCollider>().bounds.Contains(MechFairy.GetMousePosition()));
		bool button3Pressed = (Input.GetMouseButtonDown(0) && form3Button.GetComponent<BoxCollider>().bounds.Contains(MechFairy.GetMousePosition()));
		bool button4Pressed = (Input.GetMouseButtonDown(0) && form4Button.GetComponent<BoxCollider>().bounds.Contains(MechFairy.GetMousePosition()));
		bool button5Pressed = (Input.GetMouseButtonDown(0) && form5Button.GetComponent<BoxCollider>().bounds.Contains(MechFairy.GetMousePosition()));
		bool button6Pressed = (Input.GetMouseButtonDown(0) && form6Button.GetComponent<BoxCollider>().bounds.Contains(MechFairy.GetMousePosition()));
		
		// An else-if chain, so at most one form change is taken per frame, checked in order from 1
		// to 6.
		if (canBasic && (Input.GetKeyDown(KeyCode.Alpha1) || button1Pressed))
		{
			formChangeBegun = true; newForm = FairyForm.Basic;
		}
		else if (canBouncy && (Input.GetKeyDown(KeyCode.Alpha2) || button2Pressed))
		{
			formChangeBegun = true; newForm = FairyForm.Bouncy;
		}
		else if (canGlow && (Input.GetKeyDown(KeyCode.Alpha3) || button3Pressed))
		{
			formChangeBegun = true; newForm = FairyForm.Glow;
		}
		else if (canExterminate && (Input.GetKeyDown(KeyCode.Alpha4) || button4Pressed))
		{
			formChangeBegun = true; newForm = FairyForm.Exterminate;
		}
		else if (canShield && (Input.GetKeyDown(KeyCode.Alpha5) || button5Pressed))
		{
			formChangeBegun = true; newForm = FairyForm.Shield;
		}
		else if (canComet && (Input.GetKeyDown(KeyCode.Alpha6) || button6Pressed))
		{
			formChangeBegun = true; newForm = FairyForm.Comet;
		}
		
		// Place form change instructions if the user has chosen to change forms
		if (formChangeBegun)
		{
			// Choosing the current form adds nothing and shows a 2-second message.
			if (newForm == lastForm)
			{
				ErrorText.SetMessage("You're already in " + lastForm.ToString () + " form!", 2.0f);
			}
			else
			{
				FairyInstruction instruction = 
					new FairyInstruction(FairyInstructionType.Transform, newForm);
				// A Comet records its start at the program's end and its end from a horizontal
				// raycast in the facing direction. GetProgramEndLocation then treats it like a
				// move.
				if (newForm == FairyForm.Comet)
				{
					bool facingRightDuringMove;
					instruction.cometStartPosition = GetProgramEndLocation(out facingRightDuringMove);
					instruction.cometEndPosition = GetCometEndPosition(instruction.cometStartPosition.Value, facingRightDuringMove);
				}
				PlayerFairy.program.AddLast(instruction);
				
				print ("Added Transform instruction [" + newForm.ToString() + "].");
				programDiagramDirty = true;
				wasInstructionAdded = true;
			}
		}
		
		// Update wait instructions
		bool waitPressed = (Input.GetMouseButtonDown(0) && waitButton.GetComponent<BoxCollider>().bounds.Contains(MechFairy.GetMousePosition()));
		// Wait uses its button or the middle mouse button, and is skipped in a frame that began a
		// form change.
		if (canWait && !formChangeBegun)
		{
			if (waitPressed || Input.GetMouseButtonDown(2))
			{
				LinkedListNode<FairyInstruction> node = program.Last;
				// Waits in a row merge: three presses give one Wait of 1.5 rather than three of
				// 0.5. The parameter holds a boxed float, which the cast needs.
				if (node != null && node.Value != null && node.Value.type == FairyInstructionType.Wait)
				{
					float oldWaitTime = (float)node.Value.parameter;
					node.Value.parameter = oldWaitTime + 0.5f;
					
					print ("Incremented previous Wait instruction from [" +
						oldWaitTime + "] to [" + node.Value.parameter + "].");
					programDiagramDirty = true;
					wasWaitIntensified = true;
				}
				else
				{
					PlayerFairy.program.AddLast(
						new FairyInstruction(FairyInstructionType.Wait, 0.5f));
					
					print ("Added Wait instruction [" + 0.5f + "].");
					programDiagramDirty = true;
					wasInstructionAdded = true;
				}
			}
		}
		
		// Undo
		bool undoPressed = (Input.GetMouseButtonDown(0) && undoButton.GetComponent<BoxCollider>().bounds.Contains(MechFairy.GetMousePosition()));
		// Undo uses the right mouse button or its button, and is skipped when a form change or the
		// wait button took this click.
		if (canUndo && !formChangeBegun && !waitPressed)
		{
			if (Input.GetMouseButtonDown(1) || undoPressed)
			{
				LinkedListNode<FairyInstruction> node = program.Last;
				// Undo on an empty program does nothing.
				if (node != null && node.Value != null)
				{
					FairyInstruction lastInstruction = node.Value;
					print ("Undid " + lastInstruction.type.ToString() + " instruction [" + lastInstruction.parameter.ToString() + "].");
					program.RemoveLast();
					programDiagramDirty = true;
				}
			}
		}
		
		// Update move instructions
		if (canMove && !formChangeBegun && !waitPressed && !undoPressed && Input.GetMouseButtonDown(0))
		{
			// Moving is checked against the form at the end of the program, not the form the fairy
			// has now.
			if (!PlayerFairy.CanMoveInForm(lastForm))
			{
				ErrorText.SetMessage("You can't move in " + lastForm.ToString() + " form!\nTransform into another form first.", 2.0f);
			}
			else
			{
				Vector2 targetLocation = MechFairy.GetMousePosition();
				// Terrain is tested first, so a path blocked by both terrain and an electric field
				// reports the wall message.
				if (MoveLocationValid(targetLocation, "Terrain"))
				{
					if (MoveLocationValid(targetLocation, "EnemyToFairy"))
					{
						// A Move stores its target and also the position it starts from.
						PlayerFairy.program.AddLast(
						new FairyInstruction(FairyInstructionType.Move, targetLocation, GetProgramEndLocation()));
						
						print ("Added Move instruction [" + targetLocation + "].");
						programDiagramDirty = true;
						wasInstructionAdded = true;
					}
					else
					{
						ErrorText.SetMessage("An electric field is in the way!", 2.0f);
					}
				}
				else
				{
					ErrorText.SetMessage("You can't move through walls!", 2.0f);
				}
			}
		}
		
		// Recalculate diagram if an instruction was added
		if (programDiagramDirty)
		{
			// New instruction: draw only its markers and advance the world by its own time on top
			// of the earlier steps. Longer wait: relabel and advance 0.5 s. Anything else, such as
			// undo or a return from Preview: rebuild everything, reset, and replay the whole
			// duration.
			if (wasInstructionAdded)
			{
				ConstructProgramDiagram(true);
				LinkedListNode<FairyInstruction> node = program.Last;
				// The estimated time becomes whole frames, and the cast drops any fraction. For
				// example, 0.5 s at a 1/60 step gives 29 frames, as the float quotient falls just
				// short of 30.
				AdvanceFrames((int)(node.Value.GetTimeEstimate() / MechFairy.FrameTimestep), false);
			}
			else if (wasWaitIntensified)
			{
				// The last marker in the list belongs to this Wait, because markers are added in
				// program order and a Wait adds just one.
				diagramMarkers[diagramMarkers.Count - 1].SetText("Wait (" + program.Last.Value.parameter.ToString() + ")");
				AdvanceFrames((int)(0.5f / MechFairy.FrameTimestep), false);
			}
			else
			{
				ConstructProgramDiagram(false);
				Reset();
				AdvanceFrames((int)(CalculateProgramDuration() / MechFairy.FrameTimestep), false);
			}
			
			programDiagramDirty = false;
		}
	}
	
	/// <summary>
	/// Casts from the program's end toward the target, with length equal to their distance. Returns
	/// true when nothing in the named layer lies on that segment.
	/// </summary>
	public bool MoveLocationValid(Vector2 targetLocation, string layerMaskName)
	{
		Vector2 origin = GetProgramEndLocation();
		Vector2 dir = (targetLocation - origin);
		Vector2 normalizedDir = dir.normalized;
		float dist = dir.magnitude;
		
		int layerMask = 1 << LayerMask.NameToLayer(layerMaskName);
		return (!Physics.Raycast(new Ray(origin, normalizedDir), dist, layerMask));
	}
	
	/// <summary>
	/// Same as the overload below, without the facing direction.
	/// </summary>
	public Vector2 GetProgramEndLocation()
	{
		bool facingRight;
		return GetProgramEndLocation (out facingRight);
	}
	
	/// <summary>
	/// Tracks the last two position-changing instructions: Moves and Comet transforms.
	/// </summary>
	public Vector2 GetProgramEndLocation(out bool facingRight)
	{
		FairyInstruction lastMove = null;
		FairyInstruction secondToLastMove = null;
		foreach (FairyInstruction instruction in PlayerFairy.program)
		{
			if (instruction.type == FairyInstructionType.Move)
			{
				secondToLastMove = lastMove;
				lastMove = instruction;
			}
			if (instruction.type == FairyInstructionType.Transform && (int)instruction.parameter == (int)FairyForm.Comet)
			{
				secondToLastMove = lastMove;
				lastMove = instruction;
			}
		}
		
		Vector2 finalPos;
		Vector2 secondToLastPos;
		if (lastMove == null)
		{
			// With no moves, the fairy's current transform position is the end.
			finalPos = PlayerFairy.singleton.transform.position;
		}
		else
		{
			if (lastMove.type == FairyInstructionType.Move)
				finalPos = (Vector2)lastMove.parameter;
			else
				finalPos = lastMove.cometEndPosition.Value;
		}
		
		if (secondToLastMove == null)
		{
			secondToLastPos = PlayerFairy.singleton.transform.position;
		}
		else
		{
			if (secondToLastMove.type == FairyInstructionType.Move)
				secondToLastPos = (Vector2)secondToLastMove.parameter;
			else
				secondToLastPos = secondToLastMove.cometEndPosition.Value;
		}
		
		// A tie counts as facing right. An empty program, or a purely vertical last move, gives
		// true.
		facingRight = (finalPos.x >= secondToLastPos.x);
		return finalPos;
	}
	
	/// <summary>
	/// Basic when the program has no Transform; with before set, only the instructions ahead of it
	/// count.
	/// </summary>
	public FairyForm GetLastForm(FairyInstruction before = null)
	{
		FairyInstruction lastFormChange = null;
		foreach (FairyInstruction instruction in PlayerFairy.program)
		{
			// Compared by reference, so the loop stops at that exact instruction object.
			if (instruction == before)
				break;
			if (instruction.type == FairyInstructionType.Transform)
			{
				lastFormChange = instruction;
			}
		}
		
		if (lastFormChange == null)
		{
			return FairyForm.Basic;
		}
		else
		{
			return (FairyForm)lastFormChange.parameter;
		}
	}
	
	/// <summary>
	/// Sum of every instruction's time estimate; an empty program gives 0.
	/// </summary>
	public float CalculateProgramDuration()
	{
		float durationEstimate = 0.0f;
		LinkedList<FairyInstruction> program = PlayerFairy.program;
		foreach (FairyInstruction instruction in program)
		{
			durationEstimate += instruction.GetTimeEstimate();
		}
		return durationEstimate;
	}
	
	/// <summary>
	/// Casts up to 20 units horizontally against Terrain and EnemyToFairy, and the hit point
	/// becomes the end. With no hit, the end is 100 units out: from (2,3) facing left that gives
	/// (-98,3).
	/// </summary>
	public Vector2 GetCometEndPosition(Vector2 startPosition, bool facingRight)
	{
		int environmentMask = (1 << LayerMask.NameToLayer("Terrain") | 
			1 << LayerMask.NameToLayer("EnemyToFairy"));
		Vector3 dir;
		if (facingRight)
		{
			dir = new Vector3(1.0f, 0.0f, 0.0f);
		}
		else
		{
			dir = new Vector3(-1.0f, 0.0f, 0.0f);
		}
		
		Ray playerRay = new Ray(startPosition, dir);
		RaycastHit hitInfo;
		bool isHit = Physics.Raycast(playerRay, out hitInfo, 20.0f, environmentMask);
		if (isHit)
		{
			return hitInfo.point;
		}
		else
		{
			return (startPosition + new Vector2(dir.x, 0.0f) * 100.0f);
		}
	}
	
	/// <summary>
	/// Unlike GoToNextLevel and Restart, this also clears the list, so markers can be rebuilt into
	/// it.
	/// </summary>
	public void WipeDiagramMarkers()
	{
		foreach (DiagramMarker marker in diagramMarkers)
		{
			Destroy(marker.gameObject);
		}
		diagramMarkers.Clear();
	}
	
	/// <summary>
	/// In incremental mode it still walks the whole program to track position and stacking, but
	/// creates markers only for the last instruction.
	/// </summary>
	public void ConstructProgramDiagram(bool justUpdateWithLastInstruction)
	{
		print ("Reconstructing diagram.");
		// All markers sit 0.15 above their point. Markers at the same point stack 0.1 higher per
		// index: a Wait then a Transform at the start sit at +0.25 and +0.35.
		Vector2 assetWorldOffset = new Vector2(0.0f, 0.15f);
		Vector2 moveAssetWorldOffset = new Vector2(0.0f, 0.1f);
		Vector2 pathAssetWorldOffset = new Vector2(0.0f, 0.0f);
		Vector2 waitAssetWorldOffset = new Vector2(0.0f, 0.1f);
		Vector2 transformAssetWorldOffset = new Vector2(0.0f, 0.1f);
		Vector2 currentWorldOffset = Vector2.zero;
		LinkedList<FairyInstruction> program = PlayerFairy.program;
		
		if (!justUpdateWithLastInstruction)
		{
			WipeDiagramMarkers();
		}
		
		// initialPosition is the start of the latest leg; it decides which way a Comet flies.
		Vector2 initialPosition = PlayerFairy.singleton.transform.position;
		Vector2 currentPosition = PlayerFairy.singleton.transform.position;
		int index = 0;
		foreach (FairyInstruction instruction in program)
		{
			// The last instruction is found by reference.
			bool updateThisMarker = ((!justUpdateWithLastInstruction) || 
				(program.Last.Value == instruction));
			
			switch (instruction.type)
			{
			case FairyInstructionType.Move:
				index++;
				Vector2 targetPosition = (Vector2)instruction.parameter;
				if (updateThisMarker)
				{
					DiagramMarker moveMarker = (DiagramMarker)Instantiate(
						moveDiagramMarker, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity);
					moveMarker.transform.position =
						currentPosition + assetWorldOffset + moveAssetWorldOffset * index;
					diagramMarkers.Add(moveMarker);
					
					PathDiagramMarker pathMarker = (PathDiagramMarker)Instantiate(
						movePathDiagramMarker, targetPosition + pathAssetWorldOffset, Quaternion.identity);
					diagramMarkers.Add(pathMarker);
					pathMarker.oldPosition = currentPosition;
					pathMarker.CreateSubPathMarkers();
					foreach (SubPathDiagramMarker subMarker in pathMarker.subPathMarkers)
					{
						// Sub-markers take the form in effect before this move.
						subMarker.AdjustForForm(GetLastForm(instruction));
						diagramMarkers.Add(subMarker);
					}
				}
				
				// After a move, stacking restarts at the new point.
				index = 0;
				initialPosition = currentPosition;
				currentPosition = targetPosition;
				break;
			case FairyInstructionType.Wait:
				index++;
				if (updateThisMarker)
				{
					DiagramMarker waitMarker = (DiagramMarker)Instantiate(
						waitDiagramMarker, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity);
					waitMarker.transform.position =
						currentPosition + assetWorldOffset + waitAssetWorldOffset * index;
					waitMarker.SetText("Wait (" + instruction.parameter.ToString() + ")");
					diagramMarkers.Add(waitMarker);
				}
				break;
			case FairyInstructionType.Transform:
				index++;
				if (updateThisMarker)
				{
					DiagramMarker transformMarker = (DiagramMarker)Instantiate(
						transformDiagramMarker, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity);
					transformMarker.transform.position =
						currentPosition + assetWorldOffset + transformAssetWorldOffset * index;
					transformMarker.SetText("{" + instruction.parameter.ToString() + "}");
					diagramMarkers.Add(transformMarker);
				}
				
				if ((int)instruction.parameter == (int)FairyForm.Comet)
				{
					// The direction is recomputed from the diagram's tracked positions rather than
					// read from the stored cometEndPosition.
					bool movingRight = (currentPosition.x >= initialPosition.x);
					Vector2 endPosition = GetCometEndPosition(currentPosition, movingRight);
					
					if (updateThisMarker)
					{
						PathDiagramMarker pathMarker = (PathDiagramMarker)Instantiate(
							movePathDiagramMarker, endPosition, Quaternion.identity);
						diagramMarkers.Add(pathMarker);
						pathMarker.oldPosition = currentPosition;
						pathMarker.CreateSubPathMarkers();
						foreach (SubPathDiagramMarker subMarker in pathMarker.subPathMarkers)
						{
							subMarker.AdjustForForm(FairyForm.Comet);
							diagramMarkers.Add(subMarker);
						}
					}
					
					// A Comet ends a leg like a Move: stacking restarts and the landing point
					// becomes the current position.
					index = 0;
					initialPosition = currentPosition;
					currentPosition = endPosition;
				}
				
				break;
			}
		}
		
		// Attach "Planning..." marker to the end of the program.
		planningMarker.transform.position = new Vector3(
			currentPosition.x, currentPosition.y, planningMarker.transform.position.z);
	}
	
	/// <summary>
	/// Called every Planning Update; Plan is hidden, since Planning is already the mode.
	/// </summary>
	public void ShowPlanningModeButtons()
	{
		SetButtonEnabled(waitButton, canWait);
		SetButtonEnabled(undoButton, canUndo);
		
		SetButtonEnabled(form1Button, canBasic);
		SetButtonEnabled(form2Button, canBouncy);
		SetButtonEnabled(form3Button, canGlow);
		SetButtonEnabled(form4Button, canExterminate);
		SetButtonEnabled(form5Button, canShield);
		SetButtonEnabled(form6Button, canComet);
		
		SetButtonEnabled(startButton, canStart);
		SetButtonEnabled(previewButton, canPreview);
		SetButtonEnabled(planButton, false);
		SetButtonEnabled(restartButton, true);
	}
	
	/// <summary>
	/// In Preview only Start, Plan and Restart can show.
	/// </summary>
	public void ShowPreviewModeButtons()
	{
		SetButtonEnabled(waitButton, false);
		SetButtonEnabled(undoButton, false);
		
		SetButtonEnabled(form1Button, false);
		SetButtonEnabled(form2Button, false);
		SetButtonEnabled(form3Button, false);
		SetButtonEnabled(form4Button, false);
		SetButtonEnabled(form5Button, false);
		SetButtonEnabled(form6Button, false);
		
		SetButtonEnabled(startButton, canStart);
		SetButtonEnabled(previewButton, false);
		SetButtonEnabled(planButton, canPlan);
		SetButtonEnabled(restartButton, true);
	}
	
	/// <summary>
	/// In Active only Restart shows.
	/// </summary>
	public void ShowActiveModeButtons()
	{
		SetButtonEnabled(waitButton, false);
		SetButtonEnabled(undoButton, false);
		
		SetButtonEnabled(form1Button, false);
		SetButtonEnabled(form2Button, false);
		SetButtonEnabled(form3Button, false);
		SetButtonEnabled(form4Button, false);
		SetButtonEnabled(form5Button, false);
		SetButtonEnabled(form6Button, false);
		
		SetButtonEnabled(startButton, false);
		SetButtonEnabled(previewButton, false);
		SetButtonEnabled(planButton, false);
		SetButtonEnabled(restartButton, true);
	}
	
	/// <summary>
	/// Disables the button component and hides all of its child renderers. Update still tests its
	/// collider, so the matching can-flag is what blocks the action.
	/// </summary>
	public void SetButtonEnabled(PlanningButton button, bool state)
	{
		button.enabled = state;
		Renderer[] renderers = button.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderers)
		{
			r.enabled = state;
		}
	}
	
	/// <summary>
	/// Affects only PlanningMarker objects under this Level. Diagram markers are instantiated
	/// without a parent, so they are untouched.
	/// </summary>
	public void HidePlanningStuff()
	{
		PlanningMarker[] markers = GetComponentsInChildren<PlanningMarker>();
		foreach (PlanningMarker m in markers)
		{
			m.enabled = false;
			Renderer[] renderers = m.GetComponentsInChildren<Renderer>();
			foreach (Renderer r in renderers)
			{
				r.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Reverse of HidePlanningStuff, used on return to Planning.
	/// </summary>
	public void ShowPlanningStuff()
	{
		PlanningMarker[] markers = GetComponentsInChildren<PlanningMarker>();
		foreach (PlanningMarker m in markers)
		{
			m.enabled = true;
			Renderer[] renderers = m.GetComponentsInChildren<Renderer>();
			foreach (Renderer r in renderers)
			{
				r.enabled = true;
			}
		}
	}
}
