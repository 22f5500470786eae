/*
 * Runs the photo interaction canvas that is shown while a notebook photo is inspected. It wires
 * the sketch panel, the navigation, delete, text and hand buttons, and the arrow and delete keys
 * to actions on the photo at photoSystem.allPhotos[photoSystem.ActivePhoto]. Most actions fetch
 * that photo's "line_generator" child and call its LineGenerator or TextGenerator, so ActivePhoto
 * must index a valid photo when they run. The draw toggle holds the main state: turning it on
 * reapplies the stored size and colour, picks up a marker and enables the photo's drawing
 * renderers, and turning it off reverses these. Start fills the references that every listener
 * depends on, while the static ForceDrawingOff looks up its own references.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PhotoInteractionCanvasHandler : MonoBehaviour
{
	private PhotoSystem photoSystem;
	/// <summary>
	/// Last brush size chosen on the slider; it is reapplied whenever drawing starts, and the
	/// eraser uses three times this value.
	/// </summary>
	private float sizeMultiplier = 2f;
	
	/// <summary>
	/// Resolves the canvas and its children by path, hides the canvas, then adds the listeners. One
	/// frame later, each pulsing highlight is shown only while its tutorial hint is still
	/// incomplete.
	/// </summary>
	private void Start()
	{
		photoSystem = GOCache.Find("/ABEL_PHOTOGRAPHY").GetComponent<PhotoSystem>();
		photoInteractionCanvas = GOCache.Find("/CANVAS/PHOTOINTERACTION");
		inputField = photoInteractionCanvas.transform.Find("label_input_field").GetComponent<TMP_InputField>();
		photoInteractionCanvas.SetActive(false);
		labelMouseOver = TooltipManager.labelMouseOver;
		labelText = TooltipManager.labelText;
		sketchPanelGO = photoInteractionCanvas.transform.Find("sketch_panel").gameObject;
		drawToggle = sketchPanelGO.transform.Find("toggle").GetComponent<Toggle>();
		// The red swatch starts out selected, which matches selectedColor's default of (1,0,0).
		previousColorSelectionFrame = sketchPanelGO.transform.Find("color_picker/color_picker_colors/red_color/color_selection_frame").gameObject;
		previousColorImage = sketchPanelGO.transform.Find("color_picker/color_picker_colors/red_color").GetComponent<Image>();
		handButtonPulsate = photoInteractionCanvas.transform.Find("hand_button/hand_button_pulsate").gameObject;
		sketchButtonPulsate = sketchPanelGO.transform.Find("sketch_button_2/background_pulsate").gameObject;
		buttonSetup();
		Timeout.NextFrame(() => { handButtonPulsate.SetActive(!Tutorial.IsHintCompleted("hand_button_hint")); });
		Timeout.NextFrame(() => { sketchButtonPulsate.SetActive(!Tutorial.IsHintCompleted("sketch_panel_hint")); });
	}

	private void buttonSetup()
	{
		sketchPanelGO.transform.Find("color_picker/size_slider").GetComponent<Slider>().onValueChanged.AddListener(SizeSelection);
		sketchPanelGO.transform.Find("color_picker/clear_button").GetComponent<Button>().onClick.AddListener(ClearButtonClick);
		sketchPanelGO.transform.Find("toggle").GetComponent<Toggle>().onValueChanged.AddListener(DrawingToggleChange);
		// The eraser goes through ColorSelection with its own Image, and ColorSelection treats an
		// exact colour of (0,1,0) as the eraser.
		sketchPanelGO.transform.Find("color_picker/eraser_tool").GetComponent<Button>().onClick.AddListener(() => { ColorSelection(sketchPanelGO.transform.Find("color_picker/eraser_tool").GetComponent<Image>()); });
		sketchPanelGO.transform.Find("color_picker/write_tool").GetComponent<Button>().onClick.AddListener(AddText);
		photoInteractionCanvas.transform.Find("delete_button").GetComponent<Button>().onClick.AddListener(DeleteButtonClick);
		photoInteractionCanvas.transform.Find("next_button").GetComponent<Button>().onClick.AddListener(NextButtonClick);
		photoInteractionCanvas.transform.Find("previous_button").GetComponent<Button>().onClick.AddListener(PreviousButtonClick);
		photoInteractionCanvas.transform.Find("label_input_field").GetComponent<TMP_InputField>().onValueChanged.AddListener(TextChange);
		photoInteractionCanvas.transform.Find("hand_button").GetComponent<Button>().onClick.AddListener(photoInHand);
		InputManager.SubscribePress("delete", DeleteButtonClick);
		// Only swatches whose name lacks "locked" get a click listener, so locked colours do
		// nothing when clicked.
		foreach (Transform colorPart in sketchPanelGO.transform.Find("color_picker/color_picker_colors"))
			if (!colorPart.name.Contains("locked"))
				colorPart.GetComponent<Button>().onClick.AddListener(() => { ColorSelection(colorPart.GetComponent<Image>()); });
	}

	/// <summary>
	/// Hands the active photo's transform to PhotoHandHandler, calls NoteBookOpen(false, true),
	/// requests the notebook background, then marks the hand hint done and stops its pulse.
	/// </summary>
	private void photoInHand()
	{
		PhotoHandHandler.TakePhotoInHand(photoSystem.allPhotos[photoSystem.ActivePhoto].transform, false);
		photoSystem.NoteBookOpen(false, true);
		ScreenManager.RequestBackground("notebook");
		Tutorial.SetHintCompleted("hand_button_hint");
		handButtonPulsate.SetActive(false);
	}
	
	/// <summary>
	/// This is also bound to the "delete" input, so the activeSelf check keeps a key press from
	/// deleting anything while the canvas is hidden.
	/// </summary>
	private void DeleteButtonClick()
	{
		//delete photo
		if (!photoInteractionCanvas.activeSelf) return;
		ConfirmationDialog.Confirm(ConfirmationType.delete_photo, () =>
		{
			// ActivePhoto is read when the dialog is confirmed, not when the button was clicked.
			// Inspection and drawing are stopped before PictureDeleter removes the photo.
			int photoIndex = photoSystem.ActivePhoto;
			photoSystem.allPhotos[photoIndex].GetComponent<InspectHandler>().ForceStop();
			ForceDrawingOff();
			photoSystem.PictureDeleter(photoIndex);
			photoInteractionCanvas.SetActive(false);
		});
	}
	
	private void ClearButtonClick()
	{
		//clear screen
		ConfirmationDialog.Confirm(ConfirmationType.clear, () =>
		{
			// Clears the active photo's strokes by calling LineReleaser with both flags true,
			// unlike the (true, false) call used when drawing simply ends.
			photoSystem.allPhotos[photoSystem.ActivePhoto].transform.Find("line_generator").GetComponent<LineGenerator>().LineReleaser(true, true);
			photoSystem._notebookSounds.Play().Param("NotebookSounds", "PictureDelete");
		});
	}

	/// <summary>
	/// Does nothing while text is being typed into the photo. If the next photo's object is
	/// inactive, it ends drawing, hides the canvas, stops every photo that is fading or active,
	/// turns the page forward and opens the next photo after 0.7 s. Otherwise it opens the next
	/// photo directly. Example: with 3 photos and ActivePhoto 2, the test 2 &lt; 2 fails in both
	/// branches, so nothing happens.
	/// </summary>
	private void NextButtonClick()
	{
		if (photoSystem.IsTypingToCurrentPhoto()) return;
		if (photoSystem.ActivePhoto < photoSystem.allPhotos.Count - 1 && !photoSystem.allPhotos[photoSystem.ActivePhoto + 1].activeSelf) //Opening outside notebook
		{
			ForceDrawingOff();
			photoInteractionCanvas.SetActive(false);
			// The index is captured before the timeout, so the delayed open targets the photo
			// after the one active at the click, whatever ActivePhoto holds 0.7 s later.
			int activePhotoNumber = photoSystem.ActivePhoto;
			for (int i = 0; i < photoSystem.allPhotos.Count; i++) //close other photos
				if (photoSystem.allPhotos[i].GetComponent<InspectHandler>().isFading || photoSystem.allPhotos[i].GetComponent<InspectHandler>().isActive)
					photoSystem.allPhotos[i].GetComponent<InspectHandler>().ForceStop();
			Timeout.SetTimeout(0.7f, () => { photoSystem.PhotoClicked(activePhotoNumber + 1); });
			photoSystem.PageTurner(true);
		} 
		else if (photoSystem.ActivePhoto < photoSystem.allPhotos.Count - 1) photoSystem.PhotoClicked(photoSystem.ActivePhoto + 1);
	}
	
	/// <summary>
	/// Mirrors NextButtonClick but turns the page backward. Returning early at index 0 keeps
	/// ActivePhoto - 1 from becoming -1.
	/// </summary>
	private void PreviousButtonClick()
	{
		if (photoSystem.IsTypingToCurrentPhoto()) return;
		if (photoSystem.ActivePhoto == 0) return;
		if (photoSystem.ActivePhoto <= photoSystem.allPhotos.Count - 1 && !photoSystem.allPhotos[photoSystem.ActivePhoto - 1].activeSelf) //Opening outside notebook
		{
			ForceDrawingOff();
			photoInteractionCanvas.SetActive(false);
			int activePhotoNumber = photoSystem.ActivePhoto;
			for (int i = 0; i < photoSystem.allPhotos.Count; i++) //close other photos
				if (photoSystem.allPhotos[i].GetComponent<InspectHandler>().isFading || photoSystem.allPhotos[i].GetComponent<InspectHandler>().isActive)
					photoSystem.allPhotos[i].GetComponent<InspectHandler>().ForceStop();
			Timeout.SetTimeout(0.7f, () => { photoSystem.PhotoClicked(activePhotoNumber - 1); });
			photoSystem.PageTurner(false);
		} 
		else photoSystem.PhotoClicked(photoSystem.ActivePhoto - 1);
	}
	
	/// <summary>
	/// Reselects previousColorImage first, so if the eraser was active, the text takes the last
	/// marker colour. A pure green colour is swapped for red before TextAdder is called. Focusing
	/// the input field afterwards sends the keystrokes to TextChange.
	/// </summary>
	private void AddText()
	{
		ColorSelection(previousColorImage);
		TextGenerator textHandler = photoSystem.allPhotos[photoSystem.ActivePhoto].transform.Find("line_generator").GetComponent<TextGenerator>();
		if (selectedColor.r == 0.0f && selectedColor.g == 1.0f && selectedColor.b == 0.0f)
		{
			textHandler.TextAdder(new Color(1,0,0));
		} 
		else
			textHandler.TextAdder(selectedColor);
		photoSystem.allPhotos[photoSystem.ActivePhoto].transform.Find("line_generator").GetComponent<LineGenerator>().StartedInThisFrame = true;
		inputField.ActivateInputField();
	}

	/// <summary>
	/// Each edit passes the field's full current text to the active photo's TextGenerator.
	/// </summary>
	private void TextChange(string text) { photoSystem.allPhotos[photoSystem.ActivePhoto].transform.Find("line_generator").GetComponent<TextGenerator>().TextTyping(text); }

	/// <summary>
	/// Arrow keys are ignored while photoSystem.closedCheck is true. With the canvas visible they
	/// move between photos. Otherwise they turn pages, and left does so only when pageCount is not
	/// zero.
	/// </summary>
	public void Update()
	{
		if (InputManager.IsKeyPress("left") && !photoSystem.closedCheck)
		{
			if (photoInteractionCanvas.activeSelf) PreviousButtonClick();
			else if (photoSystem.pageCount != 0) photoSystem.PageTurner(false);
		}
		if (InputManager.IsKeyPress("right") && !photoSystem.closedCheck)
		{
			if (photoInteractionCanvas.activeSelf) NextButtonClick();
			else photoSystem.PageTurner(true);
		}
	}

	/// <summary>
	/// Reads the static toggle cached in Start, so it reflects whichever instance ran Start last.
	/// </summary>
	public static bool IsDrawing => drawToggle.isOn;
	
	private static GameObject sketchPanelGO;
	private static Toggle drawToggle;
	/// <summary>
	/// Runs on every change of the draw toggle, including one made by setting isOn in
	/// ForceDrawingOff. Size and colour are reapplied one frame after drawing starts.
	/// </summary>
	private void DrawingToggleChange(bool drawing)
	{
		Animation sketchPanelAnimation = sketchPanelGO.GetComponent<Animation>();
		if (!drawing) Helpers.WorkingRewind(sketchPanelAnimation);
		if (drawing)
		{
			Helpers.PlayForward(sketchPanelAnimation);
			Timeout.NextFrame(() => { SizeSelection(sizeMultiplier); });
			Timeout.NextFrame(() => { ColorSelection(previousColorImage); });
			Tutorial.SetHintCompleted("sketch_panel_hint");
			sketchButtonPulsate.SetActive(false);
		}
		previousColorSelectionFrame.SetActive(drawing);
		markerPlayer(drawing);
		if (photoSystem.allPhotos[photoSystem.ActivePhoto] != null && photoSystem.allPhotos.Count != 0)
		{
			photoSystem.allPhotos[photoSystem.ActivePhoto].transform.Find("line_generator").GetComponent<LineGenerator>().enabled = drawing;
			photoSystem.allPhotos[photoSystem.ActivePhoto].transform.Find("realtime_tip").GetComponent<MeshRenderer>().enabled = drawing;
			photoSystem.allPhotos[photoSystem.ActivePhoto].transform.Find("line_generator").GetComponent<LineGenerator>().RealtimeHolder.enabled = drawing;
			// The previous-strokes holder is only shown when it already has a texture.
			if (photoSystem.allPhotos[photoSystem.ActivePhoto].transform.Find("line_generator").GetComponent<LineGenerator>().PreviousHolder.material.mainTexture != null)
				photoSystem.allPhotos[photoSystem.ActivePhoto].transform.Find("line_generator").GetComponent<LineGenerator>().PreviousHolder.enabled = drawing;
			// When a finished texture exists, it is copied into the previous holder, which is
			// shown while drawing, and the final holder is shown only while not drawing.
			if (photoSystem.allPhotos[photoSystem.ActivePhoto].transform.Find("line_generator").GetComponent<LineGenerator>().FinalHolder.material.mainTexture != null)
			{
				photoSystem.allPhotos[photoSystem.ActivePhoto].transform.Find("line_generator").GetComponent<LineGenerator>().PreviousHolder.material.mainTexture =
					photoSystem.allPhotos[photoSystem.ActivePhoto].transform.Find("line_generator").GetComponent<LineGenerator>().FinalHolder.material.mainTexture;
				photoSystem.allPhotos[photoSystem.ActivePhoto].transform.Find("line_generator").GetComponent<LineGenerator>().FinalHolder.enabled = !drawing;
				photoSystem.allPhotos[photoSystem.ActivePhoto].transform.Find("line_generator").GetComponent<LineGenerator>().PreviousHolder.enabled = drawing;
			}
			// Dragging the photo is disabled while drawing so that strokes do not move it, and the
			// photo's special colliders are switched the opposite way.
			photoSystem.allPhotos[photoSystem.ActivePhoto].GetComponent<InspectHandler>().ClickDragable = !drawing;
			if (drawing) PositionLineRendererCamera(photoSystem.allPhotos[photoSystem.ActivePhoto].transform);
			photoSystem.allPhotos[photoSystem.ActivePhoto].GetPhotoIdentifier<PhotoIdentifier>().SpecialColliderHandler(!drawing);
			if (!drawing) photoSystem.allPhotos[photoSystem.ActivePhoto].transform.Find("line_generator").GetComponent<LineGenerator>().LineReleaser(true, false);
		}
		setUi(drawing);
	}

	/// <summary>
	/// When inactive, the inspect handler's own GUI is restored; when active, the draw, zoom and
	/// drag input hints are shown instead.
	/// </summary>
	private void setUi(bool active)
	{
		if (!active)
		{
			photoSystem.allPhotos[photoSystem.ActivePhoto].GetComponent<InspectHandler>().updateGui(true);
			return;
		}

		var hints = new List<InterfaceInputHint>
		{
			new() { Input = "drag", TextKey = "draw" },
			new() { Input = "scroll", TextKey = "zoom" },
			new() { Input = "middle_drag", TextKey = "drag" }
		};
		InterfaceHints.SetUI(active, hints, true, false);
	}
	
	/// <summary>
	/// Static, so it finds the photo system and the toggle itself. It does nothing when the toggle
	/// is off or ActivePhoto is -1. Setting isOn to false raises onValueChanged, which runs
	/// DrawingToggleChange(false) for the rest of the teardown.
	/// </summary>
	public static void ForceDrawingOff()
	{
		PhotoSystem photoSystem = GOCache.Find("/ABEL_PHOTOGRAPHY").GetComponent<PhotoSystem>();
		GameObject photoInteractionCanvas = GOCache.Find("/CANVAS/PHOTOINTERACTION");
		Toggle sketchPanelToggle = photoInteractionCanvas.transform.Find("sketch_panel/toggle").GetComponent<Toggle>();
		if (!sketchPanelToggle.isOn) return;
		if (photoSystem.ActivePhoto != -1)
		{
			photoSystem.allPhotos[photoSystem.ActivePhoto].transform.Find("line_generator").GetComponent<LineGenerator>().StartedInThisFrame = true;
			photoSystem.allPhotos[photoSystem.ActivePhoto].transform.Find("line_generator").GetComponent<LineGenerator>().LineReleaser(true, false);
			sketchPanelToggle.isOn = false;
		}

	}
	
	/// <summary>
	/// Pure green (0,1,0) marks the eraser in SizeSelection, ColorSelection and AddText.
	/// </summary>
	private Color selectedColor = new Color(1, 0, 0);
	/// <summary>
	/// Stores the multiplier and updates the slider only when it differs. A slider-triggered call
	/// repeats once with an equal value and then stops. Example: a multiplier of 2 gives marker
	/// width 2 and eraser width 6.
	/// </summary>
	private void SizeSelection(float multiplier)
	{
		sizeMultiplier = multiplier;
		Slider slider = sketchPanelGO.transform.Find("color_picker/size_slider").GetComponent<Slider>();
		if (slider.value != sizeMultiplier) slider.value = sizeMultiplier;
		if (selectedColor.r == 0.0f && selectedColor.g == 1.0f && selectedColor.b == 0.0f)
			photoSystem.allPhotos[photoSystem.ActivePhoto].transform.Find("line_generator").GetComponent<LineGenerator>().SetColor(selectedColor, sizeMultiplier * 3, "Eraser");
		else photoSystem.allPhotos[photoSystem.ActivePhoto].transform.Find("line_generator").GetComponent<LineGenerator>().SetColor(selectedColor, sizeMultiplier, "Marker");
	}

	/// <summary>
	/// Parents the shared line-renderer camera under the photo, then scales its orthographic size
	/// by the notebook's local Y scale relative to 0.19567. Example: a scale of 0.39134 gives
	/// scaleValue 2 and a size of 0.372.
	/// </summary>
	public void PositionLineRendererCamera(Transform transform)
	{
		Camera lineRendererCamera = PhotoSystem.lineRendererCamera;
		lineRendererCamera.gameObject.transform.SetParent(transform, false);
		float scaleValue = transform.Find("/PLAYER/CameraRoot/CameraControls/camera_bob_container/NotebookCamera_VC/NOTEBOOK").localScale.y / 0.19567f;
		lineRendererCamera.gameObject.transform.localPosition = new Vector3(-1, 0.002f, 0);
		lineRendererCamera.orthographicSize = 0.186f * scaleValue;
		lineRendererCamera.gameObject.transform.localRotation= Quaternion.Euler(0,90,0);
	}

	private GameObject previousColorSelectionFrame;
	private Image previousColorImage;
	/// <summary>
	/// Moves the selection frame to the clicked image and rebuilds the colour from RGB only, so
	/// alpha is always 1. The eraser uses triple width and leaves previousColorImage unchanged, so
	/// text and a restarted drawing go back to the last marker colour.
	/// </summary>
	private void ColorSelection(Image image)
	{
		previousColorSelectionFrame.SetActive(false);
		GameObject currentColorSelectionFrame = image.transform.Find("color_selection_frame").gameObject;
		currentColorSelectionFrame.SetActive(true);
		selectedColor = new Color(image.color.r, image.color.g, image.color.b );
		if (selectedColor.r == 0.0f && selectedColor.g == 1.0f && selectedColor.b == 0.0f)
			photoSystem.allPhotos[photoSystem.ActivePhoto].transform.Find("line_generator").GetComponent<LineGenerator>().SetColor(selectedColor, sizeMultiplier * 3, "Eraser");
		else
		{
			photoSystem.allPhotos[photoSystem.ActivePhoto].transform.Find("line_generator").GetComponent<LineGenerator>().SetColor(selectedColor, sizeMultiplier, "Marker");
			previousColorImage = image;
		}
		markerPlayer(true);
		previousColorSelectionFrame = currentColorSelectionFrame;
	}

	private Animator[] markerAnim;
	private int previousMarker = 0;
	/// <summary>
	/// Every call triggers a wiggle on the spawn position's animator. Marker animators are looked
	/// up once and cached. Turning off sends PutBack to all of them. Turning on clears pending
	/// triggers, picks a random marker other than the previous one, sends PutBack to the rest and
	/// PickUp to the chosen one. Example: with 3 markers and previous 0, the pick is 1 or 2.
	/// </summary>
	private void markerPlayer(bool drawing)
	{
		photoSystem.spawnPosition.GetComponentInChildren<Animator>().SetTrigger("SideWiggle");
		if (markerAnim == null) markerAnim = transform.Find("/PLAYER/CameraRoot/CameraControls/camera_bob_container/NotebookCamera_VC/NOTEBOOK/notebook_mesh/notebook_back_body/marker_sideholder").GetComponentsInChildren<Animator>();
		if(!drawing)
		{
			foreach (Animator anim in markerAnim)
				anim.SetTrigger("PutBack");
			return;
		}

		foreach (Animator anim in markerAnim)
		{
			anim.ResetTrigger("PutBack");
			anim.ResetTrigger("PickUp");
		}

		int marker;
		do
		{
			marker = Random.Range(0, markerAnim.Length);
		} while (marker == previousMarker);
		for (int i = 0; i < markerAnim.Length; i++)
		{
			if (i != marker) markerAnim[i].SetTrigger("PutBack");
		}
		markerAnim[marker].SetTrigger("PickUp");
		previousMarker = marker;
	}

	/// <summary>
	/// Public but hidden in the inspector; Start assigns it by path.
	/// </summary>
	[HideInInspector]
	public GameObject photoInteractionCanvas;
	private GameObject handButtonPulsate;
	private GameObject sketchButtonPulsate;
	private Transform labelMouseOver;
	private TMP_InputField inputField;
	private TextMeshProUGUI labelText;
}
