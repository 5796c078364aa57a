// The start. It does Unity's part and no more: it builds the game scene in code, as the editor's scene would hold
// it (objects, components, wired fields, prefabs, UI buttons with their listeners), then reads one command a line
// from standard input: click NAME (then a frame), frames N, key K N, tilt X N, tap, drag DX DY, put PREFAB X DZ, show.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Every panel made by panel(), in build order; show prints the names of those active in the
    /// hierarchy.
    /// </summary>
    static List<GameObject> panels;
    /// <summary>
    /// Inactive templates keyed by the name the put command takes; prefab() fills it, and the gate
    /// is added by hand.
    /// </summary>
    static Dictionary<string, GameObject> prefabs;

    public static void Main()
    {
        // The builder is registered before the first load, so LoadScene, and any later reload
        // through LoadSceneAsync, rebuilds this same scene from scratch.
        SceneManager.builder = Build;
        SceneManager.LoadScene("Game");
        // One frame runs Awake and Start of every active behaviour, so the first command meets an
        // initialised scene.
        Engine.Frames(1);
        string line;
        // Reading stops at end of input or once Application.Quit has set the quit flag.
        while (!Application.quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                Console.Write(Run(line));
            }
            catch (Exception e)
            {
                // A failing command is reported and the loop goes on; GetBaseException strips the
                // TargetInvocationException that reflective calls to script methods wrap around
                // errors, so the script's own message is printed.
                Console.WriteLine($"{line}: {e.GetBaseException().Message}");
            }
        }
    }

    /// <summary>
    /// The position is set before the parent, and the parent setter keeps world position, so x, y
    /// and z are world coordinates: obj("Propeller", player, false, 0, 1) sits at (0, 1, 0), half a
    /// unit above the player at 0.5, not one unit above it.
    /// </summary>
    static GameObject obj(string name, GameObject parent = null, bool active = true, float x = 0, float y = 0, float z = 0)
    {
        GameObject o = new GameObject(name);
        o.transform.position = new Vector3(x, y, z);
        o.transform.parent = parent?.transform;
        o.SetActive(active);
        return o;
    }

    // a blank box with its collider
    static GameObject box(GameObject o, string tag, bool trigger, float sx = 1, float sy = 1, float sz = 1)
    {
        o.tag = tag;
        // The scale is also the collider's size, since the physics treats each collider as a box
        // of its transform's localScale.
        o.transform.localScale = new Vector3(sx, sy, sz);
        o.AddComponent<MeshRenderer>();
        o.AddComponent<Collider>().isTrigger = trigger;
        return o;
    }

    /// <summary>
    /// A prefab is tagged with its own name and built inactive, so it neither updates nor collides
    /// until put clones it; its y (0.5 by default, 0 for the flat lava and acid) becomes the
    /// clone's height.
    /// </summary>
    static GameObject prefab(string name, bool trigger = true, float sx = 1, float sy = 1, float sz = 1, float y = 0.5f)
    {
        return prefabs[name] = box(obj(name, null, false, 0, y), name, trigger, sx, sy, sz);
    }

    static GameObject panel(string name, GameObject parent, bool active)
    {
        GameObject p = obj(name, parent, active);
        panels.Add(p);
        return p;
    }

    /// <summary>
    /// The text sits on its own child object named after it, which is how show labels it as
    /// name=text.
    /// </summary>
    static TextMeshProUGUI text(string name, GameObject parent, string value = "")
    {
        TextMeshProUGUI t = obj(name, parent).AddComponent<TextMeshProUGUI>();
        t.text = value;
        return t;
    }

    /// <summary>
    /// The click command finds a button by its object's name, so names may repeat: Cash exists on
    /// the shop and on the error panel, and the first one active in creation order is pressed.
    /// </summary>
    static GameObject button(string name, GameObject parent, Action onClick)
    {
        GameObject b = obj(name, parent);
        b.AddComponent<Button>().onClick.AddListener(onClick);
        return b;
    }

    /// <summary>
    /// A track set is a 15 by 50 rendered track with no collider, plus an EndTrigger trigger box 30
    /// wide and 10 high at world z 90, tagged endTrigger.
    /// </summary>
    static GameObject trackSet(string name, bool active)
    {
        GameObject set = obj(name, null, active);
        GameObject track = obj("Track", set);
        track.transform.localScale = new Vector3(15, 1, 50);
        track.AddComponent<MeshRenderer>();
        box(obj("EndTrigger", track, true, 0, 0.5f, 90), "endTrigger", true, 30, 10, 1);
        return set;
    }

    public static void Build()
    {
        // Build runs after LoadScene has destroyed every object, so both collections start empty
        // again rather than keeping dead panels and prefabs.
        panels = new List<GameObject>();
        prefabs = new Dictionary<string, GameObject>();

        AudioManager audio = obj("AudioManager").AddComponent<AudioManager>();
        audio.source = audio.gameObject.AddComponent<AudioSource>();
        // These names are what AudioManager.PlayAudio matches against.
        audio.clips = "button buy coin collide laser missile powerUp reload rocket".Split(' ').Select(n => new AudioClip { name = n }).ToArray();

        GameObject manager = obj("GameManager");
        GameManager gm = manager.AddComponent<GameManager>();
        GoogleServices google = manager.AddComponent<GoogleServices>();
        ShopControls shop = manager.AddComponent<ShopControls>();
        PowerUpDesc desc = manager.AddComponent<PowerUpDesc>();
        TotalAmount total = manager.AddComponent<TotalAmount>();
        Score score = manager.AddComponent<Score>();
        TimeManager tm = manager.AddComponent<TimeManager>();

        // the player, resting on the track
        GameObject player = box(obj("Player", null, true, 0, 0.5f), "Player", false);
        player.AddComponent<MeshFilter>();
        Rigidbody body = player.AddComponent<Rigidbody>();
        // With drag 10 and the fixed step of 0.02 s, the physics keeps 1 - 10 × 0.02 = 0.8 of the
        // velocity each step, and FreezePositionY zeroes the vertical velocity so gravity never
        // moves the player off the track height.
        body.mass = 0.1f;
        body.drag = 10;
        body.constraints = RigidbodyConstraints.FreezePositionY;
        PlayerControls pc = player.AddComponent<PlayerControls>();
        pc.playerBody = body;
        pc.sideSpeed = 50;
        pc.propeller = obj("Propeller", player, false, 0, 1);
        pc.anim = pc.propeller.AddComponent<Animator>();
        pc.guns = obj("Guns", player, false, 0, 1);
        pc.animGun = pc.guns.AddComponent<Animator>();
        pc.missilePoint = obj("MissilePoint", player, true, 0, 0.5f, 0.8f).transform;
        pc.laserPoint = obj("LaserPoint", player, true, 0, 0.5f, 0.6f).transform;
        // Meshes and textures carry names so that show can print which mesh the player renders.
        pc.cube01 = new Mesh { name = "cube01" };
        pc.cube02 = new Mesh { name = "cube02" };
        pc.cube03 = new Mesh { name = "cube03" };
        pc.cube02T = new Texture { name = "cube02T" };
        pc.cube03T = new Texture { name = "cube03T" };
        pc.powerUpEffect = obj("PowerUpEffect", null, false);
        pc.laserEffect = obj("LaserEffect", null, false);
        // The missile template is an inactive small trigger box; its Explosion object is inactive
        // too.
        pc.missle = box(obj("Missile", null, false), "Untagged", true, 0.3f, 0.3f, 0.6f);
        pc.missle.AddComponent<Missile>().explosion = obj("Explosion", null, false);
        score.player = player.transform;
        score.playMov = pc;
        tm.player = pc;

        GameObject sky = obj("SkyDome");
        sky.AddComponent<SkyDome>().player = player.transform;
        pc.skyDome = sky.AddComponent<MeshRenderer>();
        obj("Main Camera").AddComponent<CamControls>().player = player.transform;
        desc.updateR = box(obj("Radius", null, true, 0, 0.5f), "Untagged", true).AddComponent<RadiusControls>();
        desc.updateR.player = player.transform;

        // the track and its prefabs: a track set ends in its end trigger, the next one is placed 100 ahead
        trackSet("TrackSet", true);
        // The collector is a wide trigger box 6 units behind the player's start; its two track
        // sets are inactive templates, kept out of updates and collisions.
        GBcollector collector = box(obj("Collector", null, true, 0, 0.5f, -6), "Untagged", true, 40, 10, 1).AddComponent<GBcollector>();
        collector.player = player.transform;
        collector.trackSetPrefab = new[] { trackSet("TrackSetA", false).transform, trackSet("TrackSetB", false).transform };

        prefab("coin").AddComponent<CoinControls>();
        prefab("obstacle", false, 2);
        prefab("rocket");
        prefab("magnet");
        prefab("gun");
        prefab("lava", true, 14, 0.2f, 4, 0);
        prefab("acid", true, 14, 0.2f, 4, 0);
        GameObject monster = prefab("monster", false, 2, 2, 2, 1);
        monster.AddComponent<Animator>();
        monster.AddComponent<Animation_Test>();
        // The gate is stored by hand, so its root keeps the Untagged tag and has no collider; only
        // its Target and Door children collide, and they stay inactive in the hierarchy until a
        // clone activates the root.
        GameObject gate = prefabs["gate"] = obj("Gate", null, false);
        obj("Frame", gate);
        box(obj("Target", gate, true, 0, 0.5f, -1), "target", false, 2, 1, 0.2f);
        box(obj("Door", gate, true, 0, 2.5f), "obstacle", false, 14, 5, 1);

        // the UI
        GameObject canvas = obj("Canvas");
        GameObject start = gm.gameStartUI = panel("StartPanel", canvas, true);
        button("Play", start, gm.StartGame);
        button("Shop", start, gm.OpenShop);
        button("Settings", start, gm.openSetting);
        button("Leaderboard", start, gm.OpenLeaderBoard);
        button("Exit", start, gm.ExitGame);
        // One text object serves two components, so money and cash written by either show in the
        // same place.
        google.moneyUI = total.money = text("MoneyText", start);
        google.cashUI = total.cash = text("CashText", start);
        gm.gameScoreUI = panel("ScorePanel", canvas, false);
        score.score = text("Score", gm.gameScoreUI, "0");
        gm.gameMoneyUI = panel("MoneyPanel", canvas, false);
        pc.moneyUi = text("RunMoney", gm.gameMoneyUI, "0");
        gm.gameScope = panel("ScopePanel", canvas, false);
        tm.scopeButton = button("Scope", gm.gameScope, tm.SlowDown);
        button("Shoot", gm.gameScope, pc.shootButton);
        tm.scope = panel("ScopeView", canvas, false);
        tm.bullets = panel("Bullets", canvas, false);
        gm.gameOverUI = panel("GameOverPanel", canvas, false);
        score.gameoverText = text("GameOverScore", gm.gameOverUI, "0");
        gm.learn1 = panel("Learn1", canvas, false);
        pc.learn2 = panel("Learn2", canvas, false);
        tm.learn3 = panel("Learn3", canvas, false);
        pc.rocketStatus = panel("RocketStatus", canvas, false).AddComponent<PowerStatus>();
        pc.rocketStatus.progress = obj("Progress", pc.rocketStatus.gameObject).AddComponent<Image>();

        GameObject shopUI = gm.gameShopUI = panel("ShopPanel", canvas, false);
        shop.gm = gm;
        TotalAmount shopTotal = shopUI.AddComponent<TotalAmount>();
        google.moneyShop = shop.money = shopTotal.money = text("ShopMoney", shopUI);
        google.cashShop = shop.cash = shopTotal.cash = text("ShopCash", shopUI);
        PlayerDemo demo = obj("Preview", shopUI).AddComponent<PlayerDemo>();
        button("CloseShop", shopUI, gm.CloseShop);
        button("TabRocket", shopUI, shop.openTabRocket);
        button("TabMagnet", shopUI, shop.openTabMagnet);
        button("TabGun", shopUI, shop.openTabGun);
        button("TabSkin", shopUI, shop.openTabSkin);
        button("Reset", shopUI, demo.ResetPos);
        button("Cash", shopUI, gm.OpenIAP);
        button("Ad", shopUI, gm.showAds);
        // a power-up tab: its description holds the prices and the upgrade buttons
        (GameObject, TextMeshProUGUI, TextMeshProUGUI) tab(string name, Action upgrade, Action refresh)
        {
            GameObject t = panel(name + "Tab", shopUI, false);
            TextMeshProUGUI d = text(name + "Desc", t);
            text("Price", d.gameObject);
            text("CashPrice", d.gameObject);
            // Each upgrade button runs three steps in order: the shop's default upgrade, then the
            // power-up's own upgrade, then the refresh of the description values.
            button("MoneyUpgrade", d.gameObject, () => { shop.defaultUpgradeMoney(); upgrade(); refresh(); });
            button("CashUpgrade", d.gameObject, () => { shop.defaultUpgradeCash(); upgrade(); refresh(); });
            // The tuple is the tab panel, its description text and the Upgrade label, in the order
            // the deconstructions below assign them.
            return (t, d, text(name + "Upgrade", t, "Upgrade"));
        }
        (shop.tabRocket, desc.powerUpR, desc.upgradeR) = tab("Rocket", shop.upgradeRocket, desc.updateRValues);
        (shop.tabMagnet, desc.powerUpM, desc.upgradeM) = tab("Magnet", shop.upgradeMagnet, desc.updateMValues);
        (shop.tabGun, desc.powerUpG, desc.upgradeG) = tab("Gun", shop.upgradeGun, desc.updateGValues);
        shop.tabSkin = panel("SkinTab", shopUI, false);
        shop.cube01Buy = button("Buy1", shop.tabSkin, () => shop.upgradeSkin(1));
        shop.cube02Buy = button("Buy2", shop.tabSkin, () => shop.upgradeSkin(2));
        button("Select0", shop.tabSkin, () => pc.onSkinSelection(0));
        shop.cube01Select = button("Select1", shop.tabSkin, () => pc.onSkinSelection(1));
        shop.cube02Select = button("Select2", shop.tabSkin, () => pc.onSkinSelection(2));

        gm.gameIAP = panel("IAPPanel", canvas, false);
        button("CloseIAP", gm.gameIAP, gm.CloseIAP);
        gm.gameError = panel("ErrorPanel", canvas, false);
        button("CloseError", gm.gameError, gm.CloseError);
        button("Cash", gm.gameError, gm.OpenIAP);
        gm.gameSettingUI = panel("SettingsPanel", canvas, false);
        button("CloseSettings", gm.gameSettingUI, gm.closeSetting);
        gm.volumeSlider = obj("Volume", gm.gameSettingUI).AddComponent<Slider>();
        gm.volumeSlider.value = 1;
        gm.gameLoadUI = panel("Loading", canvas, true);
        gm.loader = gm.gameLoadUI.AddComponent<Slider>();
        gm.gameLoadUI.AddComponent<Loader>().loader = gm.loader;
    }

    public static string Run(string line)
    {
        // Empty entries are dropped, so extra spaces are harmless and an empty line yields null,
        // which does nothing; a missing or malformed argument throws and Main reports it.
        string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (a.FirstOrDefault())
        {
            case "click":
                // Objects are searched in creation order; the button must be active in the
                // hierarchy, so buttons on hidden panels cannot be clicked.
                Button b = Engine.objects.Where(o => o.name == a[1] && o.activeInHierarchy).Select(o => o.GetComponent<Button>()).FirstOrDefault(x => x != null);
                if (b == null)
                    return $"no active button {a[1]}\n";
                b.onClick.Invoke();
                // The frame after the click lets behaviours activated by the listener run Awake,
                // Start and Update.
                Engine.Frames(1);
                break;
            case "frames":
                Engine.Frames(int.Parse(a[1]));
                break;
            case "key":
                Input.keys.Add(a[1]);
                Engine.Frames(int.Parse(a[2]));
                Input.keys.Remove(a[1]);
                break;
            case "tilt":
                // The platform is switched to Android only while the tilt is applied, then both
                // values are restored to the desktop defaults.
                Application.platform = RuntimePlatform.Android;
                Input.acceleration = new Vector3(float.Parse(a[1]), 0, 0);
                Engine.Frames(int.Parse(a[2]));
                Application.platform = RuntimePlatform.LinuxPlayer;
                Input.acceleration = new Vector3(0, 0, 0);
                break;
            case "tap":
                // The press lasts one frame: Frame clears mouseDown at its end.
                Input.mouseDown = true;
                Engine.Frames(1);
                break;
            case "drag":
                // The drag goes straight to the preview's object, with no frame run; with the shop
                // closed no PlayerDemo is active and nothing happens. The axes are cleared
                // afterwards so later frames read 0.
                Input.axes["Mouse X"] = float.Parse(a[1]);
                Input.axes["Mouse Y"] = float.Parse(a[2]);
                GameObject.FindObjectOfType<PlayerDemo>()?.gameObject.SendMessage("OnMouseDrag");
                Input.axes.Clear();
                break;
            case "put":
                GameObject p = prefabs[a[1]];
                // X is absolute, Z is relative to the player and Y comes from the template: put
                // coin 2 10 with the player at z 30 places a coin at (2, 0.5, 40).
                float z = GameObject.FindWithTag("Player").transform.position.z + float.Parse(a[3]);
                GameObject.Instantiate(p, new Vector3(float.Parse(a[2]), p.transform.position.y, z), Quaternion.identity);
                break;
            case "show":
                return show();
            case null:
                break;
            default:
                return $"unknown command {a[0]}\n";
        }
        return "";
    }

    /// <summary>
    /// One line each: active panels; enabled texts of active objects, line breaks flattened;
    /// sliders to three decimals; the save as JSON; tagged objects other than the player with
    /// positions; then the player's position, colour, mesh and time scale, and the preview's
    /// facing.
    /// </summary>
    static string show()
    {
        IEnumerable<GameObject> active = Engine.objects.Where(o => o.activeInHierarchy);
        // The player must be active, or the lookup yields null and the command fails.
        Renderer player = GameObject.FindWithTag("Player").GetComponent<Renderer>();
        return $"panels: {string.Join(" ", panels.Where(p => p.activeInHierarchy).Select(p => p.name))}\n" +
            $"texts: {string.Join(" | ", active.Select(o => o.GetComponent<TextMeshProUGUI>()).Where(t => t != null && t.enabled).Select(t => t.gameObject.name + "=" + t.text.Replace("\n", " ")))}\n" +
            $"sliders: {string.Join(" ", active.Select(o => o.GetComponent<Slider>()).Where(s => s != null).Select(s => $"{s.gameObject.name}={s.value:0.###}"))}\n" +
            $"save: {JsonUtility.ToJson(GameData.instance)}\n" +
            $"objects: {string.Join(" ", active.Where(o => o.tag != "Untagged" && o.tag != "Player").Select(o => o.name + o.transform.position))}\n" +
            $"player: {player.transform.position} colour: {player.material.color.r:0.#} {player.material.color.g:0.#} {player.material.color.b:0.#} " +
            $"mesh: {player.GetComponent<MeshFilter>().mesh?.name} timeScale: {Time.timeScale:0.###}\n" +
            $"preview facing: {GameObject.FindObjectOfType<PlayerDemo>()?.transform.forward}\n";
    }
}
