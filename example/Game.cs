// The engine's part of the card battle: the game's data as assets, the scenes of the build settings,
// and typed commands in place of the scene's clicks and buttons.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Game
{
    /// <summary>
    /// Length in seconds of every frame Game runs; "wait S" turns seconds into frames with it, so
    /// "wait 0.5" gives Round(0.5 / 0.02) = 25 frames.
    /// </summary>
    public const float Step = 0.02f;
    /// <summary>
    /// Assets that CreateAssets builds once and BattleScene hands to every new battle scene, so the
    /// same instances outlive scene loads while the GameObjects are rebuilt.
    /// </summary>
    static CardList cardList, enemyCardList, ecList, ecList1, ecList2, ecList3;
    static Card interruptCard;
    static PlayerData playerData, enemyData;

    /// <summary>
    /// Command words that call a Manager method; Press looks the holder up by the type's name, so
    /// these work only in a scene with an active GameObject named "Manager".
    /// </summary>
    static Dictionary<string, System.Action<Manager>> managerButtons = new Dictionary<string, System.Action<Manager>>
    {
        { "fight", m => m.Fighting() }, { "clear", m => m.ClearCard() }, { "jeer", m => m.Jeer() },
        { "attack", m => m.AttackAnim() }, { "random", m => m.EnemyCreateList() },
    };
    /// <summary>
    /// Command words for ScenesManager, which both scene builders create, so these work in either
    /// scene.
    /// </summary>
    static Dictionary<string, System.Action<ScenesManager>> sceneButtons = new Dictionary<string, System.Action<ScenesManager>>
    {
        { "next", s => s.NextScene() }, { "last", s => s.LastScene() }, { "restart", s => s.ReScene() }, { "quit", s => s.QuitGame() },
    };

    /// <summary>
    /// Creates the assets, fills the build settings and loads scene 0.
    /// </summary>
    public static void Start()
    {
        // The assets are made before any scene is built, so a later load of the battle scene finds
        // them filled.
        CreateAssets();
        // The list position is the build index: 0 builds the start scene, 1 the battle scene.
        SceneManager.buildSettings = new List<System.Action> { StartScene, BattleScene };
        SceneManager.LoadScene(0);
        // One frame straight after the load runs the new scene's Start methods before the first
        // command is read.
        PlayerLoop.Frame(Step);
    }

    /// <summary>
    /// Runs one command, then one frame.
    /// </summary>
    public static void Run(string line)
    {
        // Runs of spaces are dropped, so "  click   2 " gives ["click", "2"]; a blank line gives
        // no words, and the empty command matches nothing and is reported as unknown.
        string[] words = line.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
        string command = words.Length > 0 ? words[0] : "";
        int number;
        float seconds;
        // Button words are tried first; "click" and "wait" need exactly one parsable argument,
        // otherwise the line falls through to the unknown-command message.
        if (managerButtons.ContainsKey(command))
            Press(managerButtons[command]);
        else if (sceneButtons.ContainsKey(command))
            Press(sceneButtons[command]);
        else if (command == "click" && words.Length == 2 && int.TryParse(words[1], out number))
            Click(number);
        else if (command == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
        {
            // Round(seconds / Step) frames; a negative or very small value runs none. The frame at
            // the end of Run adds one more in every case.
            for (int i = 0; i < System.Math.Round(seconds / Step); i++)
                PlayerLoop.Frame(Step);
        }
        else if (command == "show")
        {
            // Every active object tree of the current scene, printed by Show.
            foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
                Show(root, "");
        }
        else
            System.Console.WriteLine("unknown command: " + line);
        // Each command, unknown ones too, ends with one frame, so Start and Update of whatever it
        // created run before the next command.
        PlayerLoop.Frame(Step);
    }

    static void Press<T>(System.Action<T> press) where T : Component
    {
        // Holders are found by the component type's name, which holds because the builders name
        // the Manager and ScenesManager objects after their types; inactive objects are not found.
        GameObject holder = GameObject.Find(typeof(T).Name);
        if (holder == null)
            System.Console.WriteLine("this scene has no such button");
        else
            press(holder.GetComponent<T>());
    }

    static void Click(int index)
    {
        // Index N is the N-th child of CardPool in order; the click reaches the first component on
        // that card that handles pointer-down, with an empty event.
        GameObject pool = GameObject.Find("CardPool");
        if (pool == null || index < 0 || index >= pool.transform.childCount)
            System.Console.WriteLine("no card " + index + " in the pool");
        else
            pool.transform.GetChild(index).GetComponent<IPointerDownHandler>().OnPointerDown(new PointerEventData());
    }

    /// <summary>
    /// An inactive object hides its whole subtree; objects with a Text print their text, others
    /// their world position, and each level is indented two more spaces.
    /// </summary>
    static void Show(GameObject target, string indent)
    {
        if (!target.activeSelf)
            return;
        Text text = target.GetComponent<Text>();
        System.Console.WriteLine(indent + target.name + (text != null ? ": " + text.text : " " + target.transform.position));
        for (int i = 0; i < target.transform.childCount; i++)
            Show(target.transform.GetChild(i).gameObject, indent + "  ");
    }

    static void CreateAssets()
    {
        // Each card's id is set to its index in the list, so EnemySet can take list indices as
        // ids.
        cardList = ScriptableObject.CreateInstance<CardList>();
        cardList.cards.AddRange(new[]
        {
            NewCard("攻击", 1, 1, "造成3点伤害", damage: 3),
            NewCard("毒刃", 1, 2, "造成1点伤害，施加3层毒", damage: 1, posion: 3),
            NewCard("护盾", 1, 1, "获得5点护甲", defense: 5),
            NewCard("治疗", 2, 1, "准备1轮，回复6点生命", treat: 6),
            NewCard("打断", 1, 4, "造成1点伤害，打断对方准备中的牌", damage: 1, interrupt: true),
            NewCard("引爆", 2, 2, "准备1轮，造成对方毒层数三倍的伤害并清除毒", superEffect: "aa"),
            NewCard("重击", 3, 0, "准备2轮，造成12点伤害", damage: 12),
        });
        for (int i = 0; i < cardList.cards.Count; i++)
            cardList.cards[i].id = i;
        // The enemy list holds the same Card instances as the player's list, not copies.
        enemyCardList = ScriptableObject.CreateInstance<CardList>();
        enemyCardList.cards.AddRange(cardList.cards);
        interruptCard = NewCard("被打断", 1, 0, "无效果");
        ecList = ScriptableObject.CreateInstance<CardList>();
        // Each set fills eight slots; ids 0, 6, 1, 0, 2, 0 have 1, 3, 1, 1, 1 and 1 rounds, and 1
        // + 3 + 1 + 1 + 1 + 1 = 8. The other two sets also sum to 8.
        ecList1 = EnemySet(0, 6, 1, 0, 2, 0);
        ecList2 = EnemySet(1, 1, 5, 2, 0, 3);
        ecList3 = EnemySet(2, 3, 1, 0, 2, 3);
        // Health starts full at 30 for both sides; only the speed differs, 5 against 4.
        playerData = NewData(30, 5);
        enemyData = NewData(30, 4);
    }

    /// <summary>
    /// Every effect argument defaults to zero, false or empty, so each card names only the effects
    /// it has.
    /// </summary>
    static Card NewCard(string cardName, int round, int priority, string effect, int damage = 0, int posion = 0, int defense = 0, int treat = 0, bool interrupt = false, string superEffect = "")
    {
        Card card = ScriptableObject.CreateInstance<Card>();
        card.cardName = cardName;
        card.round = round;
        card.priority = priority;
        card.effect = effect;
        card.damage = damage;
        card.posion = posion;
        card.defense = defense;
        card.treat = treat;
        card.interrupt = interrupt;
        card.superEffect = superEffect;
        return card;
    }

    static PlayerData NewData(int maxHealth, int speed)
    {
        PlayerData data = ScriptableObject.CreateInstance<PlayerData>();
        data.maxHealth = maxHealth;
        data.currentHealth = maxHealth;
        data.speed = speed;
        return data;
    }

    /// <summary>
    /// An enemy set fills one slot a round of each card, as CreatEnemyList reads it.
    /// </summary>
    static CardList EnemySet(params int[] ids)
    {
        CardList set = ScriptableObject.CreateInstance<CardList>();
        foreach (int id in ids)
        {
            // A card of r rounds is added r times in a row, so id 6, with 3 rounds, takes three
            // consecutive entries. cardList must already be filled.
            for (int i = 0; i < cardList.cards[id].round; i++)
                set.cards.Add(cardList.cards[id]);
        }
        return set;
    }

    /// <summary>
    /// Each slot's prefab: the prepare card for a card's rounds but the last, then the fight card.
    /// </summary>
    static List<GameObject> Slots(CardList set, GameObject prepareCard, GameObject fightCard)
    {
        List<GameObject> slots = new List<GameObject>();
        // i steps past a card's repeated entries by its round count; for ecList1 it visits indices
        // 0, 1, 4, 5, 6 and 7, and card 6 at index 1 gives prepare, prepare, fight, for eight
        // prefabs in all.
        for (int i = 0; i < set.cards.Count; i += set.cards[i].round)
        {
            for (int j = 1; j < set.cards[i].round; j++)
                slots.Add(prepareCard);
            slots.Add(fightCard);
        }
        return slots;
    }

    static void StartScene()
    {
        // The start scene holds only the scene buttons.
        new GameObject("ScenesManager").AddComponent<ScenesManager>();
    }

    static void BattleScene()
    {
        // The whole battle scene is rebuilt on every load from the same static assets.
        new GameObject("ScenesManager").AddComponent<ScenesManager>();
        GameObject canvas = new GameObject("Canvas");
        GameObject prefabs = new GameObject("Prefabs");
        // The templates live under an inactive parent, so their behaviours never start or update
        // and Find cannot see them. Their clones copy each template's own active flag, which is
        // true, so they come out active.
        prefabs.SetActive(false);
        GameObject poolCard = CardPrefab("Card", prefabs);
        poolCard.AddComponent<ClickCard>();

        Manager manager = new GameObject("Manager").AddComponent<Manager>();
        manager.BGMAudioSource = Place("BGMAudio", manager.gameObject, 0, 0).AddComponent<AudioSource>();
        manager.ClickAudioSource = Place("ClickAudio", manager.gameObject, 0, 0).AddComponent<AudioSource>();
        manager.AttackAudioSource = Place("AttackAudio", manager.gameObject, 0, 0).AddComponent<AudioSource>();
        manager.testObject = Place("testObject", prefabs, 0, 0);
        manager.FightCard = CardPrefab("FightCard", prefabs);
        manager.PrepareCard = CardPrefab("PrepareCard", prefabs);
        // The prepare template differs from the fight template only by this flag.
        manager.PrepareCard.GetComponent<CardDisplay>().isPrepare = true;
        manager.PlayerData = playerData;
        manager.EnemyData = enemyData;
        manager.InterruptCard = interruptCard;
        manager.CardList = cardList;
        manager.EnemyCardList = enemyCardList;
        manager.ECList = ecList;
        manager.ECList1 = ecList1;
        manager.ECList2 = ecList2;
        manager.ECList3 = ecList3;
        // One slot prefab per entry of the matching enemy set, built as Slots traces it.
        manager.EFList1 = Slots(ecList1, manager.PrepareCard, manager.FightCard);
        manager.EFList2 = Slots(ecList2, manager.PrepareCard, manager.FightCard);
        manager.EFList3 = Slots(ecList3, manager.PrepareCard, manager.FightCard);
        manager.intervalTime = 1.0f;

        manager.PlayerHealthText = Label("PlayerHealthText", canvas, -300, -150);
        manager.PlayerPosionText = Label("PlayerPosionText", canvas, -300, -180);
        manager.PlayerDefenseText = Label("PlayerDefenseText", canvas, -300, -210);
        manager.EnemyHealthText = Label("EnemyHealthText", canvas, 300, 150);
        manager.EnemyPosionText = Label("EnemyPosionText", canvas, 300, 120);
        manager.EnemyDefenseText = Label("EnemyDefenseText", canvas, 300, 90);
        manager.RoundMessage = Label("RoundMessage", canvas, 0, 200);
        manager.PlayerMessage = Label("PlayerMessage", canvas, -300, -100);
        manager.EnemyMessage = Label("EnemyMessage", canvas, 300, 200);
        manager.FightPool = Place("FightPool", canvas, 0, 0).transform;
        manager.panl = Place("Panel", canvas, 0, 0);
        manager.OverText = Label("OverText", manager.panl, 0, 0);
        // Hidden only after OverText is placed inside it, so the text is hidden along with the
        // panel.
        manager.panl.SetActive(false);
        manager.jeerPanl = Place("JeerPanel", canvas, 300, 250);
        // Place takes world coordinates, so the text set to (300, 250) sits at its panel's own
        // point, with a local offset of zero.
        manager.JeerText = Label("JeerText", manager.jeerPanl, 300, 250);
        manager.jeerPanl.SetActive(false);

        CreateCard create = manager.gameObject.AddComponent<CreateCard>();
        create.cardList = cardList;
        create.NewCard = poolCard;
        create.CardPool = Place("CardPool", canvas, 0, -300).transform;
    }

    /// <summary>
    /// The four labels become children 0 to 3 in this order: name, round, priority, effect.
    /// </summary>
    static GameObject CardPrefab(string name, GameObject parent)
    {
        GameObject card = Place(name, parent, 0, 0);
        CardDisplay display = card.AddComponent<CardDisplay>();
        display.nameText = Label("Name", card, 0, 40);
        display.roundText = Label("Round", card, 0, 20);
        display.priorityText = Label("Priority", card, 0, 0);
        display.effectText = Label("Effect", card, 0, -20);
        return card;
    }

    static GameObject Place(string name, GameObject parent, float x, float y)
    {
        GameObject placed = new GameObject(name);
        // The parent is set before the position, so x and y are world coordinates and the stored
        // offset is taken relative to the parent.
        placed.transform.parent = parent.transform;
        placed.transform.position = new Vector3(x, y, 0);
        return placed;
    }

    static Text Label(string name, GameObject parent, float x, float y)
    {
        return Place(name, parent, x, y).AddComponent<Text>();
    }
}
