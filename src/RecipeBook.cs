/*
 * Fills a UI list with one entry per recipe, a frame after clearing the old entries. Recipes whose
 * requirements are met are built from template and named a_recipe, the rest from lockedTemplate
 * and named z_recipe, and each entry gets its recipe through a ShowRecipe message. After the
 * following end of frame the object sends itself a Reposition message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class RecipeBook : MonoBehaviour {

    public RecipeManager manager;
    public GameObject template;
    public GameObject lockedTemplate;

    public void ClearList()
    {
        Transform tr = transform;
        for (int i = 0; i < tr.childCount; i++) {
            // Destroy is deferred, so the old children still exist until the frame ends.
            Object.Destroy(tr.GetChild(i).gameObject);
        }
    }

    public void LoadRecipes (List<Recipe> recipes)
    {
        ClearList();
        // Load waits for the end of the frame, by which point the deferred Destroy calls above
        // have completed.
        StartCoroutine(Load(recipes));
    }

    IEnumerator Load (List<Recipe> recipes)
    {
        yield return new WaitForEndOfFrame();
        Debug.Log("Loading recipes");

        IEnumerable<Recipe> availableRecipes = recipes.Where<Recipe>(
            delegate(Recipe r)
            {
                return r.RequirementMet();
            }
        );

        foreach (Recipe recipe in availableRecipes)
        {
            Debug.Log("Displaying recipe " + recipe.name);
            GameObject entryObject = GameObject.Instantiate(template) as GameObject;
            entryObject.name = "a_recipe";
            entryObject.transform.parent = transform;
            entryObject.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            entryObject.SendMessage("ShowRecipe", recipe);
        }

        // This query runs RequirementMet again for every recipe, picking the complement of the
        // first list.
        availableRecipes = recipes.Where<Recipe>(delegate(Recipe r)
                {
                    return !r.RequirementMet();
                }
        );
        foreach (Recipe recipe in availableRecipes)
        {
            GameObject entryObject = GameObject.Instantiate(lockedTemplate) as GameObject;
            entryObject.name = "z_recipe";
            entryObject.transform.parent = transform;
            entryObject.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            entryObject.SendMessage("ShowRecipe", recipe);
        }
        // Started by name on this component, so it runs one frame after all entries exist.
        StartCoroutine("Reposition");
    }

    IEnumerator Reposition ()
    {
        yield return new WaitForEndOfFrame();
        this.SendMessage("Reposition");
        // Ends this coroutine and any others still running on this component.
        StopAllCoroutines();
    }
}
