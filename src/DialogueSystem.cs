/*
 * Parses tab-separated dialogue scripts into numbered talking points with choices and plays them
 * on a question box with six answer buttons. Start looks up the UI and loads every text asset
 * under Resources/dialogue/en. StartDialogue takes player control, types the text out gradually
 * and then reveals the answers. Clicking an answer advances the Dialogue, which ends and returns
 * control when the target talking point does not exist.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Dialogue {

	public class TalkingPoint {
		public string Text;
		public List<Choice> Choices;
		public TalkingPoint() {
			Choices = new List<Choice>();
		}
	}

	public class Choice {
		public string Text;
		public int NextTalkingPoint;
	}
	
	public int CurrentTalkingPoint;
	private Dictionary<int, TalkingPoint> talkingPoints;
	
	public bool HasCurrentTalkingPoint => talkingPoints.ContainsKey(CurrentTalkingPoint);
	
	/// <summary>
	/// A line with an id in its first field starts a talking point, with the text in the second
	/// field. A line with an empty first field adds a choice to the last talking point: target in
	/// field two, text in field three. For example, "1\tHi" then "\t2\tAsk" then "\tQ\tBye" gives
	/// point 1 with choices leading to 2 and to -1.
	/// </summary>
	public Dialogue(string rawText) {
		talkingPoints = new Dictionary<int, TalkingPoint>();
		var lines = rawText.Split('\n');
		TalkingPoint parent = null;
		foreach(var line in lines) {
			if(line.Length > 0) {
				var splitted = line.Split('\t');
				if(splitted[0].Length > 0) {
					var id = int.Parse(splitted[0]);
					parent = new TalkingPoint();
					parent.Text = splitted[1];
					talkingPoints.Add(id, parent);
				}
				else {
					var choice = new Choice();
					choice.Text = splitted[2];
					if(splitted[1] == "Q") {
						// -1 serves as the quit target. With no talking point under that id,
						// HasCurrentTalkingPoint turns false after choosing it.
						choice.NextTalkingPoint = -1;
					}
					else {
						choice.NextTalkingPoint = int.Parse(splitted[1]);
					}
					parent.Choices.Add(choice);
				}
			}
		}
		
		// Every dialogue starts at talking point 1.
		CurrentTalkingPoint = 1;
	}
	
	public string GetCurrentMainText() {
		return talkingPoints[CurrentTalkingPoint].Text;
	}
	
	public List<string> GetCurrentChoices() {
		var choices = new List<string>();
		foreach(var choice in talkingPoints[CurrentTalkingPoint].Choices) {
			choices.Add(choice.Text);
		}
		return choices;
	}
	
	public void Choose(int choice) {
		CurrentTalkingPoint = talkingPoints[CurrentTalkingPoint].Choices[choice].NextTalkingPoint;
	}
}

public static class DialogueManager {
	
	private static Dictionary<string, Dialogue> dialogues;
	
	// Dialogue visuals
	private static GameObject questionParent;
	private static TMP_Text questionText;
	private static List<GameObject> answerParents;
	private static List<TMP_Text> answerTexts;
	private static Dialogue currentDialogue = null;
	
	private static bool answersActive;
	private static int textAnimId;
	
	public static void Start() {
		questionText = GOCache.Find("/CANVAS/dialogue_system/dialogue_system_question/text_content/subtitle_text").GetComponent<TMP_Text>();
		questionParent = GOCache.Find("/CANVAS/dialogue_system/dialogue_system_question");
		
		questionParent.SetActive(false);
		
		answerParents = new List<GameObject>();
		answerTexts = new List<TMP_Text>();
		
		// There are six answer slots, so a talking point can show at most six choices. The index
		// is copied so each handler captures its own slot.
		for(var i = 0; i < 6; i++) {
			var saveI = i;
			GOCache.Find($"/CANVAS/dialogue_system/answers/dialogue_answer ({i})/subtitle_text_frame").GetComponent<ButtonEventProxy>().PointerClick += () => choose(saveI);
			GOCache.Find($"/CANVAS/dialogue_system/answers/dialogue_answer ({i})/subtitle_text_frame").GetComponent<ButtonEventProxy>().PointerEnter += () => mouseOver(saveI, true);
			GOCache.Find($"/CANVAS/dialogue_system/answers/dialogue_answer ({i})/subtitle_text_frame").GetComponent<ButtonEventProxy>().PointerExit += () => mouseOver(saveI, false);
			answerTexts.Add(GOCache.Find($"/CANVAS/dialogue_system/answers/dialogue_answer ({i})/subtitle_text").GetComponent<TMP_Text>());
			answerParents.Add(GOCache.Find($"/CANVAS/dialogue_system/answers/dialogue_answer ({i})"));
			answerParents[i].SetActive(false);
		}
		
		answersActive = false;
		
		loadFiles();
	}


    public static void StartDialogue(string dialogueId) {
	    if(!dialogues.ContainsKey(dialogueId)) return;
	    
		PlayerControl.Control(false);
		
		currentDialogue = dialogues[dialogueId];
		questionParent.SetActive(true);
		// The answers appear 0.3 seconds after the typing animation is due to finish.
		Timeout.SetTimeout(printGradually(currentDialogue.GetCurrentMainText()) + 0.3f, showAnswers);
	}
	
	private static void choose(int choice) {
		// answersActive blocks clicks while the answers are hidden, so one set of answers can be
		// chosen only once.
		if(!answersActive) return;
		currentDialogue.Choose(choice);
		foreach(var (answerParent,i) in answerParents.WithIndex()) {
			if(answerParent.activeSelf) {
				if(i == choice) {
					answerParent.GetComponent<Animation>().Play("dialogue_answer_click");
				}
				else {
					answerParent.GetComponent<Animation>().PlayReverse("dialogue_answer_awake");
				}
			}
		}
		answersActive = false;
		if(!currentDialogue.HasCurrentTalkingPoint) {
			PlayerControl.Control(true);
			questionParent.SetActive(false);
			currentDialogue = null;
		}
		else {
			questionParent.GetComponent<Animation>().Play("subtitles_text_swap_1");
			// The 0.66 second wait lets the text swap animation play before the next text starts
			// typing.
			Timeout.SetTimeout(0.66f, () => {
				Timeout.SetTimeout(printGradually(currentDialogue.GetCurrentMainText()) + 0.3f, showAnswers);
			});
		}
	}
	
	private static float printGradually(string text) {
		// Stopping the previous animation keeps the older text from overwriting the new one.
		AnimController.StopAnim(textAnimId);
		questionText.text = "";
		// For example, 30 characters at a speed of 15 give 2 seconds. At value 0.5 the first 15
		// characters show.
		var time = text.Length / Config.Constants.TextAppearingSpeed;
		textAnimId = AnimController.Animation(time, value => questionText.text = text.Substring(0, Mathf.FloorToInt(text.Length * value)));
		
		return time;
	}
	
	private static void mouseOver(int choice, bool over) {
		var anim = answerParents[choice].GetComponent<Animation>();
		
		if(answersActive && !anim.IsPlaying("dialogue_answer_awake")) {
			anim.ForwardReverse("dialogue_answer_selection", over);
		}
	}
	
	private static void showAnswers() {
		foreach(var (choice,i) in currentDialogue.GetCurrentChoices().WithIndex()) {
			answerTexts[i].text = choice;
			answerParents[i].SetActive(true);
			answerParents[i].GetComponent<Animation>().PlayForward("dialogue_answer_awake");
		}
		
		answersActive = true;
	}
	
	private static void loadFiles() {
		dialogues = new Dictionary<string, Dialogue>();
		var objs = Resources.LoadAll("dialogue/en");
		foreach(var dialogue_obj in objs) {
			var dialogue = dialogue_obj as TextAsset;
			// Dialogues are keyed by asset name, which is the id StartDialogue and GetDialogue
			// expect.
			dialogues.Add(dialogue.name, new Dialogue(dialogue.text));
		}
	}
	
	public static Dialogue GetDialogue(string id) {
		// Unlike StartDialogue, an unknown id is not checked here and throws.
		return dialogues[id];
	}
}
