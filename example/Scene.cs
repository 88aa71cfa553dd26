/*
 * Builds every object of the example in code and wires the references between their components.
 * This covers the NPC and quest panels, the player with experience and movement, and the inventory
 * with its item database. It also covers the terrain block types, three quests that point at one
 * another, the recipe book, the gun, the camera and the weather. Build hands Create to Engine.Load
 * and then runs three frames, and the public fields keep the components that Command drives.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Blocksters.Terrain.chunk;

/// <summary>
/// What the game's scene file would hold, built in code. Components are added in the order the
/// start-up needs, since Start runs in that order.
/// </summary>
public partial class Scene
{
	/// <summary>
	/// Create fills each of these fields; Command and Craft use some of them.
	/// </summary>
	public GameObject npcPanel, questPanel, gunObject, projectile, reloading;
	public UILabel hints, notify, cooldown;
	public Experience experience;
	public AABBCharacterController controller;
	public CharacterMotor motor;
	public GameSettings settings;
	public InventoryCollector inventory;
	public TerrainLoader terrain;
	public Dictionary<string, BlockType> blocks;
	public Quest hunter, gatherer, builder;
	public QuestManager questManager;
	public QuestMenu questMenu;
	public UIDraggablePanel scrollPanel;
	public QuestResetScroll resetScroll;
	public UIQuestsStorage questList;
	public Attention attention;
	public RecipeManager recipeManager;
	public RecipeBookList bookList;
	public RecipeBook book;
	public GunInput gun;
	public HiResScreenShots screenshots;
	public WeatherController weather;
	public Thunder thunder;

	/// <summary>
	/// Ids are the index plus one, so Wood is 1 and Blue Dye is 17, and id 0 matches no item. Names
	/// with a space, such as Red Dye, are why give joins words.
	/// </summary>
	public static readonly string[] Items = {
		"Wood", "Plank", "Stick", "Coal", "Torch", "Clay", "Bricks", "Slab", "Sand", "Snow", "Stone",
		"Iron", "GunPowder", "Bullet", "Red Dye", "Yellow Dye", "Blue Dye"
	};

	/// <summary>
	/// Loads the scene and runs its first frames, so every Start has run.
	/// </summary>
	public static Scene Build()
	{
		Scene scene = new Scene();
		Engine.Load(scene.Create);
		scene.Frames(3);
		return scene;
	}

	static GameObject Child(string name, GameObject parent, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		// Objects created with active false start hidden until something activates them. These
		// include the two panels, the gun's buttons and the rain and snow effects.
		go.SetActive(active);
		return go;
	}

	static UILabel Label(string name, GameObject parent)
	{
		return Child(name, parent).AddComponent<UILabel>();
	}

	static Step.Action[] IntroButtons(Step intro, Step task)
	{
		// Accept moves to the task step. Later closes the panel and points back at the intro, so
		// the quest opens on its intro again.
		return new[] {
			new Step.Action { text = "Accept", accept = true, next = task },
			new Step.Action { text = "Later", close = true, next = intro }
		};
	}

	/// <summary>
	/// A quest below the quest manager: a story step that accepts, the task step, and a reward
	/// step whose button finishes the quest.
	/// </summary>
	static T AddQuest<T>(GameObject quests, string name, int order, out Quest quest) where T : Step
	{
		// Localisation keys are built from the name: Hunter gives Hunter_Title, Hunter_Story,
		// Hunter_Task and Hunter_Reward. Each quest object is also tagged quest.
		GameObject go = Child(name, quests);
		go.tag = "quest";
		quest = go.AddComponent<Quest>();
		quest.title = name + "_Title";
		quest.order = order;
		Step intro = Child("Intro", go).AddComponent<Step>();
		T task = Child("Task", go).AddComponent<T>();
		Step reward = Child("Reward", go).AddComponent<Step>();
		intro.story = name + "_Story";
		task.story = name + "_Task";
		reward.story = name + "_Reward";
		intro.buttons = IntroButtons(intro, task);
		task.buttons = new[] { new Step.Action { text = "Done", verify = true, execute = true, next = reward } };
		reward.buttons = new[] { new Step.Action { text = "Finish", execute = true } };
		quest.step = intro;
		return task;
	}

	static GameObject Sound(string name, GameObject parent, string clip)
	{
		GameObject go = Child(name, parent);
		go.AddComponent<AudioSource>().clip = new AudioClip(clip);
		return go;
	}

	void Create()
	{
		GameObject ui = new GameObject("UI");
		// Title, Content and the two buttons are handed to questManager further down. Each button
		// holds a child Label.
		npcPanel = Child("NPCPanel", ui, false);
		UILabel title = Label("Title", npcPanel);
		UILabel content = Label("Content", npcPanel);
		GameObject button1 = Child("Button1", npcPanel);
		Label("Label", button1);
		GameObject button2 = Child("Button2", npcPanel);
		Label("Label", button2);
		GameObject scroll = Child("Scroll", npcPanel);
		scroll.tag = "NPCScrollPanel";
		scrollPanel = scroll.AddComponent<UIDraggablePanel>();
		questMenu = Child("Menu", scroll).AddComponent<QuestMenu>();
		// The menu template gets a QuestMenuItem and a child Label. The menu command clicks the
		// menu's children by position.
		questMenu.template = Engine.Template("MenuItem");
		questMenu.template.AddComponent<QuestMenuItem>();
		Label("Label", questMenu.template);
		resetScroll = Child("ResetScroll", npcPanel).AddComponent<QuestResetScroll>();
		resetScroll.dragPanel = scrollPanel;

		questPanel = Child("QuestPanel", ui, false);
		questList = Child("List", questPanel).AddComponent<UIQuestsStorage>();
		questList.template = Engine.Template("QuestEntry");
		QuestEntry entry = questList.template.AddComponent<QuestEntry>();
		entry.title = Label("Title", questList.template);
		entry.description = Label("Description", questList.template);

		hints = Label("Hints", ui);
		notify = Label("Notify", ui);
		notify.gameObject.AddComponent<Notify>();
		GameObject questButton = Child("QuestButton", ui);
		attention = questButton.AddComponent<Attention>();
		// The marker starts hidden and Attention starts disabled, so the quest button shows no
		// marker until Attention is enabled, whose OnEnable activates it.
		attention.marker = Child("Attention", questButton, false);
		attention.enabled = false;

		GameObject player = new GameObject("Player");
		player.tag = "Player";
		// Starts in the middle of the cell column at (0, 0), three units up.
		player.transform.position = new Vector3(0.5f, 3f, 0.5f);
		experience = player.AddComponent<Experience>();
		experience.label = Label("Level", ui);
		experience.expBar = Child("ExpBar", ui);
		experience.levelUpEffect = Engine.Template("LevelUpEffect");
		experience.effectOffset = 1f;
		experience.levelUpSoundSource = Sound("LevelUpSound", player, "LevelUp");
		// Taken from the source just built, so both fields point at the same clip.
		experience.levelUpSound = experience.levelUpSoundSource.audio.clip;
		player.AddComponent<CharacterController>();
		controller = player.AddComponent<AABBCharacterController>();
		motor = player.AddComponent<CharacterMotor>();

		GameObject inventoryScript = new GameObject("InventoryScript");
		inventoryScript.tag = "Inventory";
		settings = inventoryScript.AddComponent<GameSettings>();
		inventory = inventoryScript.AddComponent<InventoryCollector>();
		InvDatabase database = inventoryScript.AddComponent<InvDatabase>();
		// The static lookups answer from this database only after its Awake has set it as current.
		for (int i = 0; i < Items.Length; i++)
		{
			database.items.Add(new InvBaseItem { id = i + 1, name = Items[i] });
		}
		Inventory panels = inventoryScript.AddComponent<Inventory>();
		panels.questPanelNPC = npcPanel;
		panels.questPanel = questPanel;

		GameObject terrainObject = new GameObject("Terrain");
		terrainObject.tag = "Terrain";
		terrain = terrainObject.AddComponent<TerrainLoader>();
		// Keyed by name for the place command. Stone, Snow, Sand, Plank, Bricks and Slab are
		// solid, Water is liquid, and Chest is solid and interactive. A repeated name would make
		// ToDictionary throw.
		blocks = new[] {
			new BlockType { name = "Stone", solid = true },
			new BlockType { name = "Water", liquid = true },
			new BlockType { name = "Chest", solid = true, interactive = true },
			new BlockType { name = "Snow", solid = true },
			new BlockType { name = "Sand", solid = true },
			new BlockType { name = "Plank", solid = true },
			new BlockType { name = "Bricks", solid = true },
			new BlockType { name = "Slab", solid = true }
		}.ToDictionary(type => type.name);

		GameObject quests = new GameObject("Quests");
		quests.tag = "Quests";
		// Hunter's task needs two Zombie kills. Gatherer's needs three Wood of any data (-1) and
		// lists Hunter in requiredQuests. Builder's needs two Stone placed and carries NPC false
		// and requiredLevel 2.
		KillStep hunt = AddQuest<KillStep>(quests, "Hunter", 1, out hunter);
		hunt.kills = new[] { new KillStep.RequiredKill { name = "Zombie", total = 2 } };
		LootStep gather = AddQuest<LootStep>(quests, "Gatherer", 2, out gatherer);
		gather.requiredLoot = new[] { new LootStep.RequiredLoot { loot = "Wood", data = -1, total = 3 } };
		gatherer.requiredQuests = new[] { hunter };
		PlaceStep build = AddQuest<PlaceStep>(quests, "Builder", 3, out builder);
		build.terrain = terrain;
		build.requiredBlock = new[] { new PlaceStep.RequiredBlock { name = "Stone", total = 2 } };
		builder.NPC = false;
		builder.requiredLevel = 2;
		// Builder gets a fourth step, Desktop, whose Accept also leads to the build task. The
		// PlatformQuestStep holds this step together with LinuxPlayer.
		Step desktop = Child("Desktop", builder.gameObject).AddComponent<Step>();
		desktop.story = "Builder_Desktop";
		desktop.buttons = IntroButtons(desktop, build);
		PlatformQuestStep platform = builder.gameObject.AddComponent<PlatformQuestStep>();
		platform.platform = new[] { RuntimePlatform.LinuxPlayer };
		platform.step = desktop;
		// Rebuilds Hunter's intro buttons as Accept, Rumours, Later, where Rumours stays on the
		// intro. This must run after AddQuest, since it reads the two buttons IntroButtons made.
		Step hunterIntro = hunter.step;
		hunterIntro.buttons = new[] {
			hunterIntro.buttons[0],
			new Step.Action { text = "Rumours", next = hunterIntro },
			hunterIntro.buttons[1]
		};
		// The intro's menu holds one entry that names the Builder quest and closes the panel.
		hunterIntro.menu = new[] { new Step.Action { text = "Menu_Builder", close = true, next = hunterIntro, quest = builder } };

		// The manager is added only after all quests and their steps exist, and Hunter is its only
		// active quest at start.
		questManager = quests.AddComponent<QuestManager>();
		questManager.hints = hints;
		questManager.player = player.transform;
		questManager.attention = attention;
		questManager.inventory = inventoryScript;
		questManager.QuestTitle = title;
		questManager.QuestContent = content;
		questManager.questList = questList;
		questManager.questMenu = questMenu;
		questManager.ActionButton1 = button1;
		questManager.ActionButton2 = button2;
		questManager.activeQuests.Add(hunter);
		questList.questManager = questManager;

		recipeManager = new GameObject("Recipes").AddComponent<RecipeManager>();
		recipeManager.questManager = questManager;
		// Every TextAsset loaded from the Recipes resources path is handed to the manager.
		recipeManager.recipes = Resources.LoadAll("Recipes", typeof(TextAsset)).Cast<TextAsset>().ToArray();
		book = Child("RecipeBook", ui).AddComponent<RecipeBook>();
		UIGrid grid = book.gameObject.AddComponent<UIGrid>();
		// Recipes are laid out sorted, three per line, in cells of 100 by 100.
		grid.sorted = true;
		grid.maxPerLine = 3;
		grid.cellWidth = grid.cellHeight = 100f;
		book.manager = recipeManager;
		book.template = RecipeTemplate("Recipe");
		book.lockedTemplate = RecipeTemplate("LockedRecipe");
		bookList = Child("Categories", ui).AddComponent<RecipeBookList>();
		bookList.recipeManager = recipeManager;
		bookList.recipeBook = book;
		// Each category prefab carries a UILabel. The book command finds the category whose label
		// text matches and sends it OnClick.
		bookList.prefab = Engine.Template("Category");
		bookList.prefab.AddComponent<UILabel>();
		bookList.prefab.AddComponent<UICheckbox>();
		bookList.prefab.AddComponent<UIRadioEvent>();
		bookList.prefab.AddComponent<UIAutoButtonKey>();

		gunObject = new GameObject("Gun");
		// Inactive before GunInput is added, and it stays so until gun on.
		gunObject.SetActive(false);
		gun = gunObject.AddComponent<GunInput>();
		gun.coolDown = 0.5f;
		gun.iconName = "Reload";
		gun.shootButton = Child("ShootButton", ui, false);
		gun.bulletsCountObj = Child("BulletsCount", ui, false);
		gun.label = Label("Label", gun.bulletsCountObj);
		GameObject barrel = Child("Barrel", gunObject);
		reloading = Child("Reloading", ui, false);
		// The barrel's Gun shows the Reloading object while the coroutine started by ReloadGun
		// waits.
		barrel.AddComponent<Gun>().reload = reloading;
		projectile = Engine.Template("Projectile");
		barrel.AddComponent<GunShoot>().projectile = projectile;
		cooldown = Label("Cooldown", ui);
		// Hidden until Cooldown.AutoIndicator shows it for the given seconds with the icon name as
		// its text.
		cooldown.gameObject.SetActive(false);
		gun.indicator = barrel.AddComponent<Cooldown>();
		gun.indicator.indicator = cooldown;

		GameObject cameraObject = new GameObject("Main Camera");
		cameraObject.AddComponent<Camera>().backgroundColor = new Color(0.4f, 0.6f, 0.9f, 1f);
		screenshots = cameraObject.AddComponent<HiResScreenShots>();
		screenshots.mainCamera = cameraObject;
		screenshots.settings = settings;
		screenshots.takePictureSoundSourse = Sound("Shutter", cameraObject, "Shutter");

		GameObject weatherObject = new GameObject("Weather");
		weatherObject.AddComponent<DayTimeManager>();
		// The Weather object's own AudioSource holds the thunder clip, and Thunder starts
		// disabled.
		weatherObject.AddComponent<AudioSource>().clip = new AudioClip("Thunder");
		thunder = weatherObject.AddComponent<Thunder>();
		thunder.enabled = false;
		weather = weatherObject.AddComponent<WeatherController>();
		weather.skyMaterial = new Material();
		// Effects and sounds line up by index, rain first and snow second. weatherSounds[0] is the
		// clip of the WeatherSound source.
		weather.weatherEffects = new[] { Child("Rain", weatherObject, false), Child("Snow", weatherObject, false) };
		weather.weatherSoundSource = Sound("WeatherSound", weatherObject, "Rain");
		weather.weatherSounds = new[] { weather.weatherSoundSource.audio.clip, new AudioClip("Snow") };
		weather.snowHeight = 10;
		weather.motor = motor;
		weather.terrainLoader = terrain;
	}

	static GameObject RecipeTemplate(string name)
	{
		// The RecipeEntry label is a UILabel on the template itself.
		GameObject template = Engine.Template(name);
		template.AddComponent<RecipeEntry>().label = template.AddComponent<UILabel>();
		return template;
	}
}
