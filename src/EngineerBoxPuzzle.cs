/*
 * Runs a latch puzzle that records each drag of the box latch as a left or right slide and
 * completes once the latest seven slides match a fixed sequence. The constructor wires the drag
 * slot and the zoom camera's enter and exit events. dragComplete feeds checkComplete. The hint
 * arrows show while the camera is entered, until the first drag sets _TutorialComplete.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EngineerBoxPuzzle : Puzzle
{
    public EngineerBoxPuzzle()
    {
        _DirectionalArrowRight = GoFind("box_latch_slot/puzzle_hint_direction_arrow_container");
        _DirectionalArrowLeft = GoFind("box_latch_slot/puzzle_hint_direction_arrow_container (1)");
        _DirectionalArrowRight.SetActive(false);
        _DirectionalArrowLeft.SetActive(false);

        // The hint arrows change only through these two camera handlers, and both do nothing once
        // _TutorialComplete is set.
        GoFind("engineers_box_CINECAM/engineers_box_zoom_slot").GetComponent<CineCamera>().Entered += cineCameraEnter;
        GoFind("engineers_box_CINECAM/engineers_box_zoom_slot").GetComponent<CineCamera>().Exited += cineCameraExit;

        DragManager.AddSlot(GoFind("box_latch_slot/box_latch"), dragComplete);
    }

    private readonly List<Side> _Inputs = new();
    /// <summary>
    /// Compared element by element with _Inputs; its seven entries also set how many recent slides
    /// checkComplete keeps.
    /// </summary>
    private readonly List<Side> _CorrectInput = new List<Side> { Side.Right, Side.Left, Side.Left, Side.Right, Side.Right, Side.Right, Side.Left };

    private bool _TutorialComplete;

    private void dragComplete(bool side)
    {
        // A true drag result is stored as Right and plays the right slide animation.
        _Inputs.Add(side ? Side.Right : Side.Left);

        string sideName = side ? "right" : "left";
        GoFind("box_latch_slot").GetComponent<Animation>().Play("engineers_box_slide_" + sideName);

        _TutorialComplete = true;
        _DirectionalArrowRight.SetActive(false);
        _DirectionalArrowLeft.SetActive(false);

        checkComplete();
    }

    private readonly GameObject _DirectionalArrowLeft;
    private readonly GameObject _DirectionalArrowRight;

    private void cineCameraEnter()
    {
        if (_TutorialComplete)
            return;

        _DirectionalArrowRight.SetActive(true);
        _DirectionalArrowLeft.SetActive(true);
    }

    private void cineCameraExit()
    {
        if (_TutorialComplete)
            return;

        _DirectionalArrowRight.SetActive(false);
        _DirectionalArrowLeft.SetActive(false);
    }

    private void checkComplete()
    {
        if (completed)
            return;

        // Nothing is compared until seven slides exist. After that the oldest is dropped, so the
        // list is always the last seven: L,R,L,L,R,R,R,L becomes R,L,L,R,R,R,L, which matches.
        if (_Inputs.Count < _CorrectInput.Count)
            return;

        // This will only happen once on a successfull input
        // The puzzle will always check it before the second input
        if (_Inputs.Count > _CorrectInput.Count)
            _Inputs.RemoveAt(0);

        if (_Inputs.SequenceEqual(_CorrectInput))
        {
            Timeout.SetTimeout(0.5f, () =>
            {
                GoFind("").GetComponent<Animation>().Play();
            });

            DelaySaveIcon(1.5f);
            PuzzleCompleted(true);
        }
    }

    public override void LoadState()
    {
        if (completed)
            Helpers.End(GoFind("").GetComponent<Animation>());
        // Marks the tutorial done for a solved puzzle, so entering the camera later never shows
        // the arrows.
        _TutorialComplete = completed;
    }

    private GameObject GoFind(string path)
    {
        return GOCache.Find("/PUZZLES/LANDING_BAY/engineers_box_1/" + path);
    }
}
