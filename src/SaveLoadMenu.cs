/*
 * Drives the save and load panel. It rebuilds one UI slot per cached saved game from a hidden
 * template, plus a blank slot on top in save mode, and routes slot clicks, double-clicks and the
 * action and delete buttons to the persistence layer. Selection lives in currentlySelected: -2
 * means nothing, -1 the blank new-save slot, and any other value a saved game's key that also
 * indexes slotPrefabs. Init must run each time the panel opens. Saving closes the panel through
 * Back.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SaveLoadMenu
{
    public enum SaveLoad { Save, Load }
    /// <summary>
    /// Set by Init; decides whether the action button saves or loads.
    /// </summary>
    private SaveLoad currentType;
    private GameObject menuObject;
    private GameObject slotPrefab;
    private Dictionary<int, GameObject> slotPrefabs;
    private TMP_InputField saveTypeInput;
    private Button saveButton;
    private Button deleteButton;
    private int currentlySelected;
    /// <summary>
    /// Largest save key seen by Init. It is never lowered, so a new save gets a key one above it.
    /// </summary>
    private int maxKey;
    private Animation openCloseAnim;
    /// <summary>
    /// Time of the last slot click, compared against Config.Constants.DoubleClickThreshold to
    /// detect double-clicks.
    /// </summary>
    private float lastClick;

    public SaveLoadMenu()
    {
        slotPrefab = GoFind("save_load_panel/viewport/content/save/save_game_slot");
        // The template stays hidden; only its clones under the same parent are shown.
        slotPrefab.SetActive(false);
        saveButton = GoFind("bottom_buttons/save_button").GetComponent<Button>();
        deleteButton = GoFind("bottom_buttons/delete_button").GetComponent<Button>();
        // An empty path resolves to the save_load root itself, which starts inactive.
        menuObject = GoFind("");
        menuObject.SetActive(false);
        openCloseAnim = GOCache.Find("/CANVAS/esc_menu_container").GetComponent<Animation>();
        slotPrefabs = new Dictionary<int, GameObject>();
    }

    public void Init(SaveLoad type)
    {
        // Clears the selection, so neither bottom button is interactable until a slot is chosen.
        currentlySelected = -2;
        currentType = type;
        // The open animation only plays when the panel is not already showing. Switching between
        // save and load while it is open just rebuilds the slots.
        if (!menuObject.activeSelf)
        {
            openCloseAnim.PlayForward("save_load_open");
        }
        // The same button reads as save or load, using the localized label for the mode.
        GoFind($"bottom_buttons/save_button/Text").GetComponent<Text>().text = Texts.Get($"menu.save_load.{(type == SaveLoad.Save ? "save" : "load")}");
        foreach (var slot in slotPrefabs.Values)
        {
            GameObject.Destroy(slot);
        }
        slotPrefabs.Clear();
        Dictionary<int, SavedGameMetadata> savedGames = Persistence.GetInstance.GetCachedSaves();
        // Saves are added oldest first and each clone moves to the first sibling, so the newest
        // ends up at the top of the list.
        foreach (var save in savedGames.OrderBy(save => save.Value.Time))
        {
            int key = save.Key;
            slotPrefabs.Add(key, initPrefab(key, savedGames[key]));
            if (key > maxKey)
            {
                maxKey = key;
            }
        }
        if (type == SaveLoad.Save)
        {
            // Added after the saves, the blank slot becomes the first sibling and sits above them
            // all. After a 0.1 second Timeout it is selected and its name field focused.
            slotPrefabs.Add(-1, initEmptyPrefab());
            Timeout.SetTimeout(0.1f, () =>
            {
                prefabClicked(-1);
                EventSystem.current.SetSelectedGameObject(slotPrefabs[-1].transform.Find("name_input").gameObject);
            });
        }

        lastClick = 0f;
        setupScrolling();
        setButtonInteractable();
    }

    public void Back()
    {
        ConfirmationDialog.CancelDialog();
        openCloseAnim.PlayReverse("save_load_open");
    }

    public void ActionButton()
    {
        if (currentType == SaveLoad.Save)
        {
            if(currentlySelected == -1)
            {
                // A blank name falls back to the current local date and time, formatted dd/MM/yyyy
                // HH:mm.
                save(maxKey + 1, saveTypeInput.text == "" ? System.DateTime.Now.ToString("dd/MM/yyyy HH:mm") : saveTypeInput.text);
            }
            else if(currentlySelected == 0)
            {
                save(maxKey + 1, slotPrefabs[currentlySelected].transform.Find("name_input").GetComponent<TMP_InputField>().text);
            }
            else
            {
                // Any other saved slot asks before overwriting. The overwrite keeps that slot's
                // key and takes the name from its editable field.
                ConfirmationDialog.Confirm(ConfirmationType.overwrite, doOverwrite);
            }
        }
        else if (currentlySelected > -1)
        {
            // In the menu scene, or right after a save, the load runs without asking for
            // confirmation.
            if (QHelpers.MenuScene || MenuEventHandler.Handler.JustSaved)
            {
                doLoad();
                return;
            }
            ConfirmationDialog.Confirm(ConfirmationType.loadgame, doLoad);
        }
    }

    public bool Active { get => menuObject.activeSelf; }

    public void DeleteButton()
    {
        // The blank slot and the empty selection have nothing to delete.
        if(currentlySelected < 0)
        {
            return;
        }
        // The callback reads currentlySelected when it runs, deletes that key, then rebuilds the
        // list from the updated cache.
        ConfirmationDialog.Confirm(ConfirmationType.deletesave, () =>
        {
            Persistence.GetInstance.DeleteSavedGame(currentlySelected);
            reInit();
        });
    }

    private void doLoad()
    {
        Persistence.GetInstance.LoadGameOnNewScene(currentlySelected);
    }

    private void doOverwrite()
    {
        save(currentlySelected, slotPrefabs[currentlySelected].transform.Find("name_input").GetComponent<TMP_InputField>().text);
    }

    private void save(int slot, string name)
    {
        // Marks the game as just saved, which lets a following load skip its confirmation, then
        // closes the panel.
        Persistence.GetInstance.SaveGame(slot, name, true);
        MenuEventHandler.Handler.JustSaved = true;
        Back();
    }

    private GameObject initPrefab(int slot, SavedGameMetadata savedGame)
    {
        GameObject slotObject = GameObject.Instantiate(slotPrefab, slotPrefab.transform.parent);
        slotObject.transform.SetAsFirstSibling();
        slotObject.transform.Find("save_image").GetComponent<Image>().sprite = savedGame.Printscreen;
        // Both the slot area and its name field forward clicks to prefabClicked with this slot's
        // key, captured per clone.
        slotObject.transform.Find("save_slot_click_collider").GetComponent<ButtonEventProxy>().PointerClick += () =>
        {
            prefabClicked(slot);
        }; ;
        slotObject.transform.Find("name_input").GetComponent<ButtonEventProxy>().PointerClick += () =>
        {
            prefabClicked(slot);
        }; ;

        // The name field is prefilled with the save's name but hidden. prefabClicked swaps it in
        // for name_text when this slot is selected in save mode.
        slotObject.transform.Find("name_input").GetComponent<TMP_InputField>().text = savedGame.Name;
        slotObject.transform.Find("name_input").gameObject.SetActive(false);
        slotObject.transform.Find("name_text").GetComponent<TMP_Text>().text = savedGame.Name;
        // Zone names are looked up as localized text under zones.<Zone>.
        slotObject.transform.Find("zone_text").GetComponent<TMP_Text>().text = Texts.Get($"zones.{savedGame.Zone}");
        slotObject.transform.Find("date_text").GetComponent<TMP_Text>().text = savedGame.Time.ToString("dd/MM/yyyy");
        slotObject.transform.Find("time_text").GetComponent<TMP_Text>().text = savedGame.Time.ToString("HH:mm");
        slotObject.SetActive(true);
        return slotObject;
    }

    private GameObject initEmptyPrefab()
    {
        GameObject slotObject = GameObject.Instantiate(slotPrefab, slotPrefab.transform.parent);
        slotObject.transform.SetAsFirstSibling();
        // The blank slot shows no image, zone, date, time or name text, only its input field.
        slotObject.transform.Find("save_image").gameObject.SetActive(false);
        slotObject.transform.Find("save_slot_click_collider").GetComponent<ButtonEventProxy>().PointerClick += () =>
        {
            prefabClicked(-1);
        }; ;
        slotObject.transform.Find("name_input").GetComponent<ButtonEventProxy>().PointerClick += () =>
        {
            prefabClicked(-1);
        };

        // Kept so ActionButton can read the name typed for a new save.
        saveTypeInput = slotObject.transform.Find("name_input").GetComponent<TMP_InputField>();
        // A synthetic pointer click activates the input field as if the user had clicked it.
        saveTypeInput.OnPointerClick(new PointerEventData(EventSystem.current));
        slotObject.transform.Find("name_text").gameObject.SetActive(false);
        slotObject.transform.Find("zone_text").gameObject.SetActive(false);
        slotObject.transform.Find("date_text").gameObject.SetActive(false);
        slotObject.transform.Find("time_text").gameObject.SetActive(false);
        slotObject.SetActive(true);
        return slotObject;
    }

    private void setButtonInteractable()
    {
        // The action button needs any selection (-1 or a key); delete needs a saved slot.
        saveButton.interactable = currentlySelected > -2;
        deleteButton.interactable = currentlySelected > -1;
    }

    private void setupScrolling()
    {
        // The content is sized 822 wide and 160 per slot, with a 590 minimum. For example, 3 slots
        // give 590 and 5 give 800.
        ScrollRect scroller = GoFind("save_load_panel").GetComponent<ScrollRect>();
        ((RectTransform)slotPrefab.transform.parent).sizeDelta = new Vector2(822, Mathf.Max(590, 160 * slotPrefabs.Count));
        scroller.content = ((RectTransform)slotPrefab.transform.parent);

        // Forces layout to pick up the new size before scrolling; a normalized y of 1 puts the
        // view at the top.
        Canvas.ForceUpdateCanvases();
        scroller.normalizedPosition = new Vector2(0.0f, 1.0f);
    }

    private void reInit()
    {
        foreach (var slot in slotPrefabs.Values)
        {
            GameObject.Destroy(slot);
        }
        // Reopening in the same mode reloads the slots from the cached saves. The open animation
        // is skipped because the panel is already active.
        Init(currentType);
    }

    private void prefabClicked(int slot)
    {
        // A repeat click on the already-selected blank slot clears its placeholder and refocuses
        // the input.
        if (currentType == SaveLoad.Save && slot == -1 && currentlySelected == -1)
        {
            slotPrefabs[slot].transform.Find("name_input/Text Area/Placeholder").GetComponent<TMP_Text>().text = "";
            EventSystem.current.SetSelectedGameObject(slotPrefabs[slot].transform.Find("name_input").gameObject);
        }
        // Clicking the selected slot again within the threshold counts as a double-click and runs
        // the action. Either way the click time is recorded.
        if (slot == currentlySelected)
        {
            if (Time.time - lastClick < Config.Constants.DoubleClickThreshold)
            {
                ActionButton();
            }
            lastClick = Time.time;
            return;
        }
        // -2 has no slot object, so only a real previous selection has its frame animation
        // reversed.
        if (currentlySelected >= -1)
        {
            slotPrefabs[currentlySelected].transform.Find("selected_frame").GetComponent<Animation>().PlayReverse();
        }
        // In save mode, the previously selected saved slot goes back to showing its plain name.
        if (currentlySelected >= 0 && currentType == SaveLoad.Save)
        {
            slotPrefabs[currentlySelected].transform.Find("name_text").gameObject.SetActive(true);
            slotPrefabs[currentlySelected].transform.Find("name_input").gameObject.SetActive(false);
        }

        currentlySelected = slot;
        slotPrefabs[slot].transform.Find("selected_frame").GetComponent<Animation>().PlayForward();
        // Selecting a saved slot in save mode shows its name field so the name can be edited
        // before overwriting.
        if (slot != -1 && currentType == SaveLoad.Save)
        {
            slotPrefabs[slot].transform.Find("name_text").gameObject.SetActive(false);
            slotPrefabs[slot].transform.Find("name_input").gameObject.SetActive(true);
        }
        if (currentType == SaveLoad.Save)
        {
            // Focuses the selected slot's name field through a synthetic pointer click.
            slotPrefabs[slot].transform.Find("name_input").GetComponent<TMP_InputField>().OnPointerClick(new PointerEventData(EventSystem.current));
        }
        lastClick = Time.time;
        setButtonInteractable();
    }

    private GameObject GoFind(string path)
    {
        // All lookups are relative to the save_load panel under the escape menu.
        return GOCache.Find($"/CANVAS/esc_menu_container/esc_menu/save_load/{path}");
    }
}
