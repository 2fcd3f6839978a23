/*
 * Runs the shop for playable items, each a prefab that carries PlayerInfo and is flagged as either
 * a ball or a character. It persists across scenes as a singleton. On entering the gameplay scene
 * it respawns the saved item on Ball.Instance, and on entering the purchase scene it refreshes the
 * balance and builds one snapping carousel per kind. Centering an item enables its button and
 * selects it if it is owned; tapping a locked item calls Select, which buys it through IStore when
 * the "vc" balance is enough. The chosen item's name is stored in PlayerPrefs, GetItem reads it
 * back to decide what to spawn, and UnlockRandomCharacter grants a random unowned item in the same
 * way.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PurchaseManager : MonoBehaviour {

    /// <summary>
    /// Used as a tag, not a name, to find the canvas in the purchase scene that hosts both
    /// carousels; the other tag constants locate the balance label and the lock banners.
    /// </summary>
    const string ITEM_HOLDER_NAME = "UICharacterCanvas";
    /// <summary>
    /// PlayerPrefs key holding the name of the last chosen item, which GetItem spawns.
    /// </summary>
    const string LAST_PLAYER_TAG = "p_LastPlayer";
    const string BALANCE_TAG = "Balance";
    const string BALL_LOCK_INFO = "BallLockInfo";
    const string CHARACTER_LOCK_INFO = "CharacterLockInfo";
    public static PurchaseManager Instance;
    public Sprite selectedSprite;
    public Sprite deselectedSprite;

    public GameObject[] itemPrefabs;
    public GameObject[] currentItems;
    public GameObject currentActiveItem;
    GameObject balanceInfoParent;

    GameObject itemHolder;
    GameObject balanceInfo;
    GameObject removeAd;
    GameObject ballLockInfo;
    GameObject characterLockInfo;
    ScrollRectSnap scrollRectSnap_Ball;
    ScrollRectSnap scrollRectSnap_Character;
    /// <summary>
    /// Scratch list passed to GameBehaviour.UniqueRandomNumber; it is cleared at the start of every
    /// UnlockRandomCharacter call.
    /// </summary>
    List<int> randomCharacterUniquelist = new List<int>();

    /// <summary>
    /// Filled once by Init from itemPrefabs in prefab order, so index 0 of each list is the first
    /// prefab of that kind.
    /// </summary>
    List<GameObject> ballList = new List<GameObject>();
    List<GameObject> characterList = new List<GameObject>();
    /// <summary>
    /// Granted on first run by GiveFreeCharacter, which also makes it the saved choice.
    /// </summary>
    string FREE_CHARACTER_ID = "char1";

    void Awake()
    {

        // The first instance survives scene loads and any copy in a later scene destroys itself,
        // so the lists built in Init exist only once.
        if (Instance == null)
        {
            DontDestroyOnLoad(gameObject);
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        Init();
    }

    /// <summary>
    /// Unity calls this on every scene load, which this object lives through, and it rebuilds what
    /// each scene needs. GetBalance runs before LoadItems so that balanceInfoParent is ready for
    /// Select's not-enough-balance animation.
    /// </summary>
    void OnLevelWasLoaded()
    {
        if (SceneManager.GetActiveScene().buildIndex == (int)Navigation.LEVEL.GAMEPLAY)
        {
            GetItem();
        }
        if(SceneManager.GetActiveScene().buildIndex == (int)Navigation.LEVEL.PURCHASE)
        {
            GetBalance();
            LoadItems();
        }
    }

    void Init()
    {
        // Spawns the saved item before the lists are built; Spawn only needs itemPrefabs.
        GetItem();

        for (int i = 0; i < itemPrefabs.Length; i++)
        {
            PlayerInfo info = itemPrefabs[i].GetComponent<PlayerInfo>();
            if (info.isBall)
            {
                ballList.Add(itemPrefabs[i]);
            }
            else
            {
                characterList.Add(itemPrefabs[i]);
            }
        }
    }

    public void CheckToHideRemoveAd()
    {
        // Looks up and hides the button only once the ".removead" product is owned and no
        // reference is held yet.
        if (removeAd == null && IStore.IsPurchased(".removead"))
        {
            removeAd = GameObject.Find("RemoveAd");
            if (removeAd != null)
            {
                removeAd.SetActive(false);
            }
        }
    }
    public void CheckItems()
    {
        if (SceneManager.GetActiveScene().buildIndex == (int)Navigation.LEVEL.PURCHASE)
        {
            // Every item is locked first and then unlocked if it is owned, so after this runs the
            // locker state matches IStore.
            for (int i = 0; i < itemPrefabs.Length; i++)
            {
                PlayerInfo info = itemPrefabs[i].GetComponent<PlayerInfo>();
                Lock(info);
                if (IStore.IsPurchased(itemPrefabs[i].name))
                {
                    Unlock(info);
                }


            }
        }
    }



    public void LoadItems()
    {
        CheckToHideRemoveAd();

        // Unity reports destroyed objects as null, so after leaving and re-entering the purchase
        // scene these cached references are looked up again.
        if (itemHolder == null)
        {
            itemHolder = GameObject.FindGameObjectWithTag(ITEM_HOLDER_NAME);
        }

        if (ballLockInfo == null)
        {
            ballLockInfo = GameObject.FindGameObjectWithTag(BALL_LOCK_INFO);
        }

        if (characterLockInfo == null)
        {
            characterLockInfo = GameObject.FindGameObjectWithTag(CHARACTER_LOCK_INFO);
        }
        // Both banners start hidden; OnBallSelect and OnCharacterSelect show one when a locked
        // item is centered.
        ballLockInfo.SetActive(false);
        characterLockInfo.SetActive(false);

        currentItems = new GameObject[itemPrefabs.Length];
        // Both carousels share the canvas and settings and differ only in their list, their
        // vertical position (-250 for balls, 50 for characters) and their handlers.
        ScrollRectSnap ballRectSnap = ScrollRectSnap.Create(ballList, itemHolder.GetComponent<Canvas>(), new Vector3(1f, 0.25f, 1f));
        ballRectSnap.padding.x = 150;
        ballRectSnap.selectedItemZposition = 400;
        ballRectSnap.itemHolderRectTransform.transform.localPosition = new Vector3(0, -250, 0);
        ballRectSnap.OnInitialized += OnInitializedBallTableView;
        ballRectSnap.OnPanelSelect += OnBallPanelSelect;
        ballRectSnap.OnSelect += OnBallSelect;
        ballRectSnap.OnDeselect += OnBallDeselect;
        scrollRectSnap_Ball = ballRectSnap;

        ScrollRectSnap characterRectSnap = ScrollRectSnap.Create(characterList, itemHolder.GetComponent<Canvas>(), new Vector3(1f, 0.25f, 1f));
        characterRectSnap.padding.x = 150;
        characterRectSnap.selectedItemZposition = 400;
        characterRectSnap.itemHolderRectTransform.transform.localPosition = new Vector3(0, 50, 0);
        characterRectSnap.OnInitialized += OnInitializedCharacterTableView;
        characterRectSnap.OnSelect += OnCharacterSelect;
        characterRectSnap.OnPanelSelect += OnCharacterPanelSelect;
        characterRectSnap.OnDeselect += OnCharacterDeselect;
        scrollRectSnap_Character = characterRectSnap;
    }

    private void OnInitializedBallTableView()
    {
        for (int i = 0; i < scrollRectSnap_Ball.items.Length; i++)
        {
            GameObject item = scrollRectSnap_Ball.items[i];
            item.GetComponent<Button>().enabled = false;

            PlayerInfo info = item.GetComponent<PlayerInfo>();
            Lock(info);


            if (IStore.IsPurchased(item.name))
            {
                Unlock(info);
            }


            // The saved item gets focus, and the panel is shifted by the item's negated local
            // position so that the item sits centered; Select then makes it the chosen item.
            if (item.name == GetLastPlayerName())
            {
                Focus(scrollRectSnap_Ball);
                scrollRectSnap_Ball.scrollPanel.transform.localPosition = -item.transform.localPosition;
                Select(item.GetComponent<PlayerInfo>());
            }
        }
    }
    private void OnInitializedCharacterTableView()
    {
        for (int i = 0; i < scrollRectSnap_Character.items.Length; i++)
        {
            GameObject item = scrollRectSnap_Character.items[i];
            item.GetComponent<Button>().enabled = false;

            // Characters rest turned to PV.V_0_M90_0; OnCharacterDeselect turns a character back
            // to this pose after it has been centered.
            item.GetComponent<PlayerInfo>().character.transform.localRotation = Quaternion.Euler(PV.V_0_M90_0);
            PlayerInfo info = item.GetComponent<PlayerInfo>();
            Lock(info);
            if (IStore.IsPurchased(item.name))
            {
                Unlock(info);
            }


            if (item.name == GetLastPlayerName())
            {
                scrollRectSnap_Character.scrollPanel.transform.localPosition = -item.transform.localPosition;
                Focus(scrollRectSnap_Character);
                Select(item.GetComponent<PlayerInfo>());
            }
        }
    }




    /// <summary>
    /// Leaves exactly one carousel with focus; both carousel fields must already be set, which
    /// LoadItems does.
    /// </summary>
    private void Focus(ScrollRectSnap s)
    {
        scrollRectSnap_Ball.isFocus = false;
        scrollRectSnap_Character.isFocus = false;
        s.isFocus = true;
    }

    private void OnBallPanelSelect()
    {
        Focus(scrollRectSnap_Ball);
    }
    private void OnCharacterPanelSelect()
    {
        Focus(scrollRectSnap_Character);
    }

    /// <summary>
    /// Enabling the button lets a tap on the centered item reach PlayerInfo.Select; OnBallDeselect
    /// disables it again when the item leaves the center.
    /// </summary>
    private void OnBallSelect(GameObject item)
    {
        Button button = item.GetComponent<Button>();
        PlayerInfo info = item.GetComponent<PlayerInfo>();
        button.enabled = true;

        if (CharacterRotation.Instance != null)
        {
            try
            {
                // Points the shared rotator at the ball's Character/Sphere child; if either child
                // is missing, the exception is swallowed and the previous target stays.
                Transform t = info.transform.Find("Character").transform.Find("Sphere");
                CharacterRotation.Instance.characterTransform = t;
            }
            catch { }

        }



        // An owned ball is chosen just by centering it; a locked one only shows the banner and
        // waits for a tap.
        if (IStore.IsPurchased(item.name))
        {
            ballLockInfo.SetActive(false);
            Select(info);
        }
        else
        {
            ballLockInfo.SetActive(true);

        }
    }

    private void OnCharacterSelect(GameObject item)
    {
        Button button = item.GetComponent<Button>();
        PlayerInfo info = item.GetComponent<PlayerInfo>();

        if (CharacterRotation.Instance != null)
        {
            CharacterRotation.Instance.characterTransform = info.character.transform;
        }


        button.enabled = true;
        if (IStore.IsPurchased(item.name))
        {
            characterLockInfo.SetActive(false);
            Select(info);
        }
        else
        {
            characterLockInfo.SetActive(true);

        }
    }

    private void OnBallDeselect(GameObject item)
    {
        item.GetComponent<Button>().enabled = false;
    }
    /// <summary>
    /// Only the item whose button was enabled, that is the one that was centered, is turned back to
    /// rest over 0.5 seconds.
    /// </summary>
    private void OnCharacterDeselect(GameObject item)
    {
        if (item.GetComponent<Button>().enabled == true)
        {
            item.GetComponent<Button>().enabled = false;
            TransformService.Rotate(item.GetComponent<PlayerInfo>().character.transform, Quaternion.Euler(PV.V_0_M90_0), 0.5f, null);
        }
    }

    /// <summary>
    /// Spawns the first prefab whose name equals the saved name and stops there; if no prefab
    /// matches and the name is not empty, nothing is spawned.
    /// </summary>
    public void GetItem()
    {
        GiveFreeCharacter(FREE_CHARACTER_ID);

        for (int i = 0; i < itemPrefabs.Length; i++)
        {
            GameObject item = itemPrefabs[i];

            if (GetLastPlayerName() == string.Empty)
            {
                Spawn(itemPrefabs[i]);
                break;
            }
            else if (item.name == GetLastPlayerName())
            {
                Spawn(item);
                break;
            }
        }

    }

    void GiveFreeCharacter(string name)
    {
        string pp_isAlreadyUnlock = "is_already_unlocked_this_character_" + name;

        // PlayerPrefs.GetInt returns 0 for a missing key, so this block runs until the flag is
        // stored: it saves the item as the choice, gives it through IStore and sets the flag.
        if (PlayerPrefs.GetInt(pp_isAlreadyUnlock) == 0)
        {
            SaveLastPlayerName(name);
            IStore.Give(name, 1);
            PlayerPrefs.SetInt(pp_isAlreadyUnlock, 1);
        }
    }

    void Spawn(GameObject item)
    {
        currentActiveItem = item;
        PlayerInfo info = currentActiveItem.GetComponent<PlayerInfo>();
        // The old mesh is destroyed before either branch builds a new one, so
        // Ball.Instance.ballMesh always refers to the fresh child.
        Destroy(Ball.Instance.ballMesh);
        // A ball reuses Ball.Instance.defaultMesh with the item's bodyMaterial, while a character
        // instantiates its own model; each branch sets its own ball position and parent scale.
        if (info.isBall)
        {
            GameObject defaultBall = Instantiate(Ball.Instance.defaultMesh);
            defaultBall.transform.parent = Ball.Instance.ballMeshParent.transform;
            defaultBall.transform.localPosition = Vector3.zero;
            defaultBall.transform.localScale = Ball.Instance.defaultMesh.transform.localScale;
            Ball.Instance.transform.position = new Vector3(-0.311f, 1.766f, 0.855f);
            Ball.Instance.ballMesh = defaultBall;
            Ball.Instance.meshRenderer = defaultBall.GetComponent<MeshRenderer>();
            Ball.Instance.meshRenderer.material = info.bodyMaterial;
            Ball.Instance.ballMeshParent.transform.localScale = new Vector3(2.772306f, 2.772306f, 2.772306f);

        }
        else
        {
            GameObject model = Instantiate(info.character);
            model.transform.parent = Ball.Instance.ballMeshParent.transform;
            model.transform.localPosition = Vector3.zero;
            model.transform.localScale = PV.V_1_1_1;
            Ball.Instance.transform.position = new Vector3(-0.311f, 1.5f, 0.855f);
            Ball.Instance.ballMesh = model;
            Ball.Instance.meshRenderer = model.GetComponent<MeshRenderer>();
            Ball.Instance.ballMeshParent.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

        }

        Ball.Instance.isBall = info.isBall;
        // The item's game-over and jump clips replace those on SoundManager.
        SoundManager.Instance.gameOver.clip = info.gameOverSound;
        SoundManager.Instance.bounce.clip = info.jumpSound;
        SpawnBallEffect(info);
    }

    void SpawnBallEffect(PlayerInfo info)
    {
        // Any old effect is removed even for characters, which therefore end up with no effect.
        if (Ball.Instance.ballEffect != null)
        {
            Destroy(Ball.Instance.ballEffect);
        }
        if (!info.isBall)
        {
            return;
        }
        GameObject effectObject = Instantiate(info.ballEffect);
        effectObject.transform.parent = Ball.Instance.transform;
        effectObject.transform.localPosition = Vector3.zero;
        effectObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
        effectObject.transform.localScale = PV.V_1_1_1;

        Ball.Instance.ballEffect = effectObject;
    }
    public void GetBalance()
    {
        if (balanceInfo == null)
        {
            balanceInfo = GameObject.FindGameObjectWithTag(BALANCE_TAG);
        }

        if (balanceInfo != null)
        {
            // Shows the "vc" balance; the balanceInfoParent found below is later used by Select's
            // not-enough-balance animation.
            balanceInfo.GetComponent<Text>().text = IStore.GetBalance("vc").ToString();
        }

        if (balanceInfoParent == null)
        {
            balanceInfoParent = GameObject.FindGameObjectWithTag("StarInfo");
        }


    }
    /// <summary>
    /// Writes the balance to the label of whichever of the two scenes is active; in any other scene
    /// it does nothing.
    /// </summary>
    public void UpdateBalance()
    {
        if (SceneManager.GetActiveScene().buildIndex == (int)Navigation.LEVEL.GAMEPLAY)
        {
            ContextMenu.Instance.UIRubyBalance.text = IStore.GetBalance("vc").ToString();
        }
        else if(SceneManager.GetActiveScene().buildIndex == (int)Navigation.LEVEL.PURCHASE)
        {
            GetBalance();
        }
    }

    void SaveLastPlayerName(PlayerInfo playerInfo)
    {
        PlayerPrefs.SetString(LAST_PLAYER_TAG, playerInfo.gameObject.name);
    }

    public void SaveLastPlayerName(string name)
    {
        PlayerPrefs.SetString(LAST_PLAYER_TAG, name);
    }
    string GetLastPlayerName()
    {
        // Defaults to the first prefab's name and stores it, so the return is empty only if that
        // prefab's name is empty.
        if (PlayerPrefs.GetString(LAST_PLAYER_TAG) == string.Empty)
        {
            PlayerPrefs.SetString(LAST_PLAYER_TAG, itemPrefabs[0].gameObject.name);
        }
        return PlayerPrefs.GetString(LAST_PLAYER_TAG);
    }

    /// <summary>
    /// Owned items are simply chosen. Otherwise the price is a fixed check of ITEM_PRICE "vc";
    /// IStore.Buy is expected to apply any deduction.
    /// </summary>
    public void Select(PlayerInfo info)
    {

        // Owned items and new purchases both unlock and become the saved choice; only a purchase
        // plays the celebrate sound.
        if (IStore.IsPurchased(info.gameObject.name))
        {
            Unlock(info);
            SaveLastPlayerName(info);
        }
        else if (IStore.GetBalance("vc") >= IStore.ITEM_PRICE)
        {
            IStore.Buy(info.gameObject.name);
            Unlock(info);
            SaveLastPlayerName(info);
            SoundManager.Instance.PlaySound(SoundManager.Instance.celebrate);

        }
        else
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.notEnoughRuby);
            // Fires the Animator trigger on the Holder child of the object tagged StarInfo, so
            // GetBalance must have run before this.
            balanceInfoParent.transform.Find("Holder").gameObject.GetComponent<Animator>().SetTrigger("isTrigger");

        }

    }

    public GameObject UnlockRandomCharacter()
    {
        bool alreadyGetNewStuff = false;
        GameObject[] gameObjects;
        // Characters are drawn from while any character besides the first is locked; after that,
        // balls are used.
        if (IsAnyCharacterLocked())
        {
            gameObjects = characterList.ToArray();
        }
        else
        {
            gameObjects = ballList.ToArray();
        }
        randomCharacterUniquelist.Clear();
        while (!alreadyGetNewStuff)
        {
            // Draws indices up to Length - 1 until one names an unowned item other than index 0.
            // For example, with characters 0, 1 and 3 owned out of indices 0 to 3, only index 2
            // ends the loop.
            int randomNumber = GameBehaviour.UniqueRandomNumber(gameObjects.Length - 1, randomCharacterUniquelist);
            GameObject item = gameObjects[randomNumber];
            if (!IStore.IsPurchased(item.name) && randomNumber != 0)
            {
                // Buying the item, saving its name and calling GetItem makes the unlocked item the
                // spawned one immediately.
                IStore.Buy(item.name);
                SaveLastPlayerName(item.GetComponent<PlayerInfo>());
                GetItem();
                alreadyGetNewStuff = true;

                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// True when any character (non-ball) item other than index 0, which is never given out, is
    /// still locked.
    /// </summary>
    bool IsAnyCharacterLocked()
    {
        for (int i = 1; i < characterList.Count; i++)
        {
            if (!IStore.IsPurchased(characterList[i].name))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks every prefab, balls and characters including index 0, and returns true at the first
    /// unowned one.
    /// </summary>
    public bool IsCharactersAvailable()
    {
        for (int i = 0; i < itemPrefabs.Length; i++)
        {
            GameObject item = itemPrefabs[i];
            if (!IStore.IsPurchased(item.name))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Hides the lock banner for the item's kind together with the item's own locker overlay; Lock
    /// only shows the overlay.
    /// </summary>
    void Unlock(PlayerInfo info)
    {
        if (info.isBall)
        {
            ballLockInfo.SetActive(false);
        }
        else
        {
            characterLockInfo.SetActive(false);
        }
        info.locker.SetActive(false);
    }

    void Lock(PlayerInfo info)
    {
        info.locker.SetActive(true);
    }


}
