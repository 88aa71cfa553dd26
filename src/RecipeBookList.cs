/*
 * Builds one radio-button entry per recipe category under this object and loads the chosen
 * category into the recipe book. Init lays entries out on a grid, wires each entry's radio event
 * back to OnRadio with its category as the value, and marks the first entry as checked and
 * selected. OnRadio passes that category's list from the recipe manager to RecipeBook.LoadRecipes.
 * OnEnable restores the UI selection to the first entry.
 */
using UnityEngine;

public class RecipeBookList : MonoBehaviour {

    public RecipeManager recipeManager;
    public GameObject prefab;
    public int padding = 30;
    public int cpacing = 30;
    public int colums = 1;
    public string value;
    public GameObject eventReceiver;
    public string functionName;
    int checkedItem;
    GameObject first;
    public RecipeBook recipeBook;

    public void ClearChildren()
    {
        Transform tr = this.transform;
        for (int i = 0; i < tr.childCount; i++) {
            GameObject.Destroy(tr.GetChild(i).gameObject);
        }
    }

    void Start()
    {
        // Init reads the recipe manager's categories, so recipes must already be loaded when this
        // runs.
        Init();
    }

	public void Init ()
	{
        Debug.Log("Initializing book");

        ClearChildren();
        // checkedItem counts the entries made so far, so only the entry made at count 0 gets the
        // default selection.
        this.checkedItem = 0;

        int y = 0;
        int x = 0;
        int col = 1;

        foreach (string category in recipeManager.Categories())
        {
            GameObject entry = GameObject.Instantiate(prefab) as GameObject;
            entry.transform.parent = this.transform;
            entry.transform.localPosition = new Vector3(x, -y, 0);
            entry.transform.localScale = new Vector3(1, 1, 1);
            entry.transform.localRotation = Quaternion.identity;
            // col counts entries in the current row from 1; when it equals colums the next entry
            // starts a new row, because col is set to 0 and then incremented. With colums 2 and
            // both spacings 30, entries land at (0,0), (30,0), (0,-30), (30,-30).
            if (colums > col) {
                x += cpacing;
            } else if (colums == col) {
                x = 0;
                y += padding;
                col = 0;
            }


            UILabel label = entry.GetComponentInChildren<UILabel>();
            label.text = category;

            UIRadioEvent evnt = entry.GetComponentInChildren<UIRadioEvent>();
            evnt.eventReceiver = this.gameObject;
            evnt.functionName = "OnRadio";
            evnt.value = category;

            UICheckbox check = entry.GetComponentInChildren<UICheckbox>();
            // Sharing this transform as the radio root makes all category checkboxes one group.
            check.radioButtonRoot = this.transform;

            // Some qualities to this one as the default selected
            if (this.checkedItem == 0)
            {
                check.startsChecked = true;
                UIAutoButtonKey keybutton = entry.GetComponent<UIAutoButtonKey>();
                keybutton.defaultSelected = true;
                this.first = entry;
            }

            col++;
            this.checkedItem++;
        }   
        UICamera.selectedObject = this.first;
    }

    void OnEnable()
    {
        if (this.first != null) {
            UICamera.selectedObject = this.first;
        }
        Debug.Log("Enabled and selected " + this.first);
    }


    void OnRadio(string value)
    {
        // value is a category key taken from Categories(); a key not in the dictionary would throw
        // KeyNotFoundException.
        this.recipeBook.LoadRecipes(recipeManager.categorized[value]);
    }
}
