using UnityEngine;

/// <summary>
/// An entry of the recipe book, locked or not.
/// </summary>
public class RecipeEntry : MonoBehaviour
{
	public UILabel label;

	void ShowRecipe(Recipe recipe)
	{
		label.text = recipe.name;
	}
}
