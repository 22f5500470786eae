/*
 * Runs a wrench-placing knight's-tour panel on a 4x4 grid whose bottom-left cell is missing,
 * leaving 15 slots. The player picks up a wrench at a slot, aims it by dragging, and places it
 * along a knight jump; after a short animation the drag moves to the target slot. slotsVisited
 * holds the path in order and drives the lights, the spare wrenches, the undo and reset logic and
 * which slots accept clicks. Completion needs all 15 slots, which takes 14 placements. The
 * animating flag blocks input while timed callbacks are pending.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class KnightMovePuzzle : Puzzle {

	override public void Update() {
		if (completed)
			return;

		// Undo and reset are checked before the animating guard so that a keypress is never
		// dropped here; both functions then ignore it themselves while animating is set.
		if (townStationBigPanel.Active) {
			if (InputManager.IsKeyPress("reset")) fullReset();
			if (InputManager.IsKeyPress("undo")) resetOne();
		}

		if (animating) return;

		if (currentlyDraggingSlot != -1)
		{
			RaycastHit hitInfo;
			if (Raycaster.DragRaycast(out hitInfo))
			{
				// Gives the aim angle from the slot's pivot to the pointer hit, measured from
				// Vector3.back around the right axis, and turns the held wrench to it.
				float rotation = Vector3.SignedAngle(
					hitInfo.point - wrenches[currentlyDraggingSlot].transform.parent.position,
					Vector3.back,
					Vector3.right
				);

				float holoShadowDistance = Vector3.Distance(
					hitInfo.point,
					wrenches[currentlyDraggingSlot].transform.parent.position
				);

				wrenches[currentlyDraggingSlot].transform.localEulerAngles = new Vector3(0, rotation, 0);
				// Placing needs the pointer more than 0.1 units from the pivot, so a click near
				// the pivot does not place.
				snap(Helpers.Angle(rotation), InputManager.IsKeyPress("interact") && holoShadowDistance > 0.1f);
			}
			else
			{
				// Losing the drag surface ends the drag, which leaves the path as it is unless
				// only the start slot was taken.
				endDragging();
			}
		}
	}

	/// <summary>
	/// Snaps to the first knight jump within SNAP_ANGLE (9 degrees) whose target is on the board
	/// and not yet visited. For example, an angle of 30 matches 26.55, a jump of one row and two
	/// columns. If no valid jump is near, the free aim rotation stays.
	/// </summary>
	private void snap(float angle, bool doPlace) {
		foreach (float angleToCheck in knightJumps.Keys) {
			if (diff(angle, angleToCheck) < SNAP_ANGLE) {
				getCoords(currentlyDraggingSlot, out int row, out int column);

				int targetSlot = slotAt(row + knightJumps[angleToCheck].Key, column + knightJumps[angleToCheck].Value);
				if (targetSlot < 0 || slotsVisited.Contains(targetSlot))
					continue;

				wrenches[currentlyDraggingSlot].transform.localEulerAngles = new Vector3(0, angleToCheck, 0);
				// place runs before dragFrom adds the target, so its spare-wrench index is based
				// on the old path length.
				if (doPlace) {
					place(currentlyDraggingSlot);
					animating = true;
					Timeout.SetTimeout(0.25f, delegate() {
						dragFrom(targetSlot);
						checkComplete();
						animating = false;
					});
				}
				return;
			}
		}
	}

	/// <summary>
	/// Gives -1 both off the board and at the missing corner, so callers need only the one check.
	/// </summary>
	private int slotAt(int row, int column) {
		if (row < 0 || column < 0 || row > 3 || column > 3) return -1;
		return grid[row, column];
	}

	private void getCoords(int slot, out int row, out int column) {
		for (int r = 0; r < 4; r++) {
			for (int c = 0; c < 4; c++) {
				if (grid[r, c] == slot) {
					row = r;
					column = c;
					return;
				}
			}
		}
		row = -1;
		column = -1;
	}

	private float diff(float first, float second) {
		return Mathf.Abs(first - second);
	}

	private void endDragging() {
		if (currentlyDraggingSlot == -1) return;
		
		wrenches[currentlyDraggingSlot].SetActive(false);
		currentlyDraggingSlot = -1;

		// If the player starts a drag and then releases without placing anything we consider that to be a reset, rather than counting it as the player moving to a new slot without placing a wrench
		if (slotsVisited.Count == 1) slotsVisited.Clear();

		updateInteractTriggers();
	}

	/// <summary>
	/// Spare wrenches are hidden from index 13 down: the first placement, made with one slot
	/// visited, hides index 13.
	/// </summary>
	private void place(int slot) {
		Helpers.PlayForward(wrenches[slot].GetComponent<Animation>());
		wrenchesToUse[14 - slotsVisited.Count].SetActive(false);
	}

	private void fullReset() {
		// With only the start slot taken, endDragging clears the path, so the next check returns.
		if (slotsVisited.Count == 1) endDragging();
		if (animating || slotsVisited.Count == 0) return;

		animating = true;
		// Hides the held wrench at the last slot; its placement is never played, so only earlier
		// slots are rewound.
		endDragging();
		updatePanelLights(slotsVisited[slotsVisited.Count - 1], OnOff.Off);

		for (int i = slotsVisited.Count - 2; i >= 0; i--) {
			int saveI = i; // This is needed for C# so it doesn't use i when it should use the value of i at the time of the timeout
			// Rewinds back to front, 0.2s apart: with four visited slots, indexes 2, 1 and 0 start
			// at 0.2, 0.4 and 0.6s. Each hides its wrench 0.2s later, and index 0 finishes by
			// clearing the path and unlocking input.
			Timeout.SetTimeout(0.2f * (slotsVisited.Count - i - 1), delegate() {
				Helpers.PlayReverse(wrenches[slotsVisited[saveI]].GetComponent<Animation>());
				Timeout.SetTimeout(0.2f, delegate() {
					wrenches[slotsVisited[saveI]].SetActive(false);
					updatePanelLights(slotsVisited[saveI], OnOff.Off);
					wrenchesToUse[13 - saveI].SetActive(true);
					if (saveI == 0) {
						slotsVisited = new List<int>();
						updateInteractTriggers();
						animating = false;
					}
				});
			});
		}
	}

	private void resetOne() {
		if (slotsVisited.Count == 0 || animating) return;
		if (slotsVisited.Count == 1) {
			endDragging();
			return;
		}

		animating = true;
		
		// Drops the held last slot and reverses the previous slot's placement, so that wrench
		// becomes the one held again.
		int i = slotsVisited.Count - 1;
		wrenches[slotsVisited[i]].SetActive(false);
		Helpers.PlayReverse(wrenches[slotsVisited[i - 1]].GetComponent<Animation>());
		updatePanelLights(slotsVisited[i], OnOff.Off);
		// Lights only turn on once two slots are visited, so undoing back to one slot also turns
		// off the start slot.
		if (slotsVisited.Count == 2) updatePanelLights(slotsVisited[0], OnOff.Off);

		// This is the same spare index that place hid when the path had i slots.
		wrenchesToUse[13 - i + 1].SetActive(true);

		slotsVisited.RemoveAt(i);
		currentlyDraggingSlot = slotsVisited[i - 1];

		// The hover wrench is shown after 0.28s, once the reverse animation has had time to play.
		Timeout.SetTimeout(0.28f, delegate() {
			setDraggyHolo(currentlyDraggingSlot);
			updateInteractTriggers();
			animating = false;
		});
	}

	private void dragFrom(int slot) {
		if (!slotsVisited.Contains(slot)) {
			slotsVisited.Add(slot);
			// The start slot's light waits for the first jump and then turns on along with the
			// second slot.
			if (slotsVisited.Count > 1) updatePanelLights(slot, OnOff.On);
			if (slotsVisited.Count == 2) updatePanelLights(slotsVisited[0], OnOff.On);
		}
		
		wrenches[slot].SetActive(true);

		setDraggyHolo(slot);

		currentlyDraggingSlot = slot;

		updateInteractTriggers();
	}

	private void checkComplete() {
		if (slotsVisited.Count == 15) {
			PuzzleCompleted(true);
			endDragging();
			GoFind("station_energy_box_base/energy_box_door").GetComponent<Animation>().Play("energy_wrench_box_close");
		}
	}

	private void setDraggyHolo(int slot) {
		wrenches[slot].transform.Find("wrench").gameObject.SetActive(false);
		wrenches[slot].transform.Find("wrench_hover").gameObject.SetActive(true);
	}

	/// <summary>
	/// Chooses clickable slots: all of them before a start, only the last slot when nothing is
	/// held, and while holding the valid jump targets, the held slot and the previous slot (for
	/// undo).
	/// </summary>
	private void updateInteractTriggers() {
		if (completed) {
			setAllInteractTrigger(false);
		}
		else if (slotsVisited.Count == 0) {
			// All wrenches look like they can be taken
			setAllInteractTrigger(true);
		}
		else if (currentlyDraggingSlot == -1) {
			// Only the last wrench placed should be interactable (if you're not holding anything)
			setAllInteractTrigger(false);
			GoFind("wrench_transforms_layer_0/wrench_slot_" + slotsVisited.Last().ToString()).GetComponent<InteractTrigger>().enabled = true;
		}
		else {
			setAllInteractTrigger(false);
			foreach (float angleToCheck in knightJumps.Keys) {
				getCoords(currentlyDraggingSlot, out int row, out int column);

				int targetSlot = slotAt(row + knightJumps[angleToCheck].Key, column + knightJumps[angleToCheck].Value);
				if (targetSlot >= 0 && !slotsVisited.Contains(targetSlot)) {
					GoFind("wrench_transforms_layer_0/wrench_slot_" + targetSlot.ToString()).GetComponent<InteractTrigger>().enabled = true;
				}
			}
			GoFind("wrench_transforms_layer_0/wrench_slot_" + currentlyDraggingSlot.ToString()).GetComponent<InteractTrigger>().enabled = true;
			if (slotsVisited.Count > 1) GoFind("wrench_transforms_layer_0/wrench_slot_" + slotsVisited[slotsVisited.Count - 2].ToString()).GetComponent<InteractTrigger>().enabled = true;
		}
	}
	
	private void updatePanelLights(int slot, OnOff state) {
		Helpers.ForwardReverse(panelLights[slot].GetComponent<Animation>(), "wrench_puzzle_on_awake", state == OnOff.On);
	}

	private void setAllInteractTrigger(bool value) {
		for (int i = 0; i < 15; i++)
			GoFind("wrench_transforms_layer_0/wrench_slot_" + i.ToString()).GetComponent<InteractTrigger>().enabled = value;
	}

	/// <summary>
	/// The held slot or the one before it undoes a step; other clicks while holding do nothing, and
	/// after a release only the last slot can be picked up again.
	/// </summary>
	private void slotClicked(int slot) {
		if (animating) return;

		if (slot == currentlyDraggingSlot || (slotsVisited.Count > 1 && slot == slotsVisited[slotsVisited.Count - 2])) {
			// Resetting one
			resetOne();
		}
		else if (currentlyDraggingSlot > -1) return;
		else if (slotsVisited.Count > 0 && slot != slotsVisited.Last()) return;
		else dragFrom(slot);
	}

	// A solved panel loads shut: spare wrenches used up, the door closed, no slot clickable.
	public override void LoadState() {
		if (!completed) return;
		wrenchesToUse.ForEach(wrench => wrench.SetActive(false));
		Helpers.End(GoFind("station_energy_box_base/energy_box_door").GetComponent<Animation>(), "energy_wrench_box_close");
		updateInteractTriggers();
	}

	private float SNAP_ANGLE = 9f;

	/// <summary>
	/// Each path is looked up under this panel's root object.
	/// </summary>
	private GameObject GoFind(string path) {
		return GOCache.Find("/PUZZLES/KISHVAR_GATE/town_station_electric_box_1/" + path);
	}

	private List<GameObject> wrenchesToUse = new List<GameObject>();
	private List<GameObject> wrenches = new List<GameObject>();
	private List<GameObject> panelLights = new List<GameObject>();
	private int currentlyDraggingSlot = -1;
	private List<int> slotsVisited = new List<int>();
	private int[,] grid;
	private Dictionary<float, KeyValuePair<int, int>> knightJumps;
	private bool animating;
	private BigPanelHintSystem townStationBigPanel;

	public KnightMovePuzzle() {
		// There are 14 spare wrenches, one for each placement in a full tour.
		for (int i = 0; i < 14; i++) wrenchesToUse.Add(GoFind("station_energy_box_base/energy_box_door/wrenches_to_use/wrench_" + i.ToString()));
		for (int i = 0; i < 15; i++) {
			int saveI = i; // This is needed for C# so it doesn't use i when it should use the value of i at the time of the delegate creation
			InteractionManager.AddSlot(
				GoFind("wrench_transforms_layer_0/wrench_slot_" + i.ToString()),
				delegate() { slotClicked(saveI); },
				false
			);
			wrenches.Add(GoFind("wrench_transforms_layer_0/wrench_slot_"+i+"/energy_wrench_prefab"));
			wrenches[i].SetActive(false);

			panelLights.Add(GoFind("wrench_transforms_layer_0/wrench_slot_"+i+"/energy_wrench_panel_on"));
			// Each panel light is rewound to its off state when the puzzle is built.
			Helpers.WorkingRewind(panelLights[i].GetComponent<Animation>(), "wrench_puzzle_on_awake");
		}
		townStationBigPanel = GoFind("town_station_drag_collider").GetComponent<BigPanelHintSystem>();
		grid = new int[4, 4] {
			{0, 1, 2, 3},
			{4, 5, 6, 7},
			{8, 9, 10, 11},
			{-1, 12, 13, 14},
		};
		// Each key is the aim angle in degrees for a jump given as a row and column offset; 26.55
		// and 63.44 are close to atan(1/2) and atan(2) in degrees.
		knightJumps = new Dictionary<float, KeyValuePair<int, int>> {
			{26.55f, new KeyValuePair<int, int>(1, 2)},
			{63.44f, new KeyValuePair<int, int>(2, 1)},
			{116.55f, new KeyValuePair<int, int>(2, -1)},
			{153.44f, new KeyValuePair<int, int>(1, -2)},
			{206.55f, new KeyValuePair<int, int>(-1, -2)},
			{243.44f, new KeyValuePair<int, int>(-2, -1)},
			{296.55f, new KeyValuePair<int, int>(-2, 1)},
			{333.44f, new KeyValuePair<int, int>(-1, 2)},
		};
	}
}
