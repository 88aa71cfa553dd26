/// <summary>
/// What RecipeManager.search returns: a recipe that can be crafted from the grid it was given.
/// </summary>
public interface IRecipe
{
	string name { get; set; }
	InvGameItem result { get; set; }
	Quest[] requiredQuests { get; set; }
	bool RequirementMet();
	int Consume(Recipe source, int count);
}
