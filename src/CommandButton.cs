/*
 * Runs its Command string through the console shell when its button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommandButton : MonoBehaviour
{
	public string Command = "";

	void Start()
	{
		GetComponent<Button>().onClick.AddListener(execute);
	}

	void execute()
	{
		CommandLine.Command(Command);
	}
}
