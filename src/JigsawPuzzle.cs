/*
 * Runs a torn-paper puzzle: scattered pieces are dragged, turned in quarter steps and taped into
 * growing groups until one group holds every piece. The constructor indexes pieces by the number
 * in their names and builds a connection for each matching pair of connection points. Groups exist
 * only after the scatter animation's delay, which also sets the unscrambled flag that gates clicks
 * and hover. A click starts a drag that Update moves and turns each frame. endDragging merges the
 * dragged group into the largest group it now lines up with, then tests completion and swaps in
 * the finished model.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class JigsawPuzzle : Puzzle
{
    public JigsawPuzzle()
    {
        doneObject = GoFind("paper_puzzle_elements_done");
        doneObject.SetActive(false);

        pieces = new();
        foreach (Transform transform in GoFind("paper_puzzle_elements").transform)
        {
            // The child named group is the template cloned per piece in setupDefaultParents, not a
            // piece.
            if (transform.name == "group")
                continue;

            JigsawPiece piece = new()
            {
                GameObject = transform.gameObject
            };
            // A child named paper_puzzle_part_3 is stored under key 3; key 0 must exist because
            // checkComplete reads pieces[0].
            pieces.Add(int.Parse(transform.name.Replace("paper_puzzle_part_", "")), piece);
            InteractionManager.AddSlot(transform.gameObject, () => pieceClicked(piece), false);
            InteractionManager.AddMouseOver(transform.gameObject, (bool value) => mouseOver(piece, value));
        }
        foreach (int i in pieces.Keys)
        {
            JigsawPiece piece = pieces[i];

            Transform connectionPoints = piece.GameObject.transform.Find("connection_points");
            // A point named cp_5 on piece 2 links to piece 5, which must carry cp_2. Each side
            // builds its own connection, so every pair is stored twice, once from each piece.
            foreach (Transform transform in connectionPoints)
            {
                int connectionIndex = int.Parse(transform.name.Replace("cp_", ""));
                Transform otherConnectionPoint = pieces[connectionIndex].GameObject.transform.Find("connection_points/cp_" + i);
                if (otherConnectionPoint == null)
                {
                    Log.Error($"Jigsaw puzzle connection mismatch! Piece {i} connection {connectionIndex} has no pair!");
                    // Returns from the whole constructor, so later pieces get no connections and
                    // the scatter trigger response below is not registered.
                    return;
                }

                // The connection point's own renderer is the tape strip that FinalizeConnections
                // enables when the pieces join.
                piece.Connections.Add(new()
                {
                    Self = piece,
                    Other = pieces[connectionIndex],
                    SelfTransform = transform,
                    OtherTransform = otherConnectionPoint,
                    TapeObject = transform.GetComponent<MeshRenderer>()
                });
            }
        }

        GoFind("paper_puzzle_element_scatter").GetComponent<InteractTrigger>().AddSimpleResponse(unscrambleAnimation);
    }

    #region Logic
    private readonly Dictionary<int, JigsawPiece> pieces;
    /// <summary>
    /// Non-null only between pieceClicked and endDragging; Update does nothing while it is null.
    /// </summary>
    private JigsawPiece draggingPiece;
    /// <summary>
    /// Last raycast hit, so each frame moves the group by the change between hits rather than to
    /// the hit.
    /// </summary>
    private Vector3 lastDragPosition;
    /// <summary>
    /// Set once groups exist; until then every piece's Group is null, so clicks and hover must stay
    /// blocked.
    /// </summary>
    private bool unscrambled;

    /// <summary>
    /// Largest distance, in world units, between two matching points for them to count as joined.
    /// </summary>
    private static float CONNECTION_DISTANCE = 0.007f;
    #endregion
    private class JigsawPiece
    {
        public GameObject GameObject;
        public List<JigsawConnection> Connections;
        public JigsawGroup Group;

        /// <summary>
        /// Quarter turns 0 to 3, shared by the whole group. -1 means not yet snapped, and such a
        /// piece never connects.
        /// </summary>
        public int Rotation = -1;

        /// <summary>
        /// Last hover state, replayed by endDragging so the highlight returns if the cursor is
        /// still over the piece.
        /// </summary>
        public bool ShouldMouseOver;

        public JigsawPiece()
        {
            Connections = new();
        }

        /// <summary>
        /// Debug view that tints both points of each connection green when joined and red
        /// otherwise.
        /// </summary>
        public void TESTUpdateConnections()
        {
            foreach (JigsawConnection connection in Connections)
            {
                Color color = connection.IsConnected() ? Color.green : Color.red;
                connection.SelfTransform.gameObject.GetComponent<MeshRenderer>().material.color = color;
                connection.OtherTransform.gameObject.GetComponent<MeshRenderer>().material.color = color;
            }
        }

        /// <summary>
        /// Connections that line up now but are not yet taped; endDragging merges only when this
        /// finds some.
        /// </summary>
        public List<JigsawConnection> NewConnections()
        {
            return Connections.FindAll((JigsawConnection connection) =>
            {
                return !connection.Final && connection.IsConnected();
            }).ToList();
        }

        /// <summary>
        /// Tapes each connection whose other piece already shares this group; links to outside
        /// pieces stay open.
        /// </summary>
        public void FinalizeConnections()
        {
            foreach (JigsawConnection connection in Connections)
                if (connection.Other.Group == Group)
                {
                    connection.Final = true;
                    connection.TapeObject.enabled = true;
                }
        }
    }

    private class JigsawConnection
    {
        public Transform SelfTransform;
        public Transform OtherTransform;

        public JigsawPiece Self;
        public JigsawPiece Other;

        public MeshRenderer TapeObject;

        public bool Final;

        public bool IsConnected()
        {
            // Both pieces need the same snapped rotation, so a matching position at a wrong angle
            // still fails.
            if (Self.Rotation != Other.Rotation || Self.Rotation == -1)
                return false;

            return Offset.magnitude < CONNECTION_DISTANCE;
        }

        public Vector3 Offset
        {
            get
            {
                // Removes the group's current raised height from the self point, so a lifted group
                // held over its target measures only flat misalignment. endDragging moves the
                // dragged group by this vector so its point lands on its pair.
                return OtherTransform.position - (SelfTransform.position - new Vector3(0, Self.Group.GameObject.transform.localPosition.y, 0));
            }
        }
    }

    private class JigsawGroup
    {
        public GameObject GameObject;
        public List<JigsawPiece> Pieces;

        private float _zOffset;
        private int animationId;

        public float ZOffset
        {
            get
            {
                return _zOffset;
            }
            // Writes the resting height into the group object's local y; animatePiece lowers to
            // this value after a drag.
            set
            {
                _zOffset = value;
                GameObject.transform.localPosition = Helpers.ReplaceY(GameObject.transform.localPosition, value);
            }
        }

        public int Count
        {
            get
            {
                return Pieces.Count;
            }
        }

        public JigsawGroup()
        {
            Pieces = new();
        }

        /// <summary>
        /// Returns a list of new connections.
        /// </summary>
        public List<JigsawConnection> NewConnections()
        {
            List<JigsawConnection> connections = new();
            foreach (JigsawPiece piece in Pieces)
                connections.AddRange(piece.NewConnections());
            return connections;
        }

        public void TESTUpdateConnections()
        {
            foreach (JigsawPiece piece in Pieces)
                piece.TESTUpdateConnections();
        }

        /// <summary>
        /// Moves each piece by offset in world space, reparents it under the target group and
        /// zeroes its local height so it rests at the target's level. Afterwards this group holds
        /// no pieces and its object is destroyed, so it must not be used again.
        /// </summary>
        public void AddTo(JigsawGroup group, Vector3 offset)
        {
            foreach (JigsawPiece piece in Pieces)
            {
                piece.GameObject.transform.position += offset;
                piece.GameObject.transform.parent = group.GameObject.transform;
                piece.GameObject.transform.localPosition = Helpers.ReplaceY(piece.GameObject.transform.localPosition, 0);
                piece.Group = group;
                group.Pieces.Add(piece);
            }

            Pieces = null;
            UnityEngine.Object.Destroy(GameObject);
        }

        public void FinalizeConnections()
        {
            foreach (JigsawPiece piece in Pieces)
                piece.FinalizeConnections();
        }

        public void UpdateRotation(int value, bool noAnim = false)
        {
            foreach (JigsawPiece piece in Pieces)
                piece.Rotation = value;

            // Shifts the start angle by a full turn so the turn takes the short way. From 350
            // toward target 0, the gap exceeds 180, so it runs from -10 to 0. From 0 toward 270 it
            // runs from 360 to 270.
            float currentAngle = Helpers.Angle(GameObject.transform.localEulerAngles.y);
            float target = value * 90;

            if (currentAngle - target > 180)
                currentAngle -= 360;
            if (target - currentAngle > 180)
                currentAngle += 360;
            
            // The stored id lets IsRotating and FinishRotating query or stop this tween. The
            // callback skips frames once a merge has destroyed the group object.
            if (noAnim)
                GameObject.transform.localEulerAngles = new Vector3(0, target, 0);
            else
                animationId = AnimController.Animation(0.1f, currentAngle, target, (float value) =>
                {
                    if (GameObject == null)
                        return;
                    GameObject.transform.localEulerAngles = new Vector3(0, value, 0);
                });
        }

        public void SetNormalRotation(bool noAnim = false)
        {
            UpdateRotation(decideRotation(GameObject.transform), noAnim);
        }

        public bool IsRotating()
        {
            return AnimController.IsPlaying(animationId);
        }

        /// <summary>
        /// Stops a running turn and jumps to the final angle, which endDragging needs before
        /// measuring offsets. Every piece holds the same Rotation, so the first piece's value is
        /// the target.
        /// </summary>
        public void FinishRotating()
        {
            if (IsRotating())
            {
                AnimController.StopAnim(animationId);
                UpdateRotation(Pieces[0].Rotation, noAnim: true);
            }
        }

        /// <summary>
        /// Picks the nearest quarter: 100 degrees gives 1, exactly 45 gives 0, and 226 gives 3.
        /// </summary>
        private int decideRotation(Transform transform)
        {
            float angle = Helpers.Angle(transform.localEulerAngles.y);

            // Right
            if (angle <= 45 || angle >= 315)
                return 0;
            // Top
            if (angle > 45 && angle <= 135)
                return 1;
            // Left
            if (angle > 135 && angle <= 225)
                return 2;
            // Bottom
            return 3;
        }

        /// <summary>
        /// Moves the group origin to the mean piece position and shifts the pieces back by the same
        /// amount, so nothing moves visibly but turning happens about the middle. Pieces at x 0 and
        /// 0.1 with origin 0 give origin 0.05, and the pieces stay at 0 and 0.1.
        /// </summary>
        public void Centerize()
        {
            Vector3 pos = Vector3.zero;
            foreach (JigsawPiece piece in Pieces)
                pos += piece.GameObject.transform.position;
            pos /= Count;
            Vector3 diff = pos - GameObject.transform.position;
            GameObject.transform.position = pos;
            foreach (JigsawPiece piece in Pieces)
                piece.GameObject.transform.position -= diff;
        }

        public void SetEmission(bool value)
        {
            foreach (JigsawPiece piece in Pieces)
                piece.GameObject.GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", value ? Helpers.RGB(130, 130, 130) : Color.black);
        }
    }

    #region Logic

    public override void Update()
    {
        if (draggingPiece != null && !completed)
        {
            draggingPiece.Group.SetEmission(false);

            if (InputManager.IsKeyRelease("interact"))
            {
                endDragging();
                return;
            }
            
            if (InputManager.IsKeyPress("left"))
                rotate(Side.Left);
            if (InputManager.IsKeyPress("right"))
                rotate(Side.Right);
            // These two keys turn only when no turn animation is running; the arrow keys and
            // free_mouse turn at once.
            if (InputManager.IsKeyPress("next") && !draggingPiece.Group.IsRotating())
                rotate(Side.Left);
            if (InputManager.IsKeyPress("previous") && !draggingPiece.Group.IsRotating())
                rotate(Side.Right);
            if (InputManager.IsKeyPress("free_mouse"))
                rotate(Side.Right);

            // Moves by the change in hit point, then clamps to the board. Losing the raycast ends
            // the drag as a release would.
            if (Raycaster.DragRaycast(out RaycastHit info))
            {
                draggingPiece.Group.GameObject.transform.position += (info.point - lastDragPosition);
                checkOutOfBounds(draggingPiece);
                lastDragPosition = info.point;
            }
            else
                endDragging();
        }
    }

    #region Custom Functions
    private void unscrambleAnimation()
    {
        // Waits the scatter clip's length plus 0.2 seconds, so pieces are grouped and snapped at
        // their final scattered poses.
        Timeout.SetTimeout(GoFind("").GetComponent<Animation>()["paper_puzzle_element_scatter_1"].length + 0.2f, () =>
        {
            setupDefaultParents();
            setupDefaultRotations();
            unscrambled = true; 
        });
    }

    private void mouseOver(JigsawPiece piece, bool value)
    {
        // Before grouping, pieces have no Group, so this guard also keeps SetEmission from running
        // on null.
        if (!unscrambled || completed)
            return;

        piece.ShouldMouseOver = value;
        piece.Group.SetEmission(value);
    }

    private void rotate(Side side)
    {
        // Turns the whole group one quarter from the dragged piece's Rotation, which pieceClicked
        // has already made non-negative.
        if (side == Side.Left)
            draggingPiece.Group.UpdateRotation(Helpers.Previous(draggingPiece.Rotation, 3));
        else
            draggingPiece.Group.UpdateRotation(Helpers.Next(draggingPiece.Rotation, 3));
        SoundManager.Play("event:/SYSTEMS/Short Rotation", "Rotation Type", "Super Quick Noise");
    }

    private void setupDefaultParents()
    {
        GameObject group = GoFind("paper_puzzle_elements/group");
        foreach (JigsawPiece piece in pieces.Values)
        {
            // Each piece gets its own clone of the template at its position. The piece's rotation
            // moves to the group and the piece resets to identity, so turning and snapping act on
            // the group.
            GameObject groupObject = UnityEngine.Object.Instantiate(group, GoFind("paper_puzzle_elements").transform);
            groupObject.transform.position = piece.GameObject.transform.position;
            piece.GameObject.transform.parent = groupObject.transform;

            groupObject.transform.localRotation = piece.GameObject.transform.localRotation;
            piece.GameObject.transform.localRotation = Quaternion.identity;

            JigsawGroup jGroup = new()
            {
                GameObject = groupObject
            };
            jGroup.Pieces.Add(piece);
            piece.Group = jGroup;
        }
    }

    private void setupDefaultRotations()
    {
        // Only groups at or just above a multiple of 90 degrees snap now. 180.05 leaves 0.05 and
        // snaps to 2, while 89.95 leaves 89.95 and keeps Rotation -1 until clicked.
        foreach (JigsawPiece piece in pieces.Values)
            if (piece.Group.GameObject.transform.localEulerAngles.y % 90 < 0.1f)
                piece.Group.SetNormalRotation(true);
    }

    #region Dragging
    private void endDragging()
    {
        CineManager.BlockRightClickDeactivate = false;

        animatePiece(draggingPiece, false);
        List<JigsawConnection> newConnections = draggingPiece.Group.NewConnections();
        if (newConnections.Count > 0)
        {
            // Finishes any turn first so offsets are measured at the final angle.
            draggingPiece.Group.FinishRotating();

            // Get biggest group
            JigsawConnection connection = getLargestConnection(newConnections);
            JigsawGroup targetGroup = connection.Other.Group;
            // Connect us to it
            draggingPiece.Group.AddTo(targetGroup, connection.Offset);
            // Any other touched group is pulled onto the merged group, since -Offset points from
            // the other point back to this one. Once merged, its pieces report targetGroup, so a
            // group hit by two connections moves only once.
            foreach (JigsawConnection con in newConnections)
                if (con.Other.Group != targetGroup)
                {
                    con.Other.Group.AddTo(targetGroup, -con.Offset);
                }
            // Tapes every connection that is now internal, then recentres the pivot over the
            // larger group.
            targetGroup.FinalizeConnections();
            targetGroup.Centerize();

            GoFind("tape_roll_container").GetComponent<Animation>().Play();
            // Places the tape roll at a random spot within a small range, so repeated joins look
            // different.
            GoFind("tape_roll_container").transform.localPosition = new Vector3(UnityEngine.Random.Range(-0.11f, -0.14f), 0.002822638f, UnityEngine.Random.Range(-0.12f, -0.15f));
            checkComplete();
        }

        // Runs on every release. If a join happened, draggingPiece.Group is by now the merged
        // group.
        zFight(draggingPiece);
        checkOutOfBounds(draggingPiece);
        mouseOver(draggingPiece, draggingPiece.ShouldMouseOver);

        draggingPiece = null;
    }

    private void pieceClicked(JigsawPiece piece)
    {
        if (!unscrambled || completed)
            return;

        draggingPiece = piece;

        CineManager.BlockRightClickDeactivate = true;

        // Records the click hit as the drag origin, so the first frame moves only by the cursor's
        // change.
        Raycaster.DragRaycast(out RaycastHit info);
        DragManager.ActLikeDraggingSomething();
        lastDragPosition = info.point;
        
        // An unsnapped group snaps to its nearest quarter when first picked up, so rotate and
        // IsConnected get a valid value.
        if (piece.Rotation == -1)
            piece.Group.SetNormalRotation(noAnim: false);
        animatePiece(draggingPiece, true);
    }

    private void animatePiece(JigsawPiece piece, bool up)
    {
        // Lifts to a fixed local height of 0.008 while held and drops back to the group's stacking
        // height on release.
        piece.Group.GameObject.transform.localPosition = Helpers.ReplaceY(piece.Group.GameObject.transform.localPosition, up ? 0.008f : piece.Group.ZOffset);
    }

    private void checkComplete()
    {
        // Solved when piece 0's group holds every piece.
        if (pieces[0].Group.Count == pieces.Count)
        {
            PuzzleCompleted(true);
            GoFind("paper_puzzle_elements").SetActive(false);
            doneObject.SetActive(true);
            doneObject.transform.localEulerAngles = pieces[0].Group.GameObject.transform.localEulerAngles;

            // Matches the group's turn, then shifts the finished model so its part 0 sits where
            // the assembled piece 0 is.
            Vector3 offset = pieces[0].GameObject.transform.position - doneObject.transform.Find("paper_puzzle_part_0").position;
            doneObject.transform.position += offset;

            // Hides the camera object after 0.4 seconds and opens the finished model's inspect
            // view after 1 second.
            Timeout.SetTimeout(0.4f, () =>
            {
                GoFind("bt_paper_puzzle_CINECAM").SetActive(false);
            });
            Timeout.SetTimeout(1f, () =>
            {
                doneObject.GetComponent<InspectHandler>().Clicked(true);
            });
        }
    }

    /// <summary>
    /// Only swaps the visuals; PuzzleCompleted is not called.
    /// </summary>
    public void CheatSolveMap()
    {
        GoFind("paper_puzzle_elements").SetActive(false);
        doneObject.SetActive(true);
    }

    #endregion

    /// <summary>
    /// Ties keep the first connection found, since only a strictly larger group replaces it.
    /// </summary>
    private JigsawConnection getLargestConnection(List<JigsawConnection> connections)
    {
        JigsawConnection largest = null;
        foreach (JigsawConnection connection in connections)
            if (largest == null || connection.Other.Group.Count > largest.Other.Group.Count)
                largest = connection;
        return largest;
    }

    /// <summary>
    /// Sets the released group just above the highest other group with a piece within 0.06 of the
    /// dragged piece. A near group at 0.0001 puts this one at 0.0002; with none it returns to 0.
    /// Only the dragged piece's position is tested, not its group mates.
    /// </summary>
    private void zFight(JigsawPiece piece)
    {
        float high = -1;
        foreach (JigsawPiece other in pieces.Values)
            if (other.Group != piece.Group && Vector3.Distance(piece.GameObject.transform.position - new Vector3(0, other.Group.ZOffset, 0), other.GameObject.transform.position) < 0.06f && other.Group.ZOffset > high)
            {
                high = other.Group.ZOffset;
            }

        if (high > -1)
            piece.Group.ZOffset = high + 0.0001f;
        else
            piece.Group.ZOffset = 0;
    }
    #endregion

    /// <summary>
    /// Clamps x to -0.41..0.375 and z to -0.24..0.22 in board space.
    /// </summary>
    private void checkOutOfBounds(JigsawPiece piece)
    {
        Transform transform = piece.Group.GameObject.transform;

        Vector3 pos = transform.localPosition;
        if (pos.x > 0.375f)
            transform.localPosition = pos = Helpers.ReplaceX(pos, 0.375f);
        if (pos.x < -0.41f)
            transform.localPosition = pos = Helpers.ReplaceX(pos, -0.41f);
        if (pos.z > 0.22f)
            transform.localPosition = pos = Helpers.ReplaceZ(pos, 0.22f);
        if (pos.z < -0.24f)
            transform.localPosition = pos = Helpers.ReplaceZ(pos, -0.24f);
        // Two corner cut-outs push the group out along the axis it has entered least. At x 0.3, z
        // -0.12 the x depth is 0.04 and the z depth 0.02, so z is set to -0.1.
        if (pos.x > 0.26 && pos.z < -0.1f)
            if (Mathf.Abs(pos.x - 0.26f) < Mathf.Abs(pos.z - -0.1f))
                transform.localPosition = Helpers.ReplaceX(pos, 0.26f);
            else
                transform.localPosition = Helpers.ReplaceZ(pos, -0.1f);
        if (pos.x < -0.11 && pos.z < -0.18f)
            if (Mathf.Abs(pos.x - -0.11f) < Mathf.Abs(pos.z - -0.18f))
                transform.localPosition = Helpers.ReplaceX(pos, -0.11f);
            else
                transform.localPosition = Helpers.ReplaceZ(pos, -0.18f);
    }

    private readonly GameObject doneObject;

    public override void LoadState()
    {
        if (completed)
        {
            GoFind("paper_puzzle_elements").SetActive(false);
            GoFind("bt_paper_puzzle_CINECAM").SetActive(false);
            doneObject.SetActive(true);
        }
        else
            if (GoFind("paper_puzzle_element_scatter").GetComponent<InteractTrigger>().EditorOn)
            unscrambleAnimation();
    }

    private GameObject GoFind(string path)
    {
        return GOCache.Find("/PUZZLES/LANDING_BAY/bay_tower_paper_puzzle/" + path);
    }
    #endregion
}
